/*
 * Reads document templates with NHibernate criteria and stores a cloned template inside a
 * transaction on the home object. Clone calls StartEdit and then BeginTransaction before Save, and
 * commits only if Save succeeds. AssertTplName checks a name against all stored templates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NHibernate.Criterion;
using GALRIRIX.FA.License;

namespace GALRIRIX.BLL
{
    /// <summary>
    /// DAO layer of document template
    /// </summary>
    public class FDocument : BaseFacade
    {
        public const string MSG_IO_FAIL = "Ошибка копирования файла шаблона документа.";
        public const string MSG_NOT_FOUND_FAIL = "Файл шаблона не найден на диске.";

        public FDocument(BaseHome home)
            : base(home) {
        }

        public IList<CDocTemplate> GetAll() {
            return Session.CreateCriteria(typeof(CDocTemplate)).List<CDocTemplate>();
        }

        public IList<CDocTemplate> GetByIsBlank(bool isBlank) {
            // The restriction names the mapped member "_isBlank", the backing field of IsBlank,
            // not the property itself.
            var criteria = Session.CreateCriteria(typeof(CDocTemplate))
                .Add(Restrictions.Eq("_isBlank", isBlank));
            return criteria.List<CDocTemplate>();
        }

        public IList<CDocTemplate> GetBySysId(string sysId) {
            var criteria = Session.CreateCriteria(typeof(CDocTemplate))
                .Add(Restrictions.Eq("SysId", sysId));
            return criteria.List<CDocTemplate>();
        }

        public void Clone(CDocTemplate clone) {
            try {
                _home.StartEdit();
                _home.BeginTransaction();
                Save(clone);
                _home.CommitTransaction();
            } catch (Exception e) {
                _log.Error("Ошибка при клонировании документа", e);
                _home.RollbackTransaction();
                // On failure the transaction is rolled back first; a BLLException is passed on as
                // is, and any other exception is wrapped in a new BLLException with the original
                // as its inner exception.
                if (e is BLLException)
                    throw e;
                else
                    throw new BLLException("Ошибка при клонировании документа", e);
            }
        }

        private void AssertTplName(CDocTemplate tpl) {
            // Every template is loaded to build the name set, and HashSet uses exact,
            // case-sensitive matching, so "Акт" and "акт" do not count as duplicates.
            var set = new HashSet<string>();
            foreach (CDocTemplate template in GetAll())
                set.Add(template.Name);
            if (set.Contains(tpl.Name))
                throw new BLLException("Логическая ошибка. " +
                    "Шаблон документа с указанным именем уже существует в базе!");
        }

    }

}
