/*
 * Gives typed access to the string resources embedded under App.Resources. The ResourceManager is
 * created on first use, and each ResourceMessages method looks up, through Get, the entry named
 * exactly like the method. LicenseStorage and LicenseServerClient use these strings as log
 * formats, XML element names, request paths, the HTTP method and content type, and the TripleDES
 * key and IV. Others serve as names and captions of form controls.
 */
namespace App {
    /// <summary>
    ///   Строки, которые код скрывает от читателя. Они читаются из ресурса сборки "App.Resources",
    ///   как у Resources3, под именем метода; здесь их значения не восстановлены и не подставлены.
    ///   Нет ресурса - GetString бросает MissingManifestResourceException, и путь, которому нужна
    ///   строка (ключи файла лицензии, запросы к серверу лицензий, сведения о машине), отказывает.
    /// </summary>
    internal class Resources {
        /// <summary>
        /// Created lazily by ResourceManager and then reused. There is no locking, so two threads
        /// on first use may each create one, and either works.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        /// <summary>
        /// Never assigned here, so it stays null and GetString resolves with the current UI
        /// culture, falling back to the neutral resources.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must match the embedded resource's name;
                    // typeof(Resources).Assembly selects the assembly containing this class.
                    resourceMan = new global::System.Resources.ResourceManager("App.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static class ResourceMessages {
            /// <summary>
            /// GetString returns null when the resources exist but hold no entry with this name, so
            /// callers receive null rather than an exception.
            /// </summary>
            private static string Get(string name) { return ResourceManager.GetString(name, resourceCulture); }

            internal static string AlgorithmNotSupported() { return Get("AlgorithmNotSupported"); }
            internal static string AlgorithmPrefix() { return Get("AlgorithmPrefix"); }
            internal static string BA() { return Get("BA"); }
            internal static string BB() { return Get("BB"); }
            internal static string BC() { return Get("BC"); }
            internal static string BD() { return Get("BD"); }
            internal static string BE() { return Get("BE"); }
            internal static string BF() { return Get("BF"); }
            internal static string BG() { return Get("BG"); }
            internal static string BH() { return Get("BH"); }
            internal static string BI() { return Get("BI"); }
            internal static string BJ() { return Get("BJ"); }
            internal static string BK() { return Get("BK"); }
            internal static string BL() { return Get("BL"); }
            internal static string BM() { return Get("BM"); }
            internal static string BN() { return Get("BN"); }
            /// <summary>
            /// Lookup is case-sensitive, so BO, the log format for a failed request, and Bo, the
            /// POST content type, are separate entries. BN and Bn are separate in the same way.
            /// </summary>
            internal static string BO() { return Get("BO"); }
            /// <summary>
            /// BP is passed to WebClient.UploadFile as the HTTP method, while Bp is the log format
            /// for a failed upload.
            /// </summary>
            internal static string BP() { return Get("BP"); }
            /// <summary>
            /// BQ prefixes the access-check link in both VerifyProxy and VerifyAccess, while Bq is
            /// the exact reply counted as success.
            /// </summary>
            internal static string BQ() { return Get("BQ"); }
            internal static string BR() { return Get("BR"); }
            internal static string BS() { return Get("BS"); }
            internal static string Ba() { return Get("Ba"); }
            internal static string Bb() { return Get("Bb"); }
            internal static string Bc() { return Get("Bc"); }
            internal static string Bd() { return Get("Bd"); }
            internal static string Be() { return Get("Be"); }
            internal static string Bf() { return Get("Bf"); }
            internal static string Bg() { return Get("Bg"); }
            internal static string Bh() { return Get("Bh"); }
            internal static string Bi() { return Get("Bi"); }
            internal static string Bj() { return Get("Bj"); }
            internal static string Bk() { return Get("Bk"); }
            internal static string Bl() { return Get("Bl"); }
            internal static string Bm() { return Get("Bm"); }
            /// <summary>
            /// Log format for a failed proxy setup in the three request methods.
            /// </summary>
            internal static string Bn() { return Get("Bn"); }
            /// <summary>
            /// Content-Type header value for Post.
            /// </summary>
            internal static string Bo() { return Get("Bo"); }
            internal static string Bp() { return Get("Bp"); }
            internal static string Bq() { return Get("Bq"); }
            internal static string Br() { return Get("Br"); }
            internal static string ButtonCancelName() { return Get("ButtonCancelName"); }
            internal static string ButtonCancelText() { return Get("ButtonCancelText"); }
            internal static string ButtonOkName() { return Get("ButtonOkName"); }
            internal static string ButtonOkText() { return Get("ButtonOkText"); }
            /// <summary>
            /// The UTF-8 bytes of CR are the key passed to every TripleDES encrypt and decrypt in
            /// LicenseStorage, and Cq supplies the IV. A stored file can be read back only with the
            /// same two values it was written with.
            /// </summary>
            internal static string CR() { return Get("CR"); }
            /// <summary>
            /// Element name of the flags, the last child written and read under the root.
            /// </summary>
            internal static string CS() { return Get("CS"); }
            internal static string CX() { return Get("CX"); }
            internal static string CY() { return Get("CY"); }
            internal static string CZ() { return Get("CZ"); }
            internal static string Cq() { return Get("Cq"); }
            /// <summary>
            /// Message of the FileNotFoundException that LoadLicense throws when the license file
            /// is missing.
            /// </summary>
            internal static string Cr() { return Get("Cr"); }
            internal static string CryptoStreamError() { return Get("CryptoStreamError"); }
            internal static string Cw() { return Get("Cw"); }
            internal static string Cx() { return Get("Cx"); }
            internal static string Cy() { return Get("Cy"); }
            internal static string Cz() { return Get("Cz"); }
            internal static string EmptyFlagSet() { return Get("EmptyFlagSet"); }
            internal static string FlagItemSeparator() { return Get("FlagItemSeparator"); }
            internal static string FormName() { return Get("FormName"); }
            internal static string FormTitle() { return Get("FormTitle"); }
            /// <summary>
            /// Element name for the optional contract number. Whether Read expects it depends only
            /// on this name occurring in the stored text.
            /// </summary>
            internal static string I() { return Get("I"); }
            internal static string InvalidItemType() { return Get("InvalidItemType"); }
            internal static string InvalidNewItemType() { return Get("InvalidNewItemType"); }
            internal static string ItemParameterName() { return Get("ItemParameterName"); }
            /// <summary>
            /// Root element name of the storage XML. It is a separate entry from k.
            /// </summary>
            internal static string K() { return Get("K"); }
            internal static string LabelLoadName() { return Get("LabelLoadName"); }
            internal static string LabelProxyLoginName() { return Get("LabelProxyLoginName"); }
            internal static string LabelProxyLoginText() { return Get("LabelProxyLoginText"); }
            internal static string LabelProxyPasswordName() { return Get("LabelProxyPasswordName"); }
            internal static string LabelProxyPasswordText() { return Get("LabelProxyPasswordText"); }
            internal static string LabelProxyPortName() { return Get("LabelProxyPortName"); }
            internal static string LabelProxyPortText() { return Get("LabelProxyPortText"); }
            internal static string LabelProxyServerName() { return Get("LabelProxyServerName"); }
            internal static string LabelProxyServerText() { return Get("LabelProxyServerText"); }
            internal static string NewItemParameterName() { return Get("NewItemParameterName"); }
            internal static string PictureBoxLoadName() { return Get("PictureBoxLoadName"); }
            internal static string RadioButtonFontName() { return Get("RadioButtonFontName"); }
            internal static string RbManualProxyName() { return Get("RbManualProxyName"); }
            internal static string RbManualProxyText() { return Get("RbManualProxyText"); }
            internal static string RbNoProxyName() { return Get("RbNoProxyName"); }
            internal static string RbNoProxyText() { return Get("RbNoProxyText"); }
            internal static string SerializationFailed() { return Get("SerializationFailed"); }
            internal static string TextBoxProxyLoginName() { return Get("TextBoxProxyLoginName"); }
            internal static string TextBoxProxyPasswordName() { return Get("TextBoxProxyPasswordName"); }
            internal static string TextBoxProxyPortName() { return Get("TextBoxProxyPortName"); }
            internal static string TextBoxProxyServerName() { return Get("TextBoxProxyServerName"); }
            internal static string cA() { return Get("cA"); }
            internal static string cB() { return Get("cB"); }
            internal static string cC() { return Get("cC"); }
            internal static string cD() { return Get("cD"); }
            internal static string cE() { return Get("cE"); }
            internal static string cF() { return Get("cF"); }
            internal static string ca() { return Get("ca"); }
            internal static string cb() { return Get("cb"); }
            internal static string cc() { return Get("cc"); }
            internal static string cd() { return Get("cd"); }
            internal static string ce() { return Get("ce"); }
            internal static string cf() { return Get("cf"); }
            /// <summary>
            /// Element name for the version number, the first child of the root.
            /// </summary>
            internal static string e() { return Get("e"); }
            /// <summary>
            /// Name of the wrapper element around the managers' XML.
            /// </summary>
            internal static string g() { return Get("g"); }
            /// <summary>
            /// Element name for the optional init date. Like I, it is detected by searching the
            /// text.
            /// </summary>
            internal static string k() { return Get("k"); }
            internal static string p() { return Get("p"); }
        }
    }
}
