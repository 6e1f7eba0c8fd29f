/*
 * Handles two page events through hand-built async state machines: a delete request raised by a
 * provider view, and the hardware back key. Each handler fills a struct with the page and the
 * event args, then starts it through an AsyncVoidMethodBuilder, which runs MoveNext at once until
 * it reaches an await that has not finished. Deleting asks for confirmation, queues the file in
 * the page's clipboard manager and awaits the deletion. On the back key the page may cancel while
 * busy, leave check mode, clear a root view, or open a folder from a built entry. States and
 * several flags are integers read from EmbeddedDataReader.
 */
using Microsoft.Phone.Controls;
using ShareFolder.Resources;
using ShareFolder.UI.Providers;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Connections
{
    public sealed partial class SharePage : global::Microsoft.Phone.Controls.PhoneApplicationPage, global::Connections.IProviderView
    {
        /// <summary>
        /// Asks before deleting the file a provider view offers for deletion, then deletes it.
        /// </summary>
        private void ProviderUI_DeleteFile(object sender, global::Connections.FileSelectedEventArgs e)
        {
            // Start runs MoveNext on the calling thread, so the confirmation box appears before
            // this handler returns.
            DeleteFileStateMachine stateMachine = new DeleteFileStateMachine();
            stateMachine.Owner = this;
            stateMachine.Context = e;
            stateMachine.Builder = global::System.Runtime.CompilerServices.AsyncVoidMethodBuilder.Create();
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
        }

        /// <summary>
        /// The back key leaves check mode, goes up one folder or back to the connection list
        /// before it leaves the page.
        /// </summary>
        protected override void OnBackKeyPress(global::System.ComponentModel.CancelEventArgs e)
        {
            ProviderCommandStateMachine stateMachine = new ProviderCommandStateMachine();
            stateMachine.Page = this;
            stateMachine.CancelArgs = e;
            stateMachine.Builder = global::System.Runtime.CompilerServices.AsyncVoidMethodBuilder.Create();
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
        }

        private partial struct DeleteFileStateMachine : global::System.Runtime.CompilerServices.IAsyncStateMachine
        {
            public int State;
            public global::System.Runtime.CompilerServices.AsyncVoidMethodBuilder Builder;
            public global::Connections.SharePage Owner;
            public global::Connections.FileSelectedEventArgs Context;
            private global::System.Runtime.CompilerServices.TaskAwaiter Awaiter;

            /// <summary>
            /// The state machine resumes here after an await as well as on its first run; local
            /// variables do not survive between runs, only the struct's fields do.
            /// </summary>
            void global::System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
            {
                try
                {
                    int state = this.State;
                    global::System.Runtime.CompilerServices.TaskAwaiter awaiter;
                    // The first run arrives with State -1 from ProviderUI_DeleteFile, and a
                    // resumed run is told apart by comparing State with an embedded value; the
                    // else branch is the resume path after DeleteFilesAsync.
                    if (state != global::Connections.EmbeddedDataReader.ReadInt32(3740))
                    {
                        global::System.Windows.MessageBoxResult result = global::System.Windows.MessageBox.Show(string.Format(global::ShareFolder.Resources.AppResources.DeleteFileMsgText, this.Context.SelectedFile.FileName), ShareFolder.Resources.AppResources.MsgBoxAtenttionTitleText, (global::System.Windows.MessageBoxButton)global::Connections.EmbeddedDataReader.ReadInt32(3744));
                        // Deletion goes ahead only when the box returns the result matching an
                        // embedded value; any other answer falls through to SetResult with nothing
                        // deleted.
                        if ((int)result == global::Connections.EmbeddedDataReader.ReadInt32(3748))
                        {
                            // The file is queued in the clipboard manager first because
                            // DeleteFilesAsync deletes whatever items that manager holds.
                            this.Owner.clipboardManager.SelectSingleFile(this.Context.SelectedFile);
                            awaiter = this.Owner.clipboardManager.DeleteFilesAsync(this.Owner.TitleText).GetAwaiter();
                            if (!awaiter.IsCompleted)
                            {
                                this.State = global::Connections.EmbeddedDataReader.ReadInt32(3752);
                                this.Awaiter = awaiter;
                                // State and Awaiter must be stored before this call, because the
                                // resumed MoveNext reads them to take the else branch.
                                this.Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                                return;
                            }

                            // On an already finished task, GetResult rethrows any failure from the
                            // deletion, which the catch below hands to the builder.
                            awaiter.GetResult();
                        }
                    } else
                    {
                        awaiter = this.Awaiter;
                        // Clearing the stored awaiter drops the struct's reference to the finished
                        // task before its result is read.
                        this.Awaiter = default(global::System.Runtime.CompilerServices.TaskAwaiter);
                        this.State = global::Connections.EmbeddedDataReader.ReadInt32(3760);
                        awaiter.GetResult();
                    }
                }
                catch (global::System.Exception ex)
                {
                    this.State = global::Connections.EmbeddedDataReader.ReadInt32(3764);
                    // The exception goes to the builder instead of escaping MoveNext; the void
                    // handler's caller cannot observe it.
                    this.Builder.SetException(ex);
                    return;
                }

                // Reached when the user declines, and when the deletion completes, whether it
                // finished at once or after resuming.
                this.State = global::Connections.EmbeddedDataReader.ReadInt32(3768);
                this.Builder.SetResult();
            }

            /// <summary>
            /// Forwards to the builder so it can bind to the boxed copy of this struct that later
            /// resumes.
            /// </summary>
            [global::System.Diagnostics.DebuggerHidden()]
            void global::System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(global::System.Runtime.CompilerServices.IAsyncStateMachine param0)
            {
                this.Builder.SetStateMachine(param0);
            }
        }

        /// <summary>
        /// Holds a name so that MatchesName can serve as a predicate over StackPanels; ExpectedName
        /// must be set first.
        /// </summary>
        private sealed class NameMatchFilter
        {
            public NameMatchFilter()
            {
            }

            public string ExpectedName;
            public bool MatchesName(global::System.Windows.Controls.StackPanel panel)
            {
                // Exact, case-sensitive equality: a null ExpectedName matches only a panel whose
                // Name is null, and a null panel throws.
                return panel.Name == this.ExpectedName;
            }
        }

        private struct ProviderCommandStateMachine : global::System.Runtime.CompilerServices.IAsyncStateMachine
        {
            public int State;
            public global::System.Runtime.CompilerServices.AsyncVoidMethodBuilder Builder;
            public global::Connections.SharePage Page;
            public global::System.ComponentModel.CancelEventArgs CancelArgs;
            /// <summary>
            /// These fields hold values that must outlive the await inside MoveNext.
            /// </summary>
            public global::ShareFolder.UI.Providers.BaseProviderUI providerUi;
            public string currentPath;
            public global::Connections.FileEntry2 newItem;
            private global::System.Runtime.CompilerServices.TaskAwaiter Awaiter;
            private object pendingState;
            void global::System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
            {
                try
                {
                    int state = this.State;
                    global::System.Runtime.CompilerServices.TaskAwaiter awaiter;
                    // The first test catches a run resumed after OpenFolderAsync; otherwise, with
                    // a share or sort window open, nothing happens and Cancel stays as it was
                    // passed in.
                    if (state == global::Connections.EmbeddedDataReader.ReadInt32(3776))
                    {
                        awaiter = this.Awaiter;
                        this.Awaiter = default(global::System.Runtime.CompilerServices.TaskAwaiter);
                        this.State = global::Connections.EmbeddedDataReader.ReadInt32(3808);
                        awaiter.GetResult();
                    } else if (!this.Page.ShareWindow.IsOpen && !this.Page.SortWindow.IsOpen)
                    {
                        if (this.Page.BusyIndicator.IsRunning)
                        {
                            // While the busy indicator runs, only the Cancel flag is set, from an
                            // embedded value, and no navigation is tried.
                            this.CancelArgs.Cancel = global::Connections.EmbeddedDataReader.ReadInt32(3780) != 0;
                        } else
                        {
                            this.providerUi = this.Page.SelectedProvider();
                            if (this.providerUi.FileListControl.IsCheckModeActive)
                            {
                                // Leaving check mode is the whole effect of this press; Cancel is
                                // set right after from an embedded value.
                                this.providerUi.FileListControl.IsCheckModeActive = global::Connections.EmbeddedDataReader.ReadInt32(3784) != 0;
                                this.CancelArgs.Cancel = global::Connections.EmbeddedDataReader.ReadInt32(3788) != 0;
                            } else if (this.providerUi.CanOperate)
                            {
                                // A null or empty account name counts the same as a match with the
                                // resource string, so a provider with no account name also takes
                                // the root branch.
                                this.currentPath = this.providerUi.Provider.GetAccountName();
                                if (string.IsNullOrEmpty(this.currentPath) || this.currentPath == ResourceStrings.GetString(11313)) /* We are at MyRoot level*/
                                {
                                    // At the root with no connections, nothing is changed and
                                    // Cancel is left as passed in.
                                    if (this.providerUi.HasConnections)
                                    {
                                        this.CancelArgs.Cancel = global::Connections.EmbeddedDataReader.ReadInt32(3812) != 0;
                                        this.providerUi.ClearView();
                                        // The child index and the Visibility value both come from
                                        // embedded integers, applied to whichever panel
                                        // FindSelectedPanel returns.
                                        this.Page.FindSelectedPanel().Children[global::Connections.EmbeddedDataReader.ReadInt32(3816)].Visibility = (global::System.Windows.Visibility)global::Connections.EmbeddedDataReader.ReadInt32(3820);
                                    }
                                } else
                                {
                                    // Cancel is set before the await because OnBackKeyPress
                                    // returns to its caller at the first await that does not
                                    // finish at once, and a value set later would arrive after
                                    // that return.
                                    this.CancelArgs.Cancel = global::Connections.EmbeddedDataReader.ReadInt32(3792) != 0;
                                    // The entry handed to OpenFolderAsync is built here rather
                                    // than taken from the file list; its name is a resource string
                                    // and its directory flag an embedded value.
                                    this.newItem = new global::Connections.FileEntry2
                                    {
                                        FileName = ResourceStrings.GetString(2067),
                                        IsDirectory = global::Connections.EmbeddedDataReader.ReadInt32(3796) != 0
                                    };
                                    awaiter = this.providerUi.OpenFolderAsync(this.newItem).GetAwaiter();
                                    if (!awaiter.IsCompleted)
                                    {
                                        this.State = global::Connections.EmbeddedDataReader.ReadInt32(3800);
                                        this.Awaiter = awaiter;
                                        // If the open has not finished, MoveNext returns here and
                                        // runs again through the first branch once it completes.
                                        this.Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                                        return;
                                    }

                                    awaiter.GetResult();
                                }
                            }
                        }
                    }
                }
                catch (global::System.Exception ex)
                {
                    this.State = global::Connections.EmbeddedDataReader.ReadInt32(3824);
                    this.Builder.SetException(ex);
                    return;
                }

                this.State = global::Connections.EmbeddedDataReader.ReadInt32(3828);
                this.Builder.SetResult();
            }

            [global::System.Diagnostics.DebuggerHidden()]
            void global::System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(global::System.Runtime.CompilerServices.IAsyncStateMachine param0)
            {
                // Same forwarding as in the delete state machine, letting the builder bind to the
                // boxed copy that resumes.
                this.Builder.SetStateMachine(param0);
            }
        }
    }
}
