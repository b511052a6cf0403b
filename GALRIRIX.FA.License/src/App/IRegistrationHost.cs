/*
 * Declares the calls a COM client can make on the registration host, covering confirmation and
 * blocking codes, workplace transfer, logging, proxy settings, and closing or exiting.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace App
{
    [ComVisible( true )]
    interface IRegistrationHost
    {
        String VerifyConnection();
        void closeForm();
        String sendConfirmCode(String account_login, String type_login);
        String verifyConfirmCode(String login, String code, String type);
        void OpenInstruction(String urlId);
        String getAccountLogin();
        String sendBlockingCode(String account_login, String type_login);
        String verifyBlockingCode(String account_login, String type_login, String code);
        void exitApp();
        /// <summary>
        /// Unlike the other code checks, reports its outcome as a bool rather than a string.
        /// </summary>
        bool transferWorkplace( String transfer_code );
        void log(String message);
        void openProxySettings();
    }
}
