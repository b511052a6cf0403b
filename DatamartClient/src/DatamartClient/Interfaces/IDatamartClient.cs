/*
 * Sets the contract the program uses for the data service. It covers proxy settings, session
 * login, reading the competitive-mass XML and the manager list for a debtor INN, uploading deal
 * XML, sending the Using request, and building the encrypted fauth query strings. Client
 * implements it by delegating to DMClient and turning exceptions into false, empty values or a
 * logged message. Data methods depend on a prior successful Auth on the same instance.
 */
using System;
using System.Collections.Generic;
using DatamartClient.Models;
namespace DatamartClient.Interfaces
{
    public interface IDatamartClient
    {
        /// <summary>
        /// Address of the service's user-interface page, built from the base address given at
        /// construction.
        /// </summary>
        string BaseAuthUrl { get; }

        /// <summary>
        /// With Client, an empty or null ProxyHost means requests use the default proxy setting,
        /// and ProxyLogin is applied only when it is not empty.
        /// </summary>
        string ProxyHost { get; set; }
        int ProxyPort { get; set; }
        string ProxyLogin { get; set; }
        string ProxyPassword { get; set; }
        /// <summary>
        /// Аутентификация на витрине данных
        /// </summary>
        /// <remarks>
        /// В сессии авторизации без изменений получение данных витрины возможно в течение 6 (шести) часов с момента успешной аутентификации
        /// </remarks>
        bool Auth(string license_token, string viewer_email, DateTime? time = null);
        /// <summary>
        /// Получить конкурсную массу должника
        /// </summary>
        /// <param name="debtor_inn">ИНН должника</param>
        /// <returns>XML с объектами конкурсной массы должника</returns>
        string GetKM(string debtor_inn);

        /// <summary>
        /// Подготавливает строку аргумента fauth для аутентификации в виртуальной машине
        /// </summary>
         string PrepareUrlArgument_fauth(string license_token, string email, DateTime? time = null);

        /// <summary>
        /// Подготавливает строку аргументов для аутентификации в виртуальной машине
        /// </summary>
        string PrepareUrlArguments(string license_token, string email, string contract, string debtor_inn, string section = null, DateTime? time = null);

        /// <summary>
        /// Получить список всех АУ, управлявших в разное время должником
        /// </summary>
        /// <param name="debtor_inn">ИНН должника</param>
        /// <returns>список управляющих</returns>
        List<DatamartManager> GetManagersInnForDebtor(string debtor_inn);
        /// <summary>
        /// Загрузка сделок должника
        /// </summary>
        /// <param name="debtor_inn">ИНН должника</param>
        bool UploadDeals(string debtor_inn, string manager_inn, string deals_xml);

        /// <summary>
        /// Отправка запроса МЭР
        /// </summary>
        /// <param name="ContractNumber">Номер контракта</param>
        /// <param name="license_token">токен для аутентификации</param>
        /// <param name="section">раздел (km.xml, buhbalans.xml, ...)</param>
        void Using(string ContractNumber, string license_token, string section);

    }
}
