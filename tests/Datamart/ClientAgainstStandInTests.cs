using System;
using System.IO;
using System.Text;
using DatamartClient;
using Xunit;

namespace GALRIRIX.Tests.Datamart
{
    // The DatamartClient client against the datamart stand-in (stubs/DatamartServer) on 127.0.0.1. The sign-in needs the online
    // licence, which this build never has, so these tests call the data requests as the program does after it.
    public class ClientAgainstStandInTests : IDisposable
    {
        const string Debtor = "7701234567";
        readonly string _data = Path.Combine(Path.GetTempPath(), "datamart-" + Guid.NewGuid().ToString("N"));
        readonly DatamartServer.Server _server;
        readonly Client _client;

        public ClientAgainstStandInTests()
        {
            _server = new DatamartServer.Server(_data);
            _client = new Client(_server.BaseUrl);
        }

        public void Dispose()
        {
            _server.Dispose();
            Directory.Delete(_data, true);
        }

        void Put(string inn, string file, string text)
        {
            Directory.CreateDirectory(Path.Combine(_data, inn));
            File.WriteAllText(Path.Combine(_data, inn, file), text, new UTF8Encoding(false));
        }

        [Fact]
        public void ManagersOfTheDebtorComeFromTheDatamart()
        {
            Put(Debtor, "managers.json",
                "[{\"Фамилия\":\"Петров\",\"Имя\":\"Пётр\",\"Отчество\":\"Петрович\",\"ИНН\":\"770000000001\",\"Номер_ЕФРСБ\":\"1234\"}," +
                "{\"Фамилия\":\"Иванова\",\"Имя\":\"Анна\",\"Отчество\":\"\",\"ИНН\":\"770000000002\",\"Номер_ЕФРСБ\":\"5678\"}]");

            var managers = _client.GetManagersInnForDebtor(Debtor);

            Assert.Equal(2, managers.Count);
            Assert.Empty(_client.GetManagersInnForDebtor("7709999999"));
            // Mono's JavaScriptSerializer binds no member with a non-ASCII name (АУ's fields are all Cyrillic):
            // the field mapping can only be seen on .NET Framework.
            if (Type.GetType("Mono.Runtime") != null) return;
            Assert.Equal("Петров", managers[0].SecondName);
            Assert.Equal("Пётр", managers[0].FirstName);
            Assert.Equal("Петрович", managers[0].MiddleName);
            Assert.Equal("770000000001", managers[0].INN);
            Assert.Equal("1234", managers[0].EfrsbNumber);
            Assert.Equal("770000000002", managers[1].INN);
        }

        [Fact]
        public void KmDocumentOfTheDebtorComesAsStoredAndIsEmptyWhenTheDatamartHasNone()
        {
            const string km = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" +
                "<Оперативно_рабочая_информация_о_конкурсной_массе xmlns=\"myNamespace\"><Схема>1</Схема>" +
                "<Информация_на_дату>01.02.2020</Информация_на_дату><Конкурсная_масса><Категория><Группа>Здания</Группа>" +
                "</Категория></Конкурсная_масса></Оперативно_рабочая_информация_о_конкурсной_массе>";
            Put(Debtor, "km.xml", km);

            Assert.Equal(km, _client.GetKM(Debtor));
            Assert.Equal(string.Empty, _client.GetKM("7709999999"));   // 404: the caller reads it as "no data"
        }

        [Fact]
        public void UploadedDealsAreKeptForTheDebtorAndARefusedUploadIsFalse()
        {
            const string deals = "<?xml version=\"1.0\" encoding=\"utf-16\"?>\n" +
                "<Оперативно_рабочая_информация_о_сделках xmlns=\"myNamespace\"><Должник><ИНН>7701234567</ИНН></Должник>" +
                "<Сделки><Сделка><Договор><Номер>15</Номер><Сумма>1000.5</Сумма></Договор><Подозрительная>true</Подозрительная>" +
                "</Сделка></Сделки></Оперативно_рабочая_информация_о_сделках>";

            Assert.True(_client.UploadDeals(Debtor, "770000000001", deals));
            Assert.Equal(deals, File.ReadAllText(Path.Combine(_data, Debtor, "deals-770000000001.xml")));

            // the datamart answers {"ok":false} to a package without the deals document
            Assert.False(_client.UploadDeals(Debtor, "770000000002", "<Другое/>"));
            Assert.False(File.Exists(Path.Combine(_data, Debtor, "deals-770000000002.xml")));
        }
    }
}
