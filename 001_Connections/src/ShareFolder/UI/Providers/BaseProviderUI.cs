/*
 * Keeps a storage provider's full entry list and rebuilds a bindable, sorted Files collection from
 * it, with folders before files. Subclasses load entries and pass them to SetFileList, which sorts
 * them through ApplySort and shows or hides a separate back item for a special leading entry.
 * Tapping that item, or calling OpenFolderAsync, changes the provider's position and then calls
 * the subclass's RefreshAsync. Events tell the hosting page about renaming, opening, deleting,
 * work and readiness, and NavigateToPage finds that page by walking up the visual tree.
 */
using ShareFolder.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;

using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Microsoft.Phone.Controls;
using Telerik.Windows.Controls;
using Connections;

namespace ShareFolder.UI.Providers
{
    public abstract class BaseProviderUI : UserControl
    {
        protected IStorageProvider currentProvider;
        protected string currentPath;
        protected LogoControl backItem;
        
        
        
        /// <summary>
        /// The unsorted list last passed to SetFileList. ApplySort rebuilds Files from it, so it
        /// must be set before any sort runs.
        /// </summary>
        protected List<FileEntry2> allFiles;

        /// <summary>
        /// Holds the default SortType value until ApplySort first records a choice.
        /// </summary>
        protected SortType currentSort;


        public BaseProviderUI()
        {
            Files = new ObservableCollection<FileEntry2>();


            // Registers both logo control types with Telerik's interaction effects, so the back
            // item and similar controls get its tap feedback.
            Telerik.Windows.Controls.InteractionEffectManager.AllowedTypes.Add(typeof(LogoControl));
            Telerik.Windows.Controls.InteractionEffectManager.AllowedTypes.Add(typeof(LogoControl2));
        }

            
        public IStorageProvider Provider
        {
            get
            {
                return currentProvider;
            }
        }
        public event EventHandler<FileSelectedEventArgs> Deleting;
        public event EventHandler<FileSelectedEventArgs> Renaming;
        public event EventHandler<FileSelectedEventArgs> Openning;
        public event EventHandler Working;


        public event EventHandler AfterSort;
        public event EventHandler<ClipboardClearEventArgs> Ready;
        public abstract Task LoadFilesAsync();
        public abstract Task RefreshAsync();
        public abstract Task OpenPathAsync(object sender, string filename);
        public abstract void ClearView();

        public ObservableCollection<FileEntry2> Files
        {
            get;
            protected set;
        }
        public bool CanOperate
        {
            get;
            protected set;
        }
        public bool HasConnections
        {
            get;
            protected set;
        }
        public bool AllowSharing
        {
            get;
            protected set;
        }


        public string Title
        {
            get;
            protected set;
        }
        public string ProviderName
        {
            get;
            protected set;
        }

        public string Filter
        {
            get;
            set;
        }
        public RadDataBoundListBox FileListControl
        {
            get;
            protected set;
        }

        

