/*
 * Holds the wizard's ordered page list, the current page and shared data, and publishes the
 * property changes the window uses for step text and buttons. SetPages builds the pages from
 * wrappers, then SetOrder chains each page to the next and wires Return handlers backward.
 * HidePage and AddPage detach links from the edit point on, then ReCreatePages rebuilds the tail
 * with fresh dialog instances and raises the Pages change. The no-cancel flag is sticky: once a
 * page has NoCancel, every later page built in the same pass gets it too.
 */
namespace GALRIRIX.UIBase {
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class SWizard : SBaseState {
        /// <summary>
        /// These property names are published through OnPropertyChanged, and the window compares
        /// against them to decide when to refresh its buttons.
        /// </summary>
        public static string EISLASTPAGECHANGED = "IsLastPage";
        public static string EPAGESCHANGED = "Pages";

        private PWizard _page;
        private bool _isLastPage;

        public List<PWizard> Pages { get; set; }

        public object WizardData { get; set; }

        public PWizard CurrentPage {
            get { return _page; }
            set {
                _page = value;
                // Reads the new value back through CurrentPage, so it must be stored first. A page
                // with a null NextPage is the last one, and a null page clears IsLastPage.
                IsLastPage = value != null && (CurrentPage.NextPage == null);
                OnPropertyChanged("PageNumber");
                OnPropertyChanged("PageTitle");
                OnPropertyChanged("CanShowFinishButton");
            }
        }

        public bool CanShowFinishButton {
            get { return CurrentPage.CanShowFinishButton; }
        }

        public virtual PWizard NextPage {
            get { return CurrentPage != null && !IsLastPage ? CurrentPage.NextPage : null; }
        }

        public string PageNumber {
            // Example: for the 2nd of 5 pages, not last, this gives "Шаг 2 из 5.". If that page is
            // last, the total becomes its own position, giving "Шаг 2 из 2.".
            get { return CurrentPage != null ? String.Format("Шаг {0} из {1}.", Pages.IndexOf(CurrentPage) + 1, IsLastPage ? Pages.IndexOf(CurrentPage) + 1 : Pages.Count) : String.Empty; }
        }

        public string PageTitle {
            get { return CurrentPage != null ? String.Format("{0}…", CurrentPage.PageTitle) : String.Empty; }
        }

        public virtual bool IsLastPage {
            get { return _isLastPage; }
            set {
                _isLastPage = value;
                OnPropertyChanged(EISLASTPAGECHANGED);
                OnPropertyChanged("PageNumber");
            }
        }

        public void SetPages(IEnumerable<VWizardPageWrapper> pages) {
            Pages = new List<PWizard>();

            // Becomes true at the first NoCancel wrapper. That page keeps its own flag, and every
            // later page is forced to NoCancel. Example: the flags false, true, false become
            // false, true, true.
            var current = false;

            foreach (var page in pages) {
                Pages.Add(new PWizard(page.Dialog, page.OneWay, current || page.NoCancel, this));
                if (!current) {
                    current = page.NoCancel;
                }
            }

            SetOrder();
        }

        public void HidePage(Type dialogType) {
            var page = FindPage(dialogType);

            if (page == null) {
                return;
            }

            // For the first page the index is raised to 1, because the loop reads Pages[i - 1].
            // Rebuilding then starts at position 1 of the shortened list.
            int index = Pages.IndexOf(page);

            if (index == 0) {
                index++;
            }

            // Detaches the backward Return links from the removed page onward, so the old page
            // objects stop calling their predecessors before they are replaced.
            for (int i = index; i < Pages.Count; i++) {
                Pages[i].Return -= Pages[i - 1].WizardPage_Return;
            }
            Pages.Remove(page);
            ReCreatePages(index);
        }

        public virtual object GetDataContextByDialogType(Type dialogType) {
            // By default every page gets the same WizardData; overrides can return a different
            // context per dialog type.
            return WizardData;
        }

        public void AddPage(VDialog dialog, int index) {
            // A dialog type already in the list is not added a second time.
            if (FindPage(dialog.GetType()) != null) {
                return;
            }

            // Same detaching as in HidePage; Math.Max keeps i - 1 non-negative when inserting at
            // 0.
            for (int i = Math.Max(index, 1); i < Pages.Count; i++) {
                Pages[i].Return -= Pages[i - 1].WizardPage_Return;
            }

            var newPageList = new List<PWizard> {
                new PWizard(dialog, false, false, this)
            };
            // The new page heads the rebuild list, so it lands at index, and the former pages from
            // index on follow it.
            ReCreatePages(newPageList, index);
        }

        private void ReCreatePages(int index) {
            ReCreatePages(new List<PWizard>(), index);
        }

        private void ReCreatePages(List<PWizard> reCreatePages, int index) {
            // Moves the tail starting at index out of Pages, then re-adds it as new PWizard
            // objects. Each one wraps a new dialog of the same type made by
            // Activator.CreateInstance, which needs a public parameterless constructor.
            reCreatePages.AddRange(Pages.GetRange(index, Pages.Count - index));
            Pages.RemoveRange(index, Pages.Count - index);

            // The sticky no-cancel flag restarts at false for the rebuilt tail; pages before index
            // are not revisited.
            var current = false;

            foreach (var page in reCreatePages) {
                Pages.Add(new PWizard((VDialog)Activator.CreateInstance(page.Dialog.GetType()), page.OneWay, current || page.NoCancel, this));
                if (!current) {
                    current = page.NoCancel;
                }
            }

            SetOrder();

            // Tells the window that the list changed, so its next forward step navigates instead
            // of replaying frame history.
            OnPropertyChanged(EPAGESCHANGED);
        }

        private PWizard FindPage(Type dialogType) {
            return Pages.FirstOrDefault(p => p.Dialog.GetType() == dialogType);
        }

        /// <summary>
        /// Links each page to its successor and subscribes the previous page to the next page's
        /// Return. Each link is detached before it is added, so no pair is subscribed twice.
        /// </summary>
        protected void SetOrder() {
            for (var i = 1; i < Pages.Count; i++) {
                Pages[i - 1].NextPage = Pages[i];
                Pages[i].Return -= Pages[i - 1].WizardPage_Return;
                Pages[i].Return += Pages[i - 1].WizardPage_Return;
            }
        }

        public virtual void BeforeNavigate() {

        }

        public virtual void BeforeClose() {
        } 

    }
}
