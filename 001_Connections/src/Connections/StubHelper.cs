/*
 * Keeps one process-wide trial flag, set from the phone marketplace license together with an
 * embedded integer, and a plain holder for download progress.
 */
using System.Windows.Controls;
using System.Security.Cryptography;
using System.Windows.Media.Animation;
using ShareFolder;

namespace Connections
{
    sealed class TrialState
    {
        /// <summary>
        /// Static, so all callers share one flag. It stays false until RefreshTrialStatus runs.
        /// </summary>
        static bool isTrial;
        public TrialState()
        {
        }
        public static bool IsTrial
        {
            get
            {
                return isTrial;
            }
            set
            {
                isTrial = value;
            }
        }
        public static void RefreshTrialStatus()
        {
            Microsoft.Phone.Marketplace.LicenseInformation license = new Microsoft.Phone.Marketplace.LicenseInformation();
            // The marketplace trial result only chooses which embedded integer is read. In both
            // branches, IsTrial is true when that integer is nonzero.
            if (license.IsTrial())
            {
                IsTrial = EmbeddedDataReader.ReadInt32(2860) != 0;
                return;
            }
            IsTrial = EmbeddedDataReader.ReadInt32(2864) != 0;
        }
    }
    public sealed class DownloadProgress
    {
        /// <summary>
        /// There is no range check, so any int is stored as given.
        /// </summary>
        private int progressPercentage;
        public DownloadProgress()
        {
        }
        public int ProgressPercentage
        {
            get
            {
                return progressPercentage;
            }
            set
            {
                progressPercentage = value;
            }
        }
    }
}
