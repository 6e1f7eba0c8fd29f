/*
 * Deletes a list of file and folder entries through a storage provider: first the files, then the
 * folders. For providers other than OneDrive, it recurses into each folder's child listing. It
 * writes each file name to a status TextBlock and, when a bound collection is set, removes each
 * handled top-level entry from it. DeleteAllAsync creates the cancellation source that
 * CancelDelete and the recursive loops read, so CancelDelete needs DeleteAllAsync to have run
 * first. StatusLabel must be set before deleting files.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Threading;
using ShareFolder;

namespace Connections
{
    /// <summary>
    /// 本文件定义了类 FolderCleaner。
    /// </summary>
    public sealed class FolderCleaner
    {
        private List<FileEntry2> FilesForSharingList;
        private CancellationTokenSource cts;
        private IStorageProvider provider;
        private TextBlock statusLabel;
        private ObservableCollection<FileEntry2> sourceFiles;

        ///<param name="FilesForSharingList">存放需要分享的文件夹和文件</param>
        ///<param name="provider">文件所在的存储位置</param>
        public FolderCleaner(List<FileEntry2> FilesForSharingList, IStorageProvider provider)
        {
            this.FilesForSharingList = FilesForSharingList;
            this.provider = provider;
        }

        /// <summary>
        /// 状态栏，用于显示信息
        /// </summary>
        public TextBlock StatusLabel
        {
            get { return statusLabel; }
            set { statusLabel = value; }
        }

        public ObservableCollection<FileEntry2> SourceFiles
        {
            get { return sourceFiles; }
            set { sourceFiles = value; }
        }

        /// <summary>
        /// 异步方法，用于删除选择的文件夹、包含的文件和文件夹、文件
        /// </summary>
        public async Task DeleteAllAsync()
        {
            cts = new CancellationTokenSource();
            // DeleteFromSource is true only when SourceFiles was assigned; recursive calls pass
            // false, so child entries are never removed from the collection.
            await DeleteSourcesAsync(this.FilesForSharingList, SourceFiles != null, cts.Token);
        }
        /// <summary>
        /// 取消删除操作
        /// </summary>
        public void CancelDelete()
        {
            // Cancellation is only checked between items, so an awaited provider call already in
            // progress finishes first.
            cts.Cancel();
        }
        /// <summary>
        /// 异步删除文件或文件夹
        /// </summary>
        private async Task DeleteSourcesAsync(List<FileEntry2> Items, bool DeleteFromSource, CancellationToken Token)
        {
            IEnumerable<FileEntry2> FileItems = Items.Where(subNotfolder => subNotfolder.IsDirectory == false); //取得选中的文件成员
            // Leaves out the share folder and the back entry that every child listing holds.
            IEnumerable<FileEntry2> DirectoryItems = Items.Where(subfolder => subfolder.IsDirectory == true && subfolder.FileName != StaticConfig.shareFolder && subfolder.FileName != ResourceStrings.GetString(2067)); //取得选中的文件夹成员，并且禁止删除分享文件夹
            foreach (var CurrentFile in FileItems)
            {
                StatusLabel.Text = ShareFolder.Resources.AppResources.DeletingText + CurrentFile.FileName;
                // OneDrive entries are addressed by Id; other providers use Path and FileName
                // joined by a backslash, e.g. Path "C:\a" and FileName "b.txt" give "C:\a\b.txt".
                if (provider.GetType() == typeof(OneDriveService)) { await provider.DeleteAsync(CurrentFile.Id); }
                else await provider.DeleteAsync(CurrentFile.Path + @"\" + CurrentFile.FileName);
                if (DeleteFromSource)
                {
                    if (SourceFiles != null)
                        SourceFiles.Remove(CurrentFile);
                }
                // Checked after the file is deleted and removed, so a cancelled run never leaves a
                // deleted file still listed.
                if (cts.IsCancellationRequested) { return; }
            }
            foreach (var NextFile in DirectoryItems)
            {
                if (cts.IsCancellationRequested) { return; }
                if (provider.GetType() == typeof(OneDriveService))
                {
                    // For OneDrive the folder is only refreshed by Id, with no child listing or
                    // recursion.
                    await provider.RefreshItemAsync(NextFile.Id);
                }
                else
                {
                    List<FileEntry2> ChildFolders = await provider.ListItemsAsync(NextFile.Path + @"\" + NextFile.FileName, "");
                    // Contents are handled before the folder itself is refreshed.
                    await this.DeleteSourcesAsync(ChildFolders, false, Token);
                    // On cancellation, this folder's refresh and its removal from the collection
                    // are skipped.
                    if (cts.IsCancellationRequested) { return; }
                    await provider.RefreshItemAsync(NextFile.Path + @"\" + NextFile.FileName);
                }
                if (DeleteFromSource)
                {
                    if (SourceFiles != null)
                        SourceFiles.Remove(NextFile);
                }
            }
        }
    }
}
