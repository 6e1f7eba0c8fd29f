// Stand-in for the phone platform (Microsoft.Phone.Tasks): launchers and choosers that print what
// they were asked to do instead of opening the phone's apps.
using System;

namespace Microsoft.Phone.Tasks
{
    public enum TaskResult { None, OK, Cancel }

    public class TaskEventArgs : EventArgs
    {
        public TaskResult TaskResult { get; set; }

        public Exception Error { get; set; }
    }

    /// <summary>A chooser: Completed is raised by <see cref="RaiseCompleted"/>, the phone's answer.</summary>
    public abstract class ChooserBase<TTaskEventArgs> where TTaskEventArgs : TaskEventArgs
    {
        public event EventHandler<TTaskEventArgs> Completed;

        public abstract void Show();

        public void RaiseCompleted(TTaskEventArgs e)
        {
            Completed?.Invoke(this, e);
        }
    }

    public sealed class EmailComposeTask
    {
        public string To { get; set; }

        public string Subject { get; set; }

        public string Body { get; set; }

        public void Show()
        {
            Console.WriteLine("EmailComposeTask: to=" + To + " subject=" + Subject + " body=" + Body);
        }
    }

    public sealed class WebBrowserTask
    {
        public Uri Uri { get; set; }

        public void Show()
        {
            Console.WriteLine("WebBrowserTask: uri=" + Uri);
        }
    }

    public sealed class MarketplaceDetailTask
    {
        public void Show()
        {
            Console.WriteLine("MarketplaceDetailTask: this app");
        }
    }

    public sealed class MarketplaceReviewTask
    {
        public void Show()
        {
            Console.WriteLine("MarketplaceReviewTask: this app");
        }
    }

    public sealed class SaveRingtoneTask : ChooserBase<TaskEventArgs>
    {
        public Uri Source { get; set; }

        /// <summary>
        /// Never raises Completed, unlike the phone, which raises it once the chooser closes; here
        /// only RaiseCompleted does.
        /// </summary>
        public override void Show()
        {
            Console.WriteLine("SaveRingtoneTask: source=" + Source);
        }
    }
}
