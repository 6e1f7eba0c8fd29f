// Stand-in for Telerik's phone controls (Telerik.Windows.Controls): plain state, no rendering.
using System;

namespace Telerik.Windows.Controls
{
    public class MessageBoxInfoModel
    {
        public object Content { get; set; }
    }

    public class RadTrialApplicationReminder
    {
        public int? OccurrenceUsageCount { get; set; }

        public TimeSpan? AllowedTrialPeriod { get; set; }

        /// <summary>What is left of the allowed period, counted from the installation date.</summary>
        public TimeSpan? RemainingTrialPeriod
        {
            get { return AllowedTrialPeriod - (DateTime.Now - ApplicationUsageHelper.InitialInstallationDate); }
        }

        public MessageBoxInfoModel TrialReminderMessageBoxInfo { get; } = new MessageBoxInfoModel();

        public MessageBoxInfoModel TrialExpiredMessageBoxInfo { get; } = new MessageBoxInfoModel();
    }

    public static class ApplicationUsageHelper
    {
        public static DateTime InitialInstallationDate { get; private set; }

        public static void Init(string applicationVersion)
        {
            if (InitialInstallationDate == default(DateTime))
            {
                InitialInstallationDate = DateTime.Now;
            }
        }
    }
}
