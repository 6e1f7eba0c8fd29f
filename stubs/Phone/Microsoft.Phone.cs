// Stand-in for the phone platform (Microsoft.Phone): plain state, no rendering. The Marketplace
// licence is an app-store stand-in: it answers as an unpaid, trial install.
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationFrame : Frame
    {
    }

    public class TransitionFrame : PhoneApplicationFrame
    {
    }

    public class PhoneApplicationPage : Page
    {
        public IApplicationBar ApplicationBar { get; set; }

        public event EventHandler<CancelEventArgs> BackKeyPress;

        /// <summary>The phone's back key: raises BackKeyPress, then OnBackKeyPress; true when neither cancelled.</summary>
        public bool RaiseBackKeyPress()
        {
            CancelEventArgs e = new CancelEventArgs();
            BackKeyPress?.Invoke(this, e);
            OnBackKeyPress(e);
            return !e.Cancel;
        }

        protected virtual void OnBackKeyPress(CancelEventArgs e)
        {
        }
    }

    /// <summary>Selects its first item when items are added and none is selected; clearing the items clears the selection.</summary>
    public class Pivot : Selector
    {
        internal override void OnItemsChanged()
        {
            if (Items.Count == 0)
            {
                SelectedItem = null;
            }
            else if (SelectedItem == null)
            {
                SelectedItem = Items[0];
            }
        }
    }

    public class PivotItem : ContentControl
    {
        public object Header { get; set; }
    }

    /// <summary>The toolkit's long-press menu.</summary>
    public class ContextMenu : ItemsControl
    {
        public bool IsOpen { get; set; }
    }
}

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode { Enabled, Disabled }

    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ActivatedEventArgs : EventArgs
    {
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }

    public class ClosingEventArgs : EventArgs
    {
    }

    /// <summary>A launch by the share target, carrying what was shared.</summary>
    public class ShareLaunchingEventArgs : LaunchingEventArgs
    {
        public Windows.ApplicationModel.Activation.ShareTargetActivatedEventArgs ShareTargetActivatedEventArgs { get; set; }
    }

    /// <summary>The application's lifetime object; the host raises its events.</summary>
    public class PhoneApplicationService
    {
        public PhoneApplicationService()
        {
            Current = this;
        }

        public static PhoneApplicationService Current { get; private set; }

        public IdleDetectionMode UserIdleDetectionMode { get; set; }

        public event EventHandler<LaunchingEventArgs> Launching;

        public event EventHandler<ActivatedEventArgs> Activated;

        public event EventHandler<DeactivatedEventArgs> Deactivated;

        public event EventHandler<ClosingEventArgs> Closing;

        /// <summary>Raised when the app comes back from a picker, with what was picked.</summary>
        public event EventHandler<Windows.ApplicationModel.Activation.IActivatedEventArgs> ContractActivated;

        public void RaiseLaunching(LaunchingEventArgs e)
        {
            Launching?.Invoke(this, e);
        }

        public void RaiseActivated(ActivatedEventArgs e)
        {
            Activated?.Invoke(this, e);
        }

        public void RaiseDeactivated(DeactivatedEventArgs e)
        {
            Deactivated?.Invoke(this, e);
        }

        public void RaiseClosing(ClosingEventArgs e)
        {
            Closing?.Invoke(this, e);
        }

        public void RaiseContractActivated(Windows.ApplicationModel.Activation.IActivatedEventArgs e)
        {
            ContractActivated?.Invoke(this, e);
        }
    }
}

namespace Microsoft.Phone.Marketplace
{
    /// <summary>
    /// App-store stand-in: every install is an unpaid trial. Only a test may say otherwise, through
    /// <see cref="SimulatedTrial"/>.
    /// </summary>
    public sealed class LicenseInformation
    {
        public static bool SimulatedTrial { get; set; } = true;

        public bool IsTrial()
        {
            return SimulatedTrial;
        }
    }
}
