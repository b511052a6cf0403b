/*
 * Holds a search text and the column it applies to, and raises PreviewChangeFilter just before and
 * ChangeFilter just after any change that alters the effective filter. Assigning an equal value
 * raises nothing. A column change raises the events only while the search text is non-empty, so
 * switching columns with no text raises nothing.
 */
namespace GALRIRIX.UIBase {
    public class Filter {

        private string _searchText = string.Empty;
        private string _searchColumn = string.Empty;

        public string SearchText {
            get {
                return _searchText;
            }
            set {
                // Preview fires while the old text is still stored, so its handlers read the value
                // before the change; ChangeFilter then sees the new one.
                if (_searchText != value) {
                    OnPreviewChangeFilter();
                    _searchText = value;
                    OnChangeFilter();
                }
            }
        }

        public string SearchColumn {
            get {
                return _searchColumn;
            }
            set {
                if (_searchColumn != value) {
                    if (!string.IsNullOrEmpty(_searchText)) {
                        OnPreviewChangeFilter();
                    }
                    _searchColumn = value;
                    if (!string.IsNullOrEmpty(_searchText)) {
                        OnChangeFilter();
                    }
                }
            }
        }

        #region

        public delegate void DelegateChangeFilter();
        public event DelegateChangeFilter ChangeFilter;
        private void OnChangeFilter() {
            // With no subscribers the event is null and the call is skipped.
            if (ChangeFilter != null) {
                ChangeFilter();
            }
        }

        public delegate void DelegatePreviewChangeFilter();
        public event DelegatePreviewChangeFilter PreviewChangeFilter;
        private void OnPreviewChangeFilter() {
            if (PreviewChangeFilter != null) {
                PreviewChangeFilter();
            }
        }

        #endregion
    }
}
