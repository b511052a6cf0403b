using System;

namespace GALRIRIX.License
{
    /// <summary>
    /// Создание и очистка хранилища (вторая часть класса - в License.cs)
    /// </summary>
    internal partial class PrivateDataStorage
    {
        static PrivateDataStorage()
        {
            _Forever = LicenceInfo.Forever;
        }

        /// <summary>
        /// Читает хранилище из файла; без файла (или при ошибке чтения) хранилище пустое
        /// </summary>
        public PrivateDataStorage()
        {
            InitStorage();
        }

        public void ClearStorage()
        {
            _Version = 0;
            _Managers = new ManagerSet();
            _Flags = new FlagSet();
            _ContractNumber = string.Empty;
            _KeyDate = DateTime.MinValue;
            _SupDate = DateTime.MinValue;
            _DeveloperPackage = string.Empty;
            _MachineInfoLevel = 0;
        }
    }
}