        /// <summary>
        /// The special entry is checked only at index 0. ApplySort leaves it out of Files, so here
        /// it becomes the back item's DataContext instead of appearing as a list row.
        /// </summary>
        protected void SetFileList(List<FileEntry2> fileList)
        {
            allFiles = fileList;
            ApplySort(currentSort);
            
            if (backItem != null)
            {
                //BackItem
                if (fileList.Count > 0 && fileList[0].FileName == ResourceStrings.GetString(2067))
                {
                    backItem.DataContext = fileList[0];
                    backItem.Visibility = Visibility.Visible;
                }
                else
                {
                    backItem.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Files is cleared and refilled in place, so bound lists see the new order. Folders are
        /// only ever ordered by name: ByNameDesc reverses them, and every other sort type,
        /// including date and extension, sorts them ascending by name.
        /// </summary>
        public void ApplySort(SortType sType)
        {
            Files.Clear();
            // Leaves out the entry named by resource string 2067, which SetFileList shows through
            // the back item instead.
            IEnumerable<FileEntry2> folders = allFiles.Where(x => x.IsDirectory && x.FileName != ResourceStrings.GetString(2067));
            switch (sType)
            {
                case SortType.ByNameAsc:
                    folders = folders.OrderBy(x => x.FileName);
                    break;
                case SortType.ByNameDesc:
                    folders = folders.OrderByDescending(x => x.FileName);
                    break;
                default:
                    folders = folders.OrderBy(x => x.FileName);
                    break;
            }
            foreach (FileEntry2 fm in folders)
            {
                Files.Add(fm);
            }
            // For a sort type with no case below, files keep their order from allFiles. An entry
            // that is neither IsDirectory nor IsFile is never added to Files.
            IEnumerable<FileEntry2> files = (from c in allFiles where c.IsFile select c);
            switch (sType)
            {
                case SortType.ByNameAsc:
                    files = files.OrderBy(x => x.FileName);
                    break;
                case SortType.ByNameDesc:
                    files = files.OrderByDescending(x => x.FileName);
                    break;
                case SortType.ByDateAsc:
                    files = files.OrderBy(x => x.LastWriteTime);
                    break;
                case SortType.ByDateDesc:
                    files = files.OrderByDescending(x => x.LastWriteTime);
                    break;
                case SortType.ByExtAsc:
                    // Extensions are compared upper-cased, so ".TXT" and ".txt" group together,
                    // and ties are broken by ascending file name even in the descending case.
                    files = files.OrderBy(x => x.Extension.ToUpper()).ThenBy(x => x.FileName);
                    break;
                case SortType.ByExtDesc:
                    files = files.OrderByDescending(x => x.Extension.ToUpper()).ThenBy(x => x.FileName);
                    break;
            }
            foreach (FileEntry2 fm in files)
            {
                Files.Add(fm);
            }
            if (currentSort != sType)
                currentSort = sType;

            // Raised after every call, even if the sort type did not change.
            if (AfterSort != null)
                AfterSort(this, new EventArgs());
        }
        public SortType GetSortType()
        {
            return currentSort;
        }

        protected void BindBackItem(LogoControl btm)
        {
            btm.Tap += BackItem_Tap;
            backItem = btm;
        }
        /// <summary>
        /// The DataContext is the entry that SetFileList assigned to the back item.
        /// </summary>
        async void BackItem_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            await OpenFolderAsync((sender as LogoControl).DataContext as FileEntry2);
        }

        /// <summary>
        /// Only looks at entries currently in Files, not at everything in allFiles.
        /// </summary>
        public List<FileEntry2> GetCheckedFiles()
        {
            return Files.Where(x => x.Checked).ToList();
        }
        /// <summary>
        /// Does nothing for an entry that is not a directory. For a directory, the provider gets
        /// RemoveItem, or Disconnect for the special entry. The filter is then cleared, and the
        /// view reloads through the subclass's RefreshAsync.
        /// </summary>
        public async Task OpenFolderAsync(FileEntry2 fm)
        {
            try
            {
                if (fm.IsDirectory)
                {
                    if (fm.FileName != ResourceStrings.GetString(2067))
                    {
                        Provider.RemoveItem(fm);
                    }
                    else
                    {
                        Provider.Disconnect();
                    }

                    //filter
                    Filter = "";

                    await this.RefreshAsync();
                }
            }
            catch (Exception ex)
            {
                Provider.Disconnect();
                // Show
                System.Windows.MessageBox.Show(ex.Message);
                RaiseReady(new ClipboardClearEventArgs());
            }
        }
        /// <summary>
        /// currentPath takes the title before navigation starts. The control must sit inside a
        /// PhoneApplicationPage's visual tree for the page lookup to succeed.
        /// </summary>
        protected void NavigateToPage(Uri uri,string title)
        {
            currentPath = title;

            var nav = this.VisualParentWalk(this, typeof(PhoneApplicationPage)) as PhoneApplicationPage;
            nav.NavigationService.Navigate(uri);
        }

        /// <summary>
        /// Returns obj itself if it is already of the given type, otherwise the nearest matching
        /// ancestor, or null once the tree root is passed.
        /// </summary>
        private DependencyObject VisualParentWalk(DependencyObject obj, Type type)
        {
            DependencyObject retObj = obj;
            while (retObj != null)
            {
                if (type.IsInstanceOfType(retObj))
                    break;
                else
                    retObj = VisualTreeHelper.GetParent(retObj);

            }
            return retObj;
        }


        /// <summary>
        /// Each Raise helper calls its event only when it has subscribers, with this control as
        /// sender.
        /// </summary>
        protected void RaiseRenaming(FileSelectedEventArgs args)
        {
            if (Renaming != null)
                Renaming(this, args);
        }
        protected void RaiseOpening(FileSelectedEventArgs args)
        {
            if (Openning != null)
                Openning(this, args);
        }
        protected void RaiseDeleting(FileSelectedEventArgs args)
        {
            if (Deleting != null)
                Deleting(this, args);
        }
        protected void RaiseWorking(EventArgs args)
        {
            if (Working != null)
                Working(this, args);
        }
        protected void RaiseReady(ClipboardClearEventArgs args)
        {
            if (Ready != null)
                Ready(this, args);
        }

        /// <summary>
        /// Deletes the named file or folder of the current folder; a failure comes back as its
        /// message instead of being thrown.
        /// </summary>
        public async Task<AsyncError> SwitchToAsync(FileType type, string name)
        {
            // ErrorMessage stays null unless an exception is caught.
            AsyncError result = new AsyncError();
            try
            {
                // The path is the account name, then resource string 1709, then the name, all
                // joined without any other separator.
                string path = Provider.GetAccountName() + ResourceStrings.GetString(1709) + name;
                // Only a File is deleted. Every other type goes to RefreshItemAsync on the same
                // path.
                if (type == FileType.File)
                    await Provider.DeleteAsync(path);
                else
                    await Provider.RefreshItemAsync(path);
            }
            catch (Exception ex)
            {
                result.ErrorMessage = ex.Message;
            }
            return result;
        }
    }

    /// <summary>
    /// The outcome of a provider view's operation: empty when it succeeded.
    /// </summary>
    public sealed class AsyncError
    {
        public string ErrorMessage { get; set; }
    }
}
