using System;
using System.Windows;
using GALRIRIX.UIBase;
using GALRIRIX.BLL;

namespace GALRIRIX.ZALTARIX.UI
{
	/// <summary>
	/// Вьюшка с действием на подтверждение выполнения обновления базы данных.
	/// </summary>
    public partial class VUpdateDB : VDialog
	{
        public override string Title { get { return "Уведомление о необходимости обновить базу данных"; } }

        /// <summary>
        /// The notice cannot finish the dialog by itself.
        /// </summary>
        public override bool IsCanFinish { get { return false; } }

        public VUpdateDB()
		{
			// The displayed text compares the current database version with the version this build
			// supports.
			this.InitializeComponent();
			//Update version data
			_version.Text = String.Format("Текущая версия базы данных: {0}\r\n" +
				"Поддерживаемая версия базы данных: {1}\r\n",
				Home.Instance.SystemInfo.ToString(),
				BaseHome.DBVERSION.ToString()
			);
		}
	}
}
