/*
 * Wraps a web news item for display. Title, Body and IsImportant read through to the wrapped item
 * on every access. IsLooked is a flag kept only here, and it raises PropertyChanged so bound views
 * update when an item is marked as seen.
 */
using GALRIRIX.BLL;
using GALRIRIX.UIBase;
using GALRIRIX.UIKernel;
using GALRIRIX.BLL.Decor;
using GALRIRIX.BLL.Decor.FormState;
using GALRIRIX.Web;

namespace GALRIRIX.ZALTARIX.UI {
    public class FANews : SBaseState {

        private WebNew _item;
        
        public FANews(WebNew item) {
            _item = item;          
        }

        public override string Title {
            get {
                return _item.Title;
            }
        }

        public string Body {
            get {
                return _item.Body;
            }
        }

        public bool IsImportant {
            get {
                return _item.IsImportant;
            }
        }
        /// <summary>
        /// Starts as false and is never written back to the wrapped item.
        /// </summary>
        private bool _IsLooked;
        public bool IsLooked {
            get {
                return _IsLooked;
            }
            set {
                _IsLooked = value;
                OnPropertyChanged("IsLooked");
            }
        }

    }
}
