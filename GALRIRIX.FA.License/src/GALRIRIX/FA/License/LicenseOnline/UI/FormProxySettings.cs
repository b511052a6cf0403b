/*
 * A dialog edits the proxy settings that LicenseStatus loads and saves, and checks them as they
 * change with LicenseServerClient.VerifyProxy. Load fills the fields from the stored settings, and
 * each text edit or radio switch goes through Validated, which checks the port and restarts
 * TestConnectionThread. That method runs the check on a fresh BackgroundWorker and shows a loading
 * image meanwhile. It then paints a red or green circle and decides whether OK is enabled. OK
 * saves the trimmed fields and sets DialogResult.OK; Cancel sets DialogResult.Cancel without
 * saving.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using App;
using log4net;
using GALRIRIX.Common;
using GALRIRIX.FA.License.ServerLicense.Models;

namespace GALRIRIX.FA.License.LicenseOnline.UI
{
    public class FormProxySettings : Form
    {
        public FormProxySettings()
        {
            InitializeComponent();
        }
      
        #region Инициализация компонентов

        private void FormProxySettings_Load(object sender, EventArgs e)
        {
            // Filling the text boxes raises TextChanged, and checking the radio button raises
            // CheckedChanged, so several tests may start here. Each one replaces the previous, and
            // the explicit call below is the last.
            ProxySettings proxy = LicenseStatus.GetProxySettings();
            textBoxProxyServer.Text = proxy.PROXY_ADDRESS;
            textBoxProxyLogin.Text = proxy.PROXY_LOGIN;
            textBoxProxyPort.Text = proxy.PROXY_PORT;
            textBoxProxyPassword.Text = proxy.PROXY_PASSWORD;            
            // Setting this to true unchecks rbNoProxy and raises CheckedChanged, which enables the
            // fields and starts a test. When USE_PROXY is false, nothing changes, because the
            // designer already checks rbNoProxy, so no event is raised.
            rbManualProxy.Checked = proxy.USE_PROXY;
            // The result of the port check is not applied at load. OK depends only on the
            // connection until a field is edited.
            TestConnectionThread(true);
            buttonOk.Select();
        }

        #endregion
        
        #region Приватные методы/функции

        /// <summary>
        /// Saving does not wait for a running test. The button can only be pressed while it is
        /// enabled, and the completion handler and the port check decide that.
        /// </summary>
        private void buttonOk_Click(object sender, EventArgs e)
        {
            SaveSettings();
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// All fields, including the password, are trimmed before being stored.
        /// </summary>
        private void SaveSettings()
        {
            LicenseStatus.SaveProxySettings(new ProxySettings()
            {
                PROXY_ADDRESS = textBoxProxyServer.Text.Trim(),
                PROXY_LOGIN = textBoxProxyLogin.Text.Trim(),
                PROXY_PORT = textBoxProxyPort.Text.Trim(),
                PROXY_PASSWORD = textBoxProxyPassword.Text.Trim(),
                USE_PROXY = rbManualProxy.Checked
            });
        }

        /// <summary>
        /// Returns the port check result and, as a side effect, restarts the connection test. For
        /// example, port text 8080 passes and the method returns true.
        /// </summary>
        private bool Validated(bool testConnectStatus)
        {
            ValidationContext valCT = new ValidationContext(tipValidation);
            bool returnCode = true;
            // The test is started with true, so the connection result alone decides OK once the
            // test finishes. That later assignment overrides what the caller sets from the port
            // check below.
            if (testConnectStatus) TestConnectionThread(returnCode);

            // The port must parse as an integer. Its length is also capped at 6 characters in the
            // designer.
            valCT.ValidateInteger(textBoxProxyPort);
            // The port is the only field checked, so this one flag is the whole result. Server,
            // login and password are never rejected here.
            returnCode = valCT.Validated;
            return returnCode;
        }

        /// <summary>
        /// On success, validateResult becomes the Enabled state of OK. Load passes a literal true,
        /// and Validated passes returnCode while it is still true.
        /// </summary>
        private void TestConnectionThread(bool validateResult)
        {
            // Each call throws away the previous worker with its handlers unhooked, so a test
            // still running from an earlier edit can no longer repaint the indicator or toggle OK.
            // Only the newest test's result reaches the UI.
            _worker.WorkerSupportsCancellation = true;

            _worker.DoWork -= eventWorkerDoWork;
            _worker.RunWorkerCompleted -= eventWorkerCompleted;
            _worker.Dispose();

            _worker = new BackgroundWorker();

            // DoWork runs off the UI thread, so control changes are marshalled through Invoke. OK
            // is disabled up front in manual mode, so it cannot be pressed while the new proxy
            // values are still being checked.
            eventWorkerDoWork = delegate
                                    {
                                        // In no-proxy mode OK is not disabled here, so it keeps
                                        // its current state until the completion handler runs.
                                        if (rbManualProxy.Checked)
                                        {
                                            if (InvokeRequired)
                                                Invoke(
                                                    new MethodInvoker(
                                                        delegate { buttonOk.Enabled = false; }));
                                            else
                                                buttonOk.Enabled = false;
                                        }
                                        // The loading image and text are shown before VerifyProxy
                                        // blocks, so the user sees the check is in progress.
                                        if (InvokeRequired)
                                            Invoke(new MethodInvoker(
                                                       delegate { TestConnection(); }));
                                        else
                                            TestConnection();

                                        // This is the blocking network check. Its result is handed
                                        // to the completion handler through a field, not through
                                        // the event arguments.
                                        _connectStatus = LicenseServerClient.VerifyProxy(rbManualProxy.Checked,
                                                                                     textBoxProxyServer.Text.Trim(),
                                                                                     textBoxProxyPort.Text.Trim(),
                                                                                     textBoxProxyLogin.Text.Trim(),
                                                                                     textBoxProxyPassword.Text);
                                    };
            _worker.DoWork += eventWorkerDoWork;

            // RunWorkerCompleted is raised on the UI thread because the worker is created there,
            // so controls are touched directly. OK ends up enabled only if the connection
            // succeeded and the caller passed true.
            eventWorkerCompleted = delegate
                                       {
                                           // A failed check disables OK whatever validateResult
                                           // is, so settings can only be saved after a test
                                           // succeeds.
                                           if (!_connectStatus)
                                           {
                                               ConnectBad();
                                               buttonOk.Enabled = false;
                                           }
                                           else
                                           {
                                               ConnectGood();
                                               buttonOk.Enabled = validateResult;
                                           }
                                       };

            _worker.RunWorkerCompleted += eventWorkerCompleted;
            // The worker was just created, so it is never busy here. A busy BackgroundWorker would
            // throw InvalidOperationException on RunWorkerAsync.
            _worker.RunWorkerAsync();
        }

        private readonly ILog _log = LogManager.GetLogger(typeof (FormProxySettings));
        /// <summary>
        /// DoWork writes this field and the completion handler reads it. It starts false.
        /// </summary>
        private bool _connectStatus = false;
        /// <summary>
        /// The handler delegates are kept in fields so that the next call can unhook them from the
        /// old worker with -=.
        /// </summary>
        private DoWorkEventHandler eventWorkerDoWork;
        private RunWorkerCompletedEventHandler eventWorkerCompleted;
        /// <summary>
        /// The first worker is never run. The first call to TestConnectionThread disposes it and
        /// replaces it.
        /// </summary>
        private BackgroundWorker _worker = new BackgroundWorker();

        /// <summary>
        /// All four text boxes share this handler, so each keystroke in any field starts a new
        /// connection test.
        /// </summary>
        private void SomeControls_TextChanged(object sender, EventArgs e)
        {
            // This sets OK from the port check right away. When the background test completes, it
            // sets OK again.
            buttonOk.Enabled = Validated(true);
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Shows a failed test: a red circle and an error text in labelLoad.
        /// </summary>
        private void ConnectBad()
        {
            // A new bitmap sized to the picture box is drawn each time, so the circle fills the
            // whole box, which is 10×10 in the designer.
            pictureBoxLoad.Image = new Bitmap(pictureBoxLoad.ClientSize.Width, pictureBoxLoad.ClientSize.Height);
            Graphics gr = Graphics.FromImage(pictureBoxLoad.Image);
            gr.PixelOffsetMode = PixelOffsetMode.HighQuality;
            gr.FillEllipse(new SolidBrush(Color.Red), 0, 0, pictureBoxLoad.ClientSize.Width,
                           pictureBoxLoad.ClientSize.Height);
            labelLoad.Text = @"Ошибка соединения!";
        }


        /// <summary>
        /// Same drawing as ConnectBad, but with a lime-green circle and a success text.
        /// </summary>
        private void ConnectGood()
        {
            pictureBoxLoad.Image = new Bitmap(pictureBoxLoad.ClientSize.Width, pictureBoxLoad.ClientSize.Height);
            Graphics gr = Graphics.FromImage(pictureBoxLoad.Image);
            gr.PixelOffsetMode = PixelOffsetMode.HighQuality;
            gr.FillEllipse(new SolidBrush(Color.LimeGreen), 0, 0, pictureBoxLoad.ClientSize.Width,
                           pictureBoxLoad.ClientSize.Height);
            labelLoad.Text = @"Соединение успешно установлено!";
        }

        /// <summary>
        /// DoWork calls this through Invoke, because it replaces the image and text of UI controls.
        /// </summary>
        private void TestConnection()
        {
            // The animated image stays until a completion handler replaces it with a red or green
            // circle.
            pictureBoxLoad.Image = App.Resources3.LoadBarMini;
            labelLoad.Text = @"Проверка соединения...";
        }

        /// <summary>
        /// Both radio buttons raise CheckedChanged when the selection moves, so each handler acts
        /// only for the button that became checked.
        /// </summary>
        private void SomeControls_CheckedChanged(object sender, EventArgs e)
        {
            if (rbManualProxy.Checked)
                ManualProxyControl(true);
        }

        /// <summary>
        /// When the selection moves to rbNoProxy, the fields are disabled and a test runs with the
        /// no-proxy flag.
        /// </summary>
        private void SomeControlsNo_CheckedChanged(object sender, EventArgs e)
        {
            if (rbNoProxy.Checked)
                ManualProxyControl(false);
        }

        /// <summary>
        /// Disabled fields keep their text, and SaveSettings stores it even when USE_PROXY is
        /// false.
        /// </summary>
        private void ManualProxyControl(bool check)
        {
            textBoxProxyServer.Enabled = check;
            textBoxProxyPort.Enabled = check;
            textBoxProxyLogin.Enabled = check;
            textBoxProxyPassword.Enabled = check;
            // The returned value is not used here. The call only restarts the connection test and
            // refreshes the port validation tooltip.
            Validated(true);

        }

        #endregion

        #region Windows Form Designer generated code

        private IContainer components;

        /// <summary>
        /// components owns tipValidation, because the ToolTip is created with that container, so
        /// disposing it releases the tooltip.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && components != null)
                    components.Dispose();
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// rbNoProxy starts checked here, so the form is in no-proxy mode until Load applies the
        /// stored flag. The Load handler is hooked last, after every control is set up.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tipValidation = new System.Windows.Forms.ToolTip(this.components);
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.pictureBoxLoad = new System.Windows.Forms.PictureBox();
            this.labelLoad = new System.Windows.Forms.Label();
            this.labelProxyServer = new System.Windows.Forms.Label();
            this.labelProxyLogin = new System.Windows.Forms.Label();
            this.labelProxyPort = new System.Windows.Forms.Label();
            this.labelProxyPasssword = new System.Windows.Forms.Label();
            this.textBoxProxyServer = new System.Windows.Forms.TextBox();
            this.textBoxProxyLogin = new System.Windows.Forms.TextBox();
            this.textBoxProxyPort = new System.Windows.Forms.TextBox();
            this.textBoxProxyPassword = new System.Windows.Forms.TextBox();
            this.rbManualProxy = new System.Windows.Forms.RadioButton();
            this.rbNoProxy = new System.Windows.Forms.RadioButton();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxLoad)).BeginInit();
            this.SuspendLayout();
            // 
            // tipValidation
            // 
            this.tipValidation.AutoPopDelay = 5000;
            this.tipValidation.InitialDelay = 500;
            this.tipValidation.ReshowDelay = 500;
            // 
            // buttonOk
            // 
            this.buttonOk.Location = new System.Drawing.Point(167, 167);
            this.buttonOk.Name = Resources.ResourceMessages.ButtonOkName();
            this.buttonOk.Size = new System.Drawing.Size(75, 23);
            this.buttonOk.TabIndex = 24;
            this.buttonOk.Text = Resources.ResourceMessages.ButtonOkText();
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(248, 167);
            this.buttonCancel.Name = Resources.ResourceMessages.ButtonCancelName();
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 25;
            this.buttonCancel.Text = Resources.ResourceMessages.ButtonCancelText();
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // pictureBoxLoad
            // 
            this.pictureBoxLoad.Location = new System.Drawing.Point(14, 132);
            this.pictureBoxLoad.Name = Resources.ResourceMessages.PictureBoxLoadName();
            this.pictureBoxLoad.Size = new System.Drawing.Size(10, 10);
            this.pictureBoxLoad.TabIndex = 12;
            this.pictureBoxLoad.TabStop = false;
            // 
            // labelLoad
            // 
            this.labelLoad.AutoSize = true;
            this.labelLoad.Location = new System.Drawing.Point(24, 132);
            this.labelLoad.Name = Resources.ResourceMessages.LabelLoadName();
            this.labelLoad.Size = new System.Drawing.Size(154, 13);
            this.labelLoad.TabIndex = 13;
            this.labelLoad.Text = @"Идет проверка соединения...";
            // 
            // labelProxyServer
            // 
            this.labelProxyServer.AutoSize = true;
            this.labelProxyServer.Location = new System.Drawing.Point(36, 68);
            this.labelProxyServer.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.labelProxyServer.Name = Resources.ResourceMessages.LabelProxyServerName();
            this.labelProxyServer.Size = new System.Drawing.Size(38, 13);
            this.labelProxyServer.TabIndex = 16;
            this.labelProxyServer.Text = Resources.ResourceMessages.LabelProxyServerText();
            // 
            // labelProxyLogin
            // 
            this.labelProxyLogin.AutoSize = true;
            this.labelProxyLogin.Location = new System.Drawing.Point(37, 94);
            this.labelProxyLogin.Name = Resources.ResourceMessages.LabelProxyLoginName();
            this.labelProxyLogin.Size = new System.Drawing.Size(38, 13);
            this.labelProxyLogin.TabIndex = 17;
            this.labelProxyLogin.Text = Resources.ResourceMessages.LabelProxyLoginText();
            // 
            // labelProxyPort
            // 
            this.labelProxyPort.AutoSize = true;
            this.labelProxyPort.Location = new System.Drawing.Point(214, 68);
            this.labelProxyPort.Name = Resources.ResourceMessages.LabelProxyPortName();
            this.labelProxyPort.Size = new System.Drawing.Size(32, 13);
            this.labelProxyPort.TabIndex = 18;
            this.labelProxyPort.Text = Resources.ResourceMessages.LabelProxyPortText();
            // 
            // labelProxyPasssword
            // 
            this.labelProxyPasssword.AutoSize = true;
            this.labelProxyPasssword.Location = new System.Drawing.Point(201, 94);
            this.labelProxyPasssword.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.labelProxyPasssword.Name = Resources.ResourceMessages.LabelProxyPasswordName();
            this.labelProxyPasssword.Size = new System.Drawing.Size(45, 13);
            this.labelProxyPasssword.TabIndex = 19;
            this.labelProxyPasssword.Text = Resources.ResourceMessages.LabelProxyPasswordText();
            // 
            // textBoxProxyServer
            // 
            this.textBoxProxyServer.Location = new System.Drawing.Point(72, 65);
            this.textBoxProxyServer.MaxLength = 512;
            this.textBoxProxyServer.Name = Resources.ResourceMessages.TextBoxProxyServerName();
            this.textBoxProxyServer.Size = new System.Drawing.Size(120, 20);
            this.textBoxProxyServer.TabIndex = 20;
            this.textBoxProxyServer.TextChanged += new System.EventHandler(this.SomeControls_TextChanged);
            // 
            // textBoxProxyLogin
            // 
            this.textBoxProxyLogin.Location = new System.Drawing.Point(72, 91);
            this.textBoxProxyLogin.MaxLength = 50;
            this.textBoxProxyLogin.Name = Resources.ResourceMessages.TextBoxProxyLoginName();
            this.textBoxProxyLogin.Size = new System.Drawing.Size(120, 20);
            this.textBoxProxyLogin.TabIndex = 22;
            this.textBoxProxyLogin.TextChanged += new System.EventHandler(this.SomeControls_TextChanged);
            // 
            // textBoxProxyPort
            // 
            this.textBoxProxyPort.Location = new System.Drawing.Point(244, 65);
            this.textBoxProxyPort.MaxLength = 6;
            this.textBoxProxyPort.Name = Resources.ResourceMessages.TextBoxProxyPortName();
            this.textBoxProxyPort.Size = new System.Drawing.Size(80, 20);
            this.textBoxProxyPort.TabIndex = 21;
            this.textBoxProxyPort.TextChanged += new System.EventHandler(this.SomeControls_TextChanged);
            // 
            // textBoxProxyPassword
            // 
            this.textBoxProxyPassword.Location = new System.Drawing.Point(244, 91);
            this.textBoxProxyPassword.MaxLength = 50;
            this.textBoxProxyPassword.Name = Resources.ResourceMessages.TextBoxProxyPasswordName();
            this.textBoxProxyPassword.PasswordChar = '*';
            this.textBoxProxyPassword.Size = new System.Drawing.Size(80, 20);
            this.textBoxProxyPassword.TabIndex = 23;
            this.textBoxProxyPassword.TextChanged += new System.EventHandler(this.SomeControls_TextChanged);
            // 
            // rbManualProxy
            // 
            this.rbManualProxy.AutoSize = true;
            this.rbManualProxy.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.rbManualProxy.Font = new System.Drawing.Font(Resources.ResourceMessages.RadioButtonFontName(), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.rbManualProxy.Location = new System.Drawing.Point(14, 36);
            this.rbManualProxy.Name = Resources.ResourceMessages.RbManualProxyName();
            this.rbManualProxy.Size = new System.Drawing.Size(206, 18);
            this.rbManualProxy.TabIndex = 19;
            this.rbManualProxy.TabStop = true;
            this.rbManualProxy.Text = Resources.ResourceMessages.RbManualProxyText();
            this.rbManualProxy.UseVisualStyleBackColor = true;
            this.rbManualProxy.CheckedChanged += new System.EventHandler(this.SomeControls_CheckedChanged);
            // 
            // rbNoProxy
            // 
            this.rbNoProxy.AutoSize = true;
            this.rbNoProxy.Checked = true;
            this.rbNoProxy.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.rbNoProxy.Font = new System.Drawing.Font(Resources.ResourceMessages.RadioButtonFontName(), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.rbNoProxy.Location = new System.Drawing.Point(14, 12);
            this.rbNoProxy.Name = Resources.ResourceMessages.RbNoProxyName();
            this.rbNoProxy.Size = new System.Drawing.Size(86, 18);
            this.rbNoProxy.TabIndex = 18;
            this.rbNoProxy.TabStop = true;
            this.rbNoProxy.Text = Resources.ResourceMessages.RbNoProxyText();
            this.rbNoProxy.UseVisualStyleBackColor = true;
            this.rbNoProxy.CheckedChanged += new System.EventHandler(this.SomeControlsNo_CheckedChanged);
            // 
            // FormProxySettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(339, 201);
            this.Controls.Add(this.rbManualProxy);
            this.Controls.Add(this.rbNoProxy);
            this.Controls.Add(this.textBoxProxyPassword);
            this.Controls.Add(this.textBoxProxyPort);
            this.Controls.Add(this.textBoxProxyLogin);
            this.Controls.Add(this.textBoxProxyServer);
            this.Controls.Add(this.labelProxyPasssword);
            this.Controls.Add(this.labelProxyPort);
            this.Controls.Add(this.labelProxyLogin);
            this.Controls.Add(this.labelProxyServer);
            this.Controls.Add(this.labelLoad);
            this.Controls.Add(this.pictureBoxLoad);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = Resources.ResourceMessages.FormName();
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = Resources.ResourceMessages.FormTitle();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxLoad)).EndInit();
            this.Load += new System.EventHandler(this.FormProxySettings_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// The controls are internal, so other code in the same assembly can reach them.
        /// </summary>
        internal System.Windows.Forms.Button buttonOk;
        internal System.Windows.Forms.Button buttonCancel;
        internal System.Windows.Forms.PictureBox pictureBoxLoad;
        internal System.Windows.Forms.Label labelLoad;
        internal System.Windows.Forms.Label labelProxyServer;
        internal System.Windows.Forms.Label labelProxyLogin;
        internal System.Windows.Forms.Label labelProxyPort;
        internal System.Windows.Forms.Label labelProxyPasssword;
        internal System.Windows.Forms.TextBox textBoxProxyServer;
        internal System.Windows.Forms.TextBox textBoxProxyLogin;
        internal System.Windows.Forms.TextBox textBoxProxyPort;
        internal System.Windows.Forms.TextBox textBoxProxyPassword;
        internal System.Windows.Forms.ToolTip tipValidation;
        internal System.Windows.Forms.RadioButton rbManualProxy;
        internal System.Windows.Forms.RadioButton rbNoProxy;

        #endregion
    }

}
