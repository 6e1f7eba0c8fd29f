using System.Collections.Generic;

namespace Connections
{
    /// <summary>
    /// Supplies the built-in list of six storage providers, each identified by the ClassName that
    /// ProviderConfig.Load matches against saved settings.
    /// </summary>
    public static class DefaultProviders
    {
        static List<ProviderSetting> _providers;

        public static List<ProviderSetting> GetProviders()
        {
            // The list is built on the first call and cached in the static field. Later calls
            // return the same list and the same ProviderSetting objects, so a change such as Load
            // assigning Order is seen by every later caller.
            if (_providers == null)
            {
                _providers = new List<ProviderSetting>();
                // All defaults start with Order 0 and Active true, and Load reassigns Order when
                // it appends one.
                _providers.Add(new ProviderSetting() { ProviderName = "OneDrive (Microsoft)", ClassName = "ConnectionManager", Order = 0, Active = true });
                _providers.Add(new ProviderSetting() { ProviderName = "Dropbox API (Microsoft)", ClassName = "DropBoxOAuthConnectionHelper", Order = 0, Active = true });
                _providers.Add(new ProviderSetting() { ProviderName = "Facebook API (Microsoft) / Internet Connection Needed", ClassName = "FacebookOAuthConnectionHelper", Order = 0, Active = true });
                _providers.Add(new ProviderSetting() { ProviderName = "Google Drive API (Microsoft)", ClassName = "GoogleDriveOAuthConnectionHelper", Order = 0, Active = true });

                _providers.Add(new ProviderSetting() { ProviderName = "Hand Coded FTP Connector (Obdevex)", ClassName = "FTPConnectionHelper", Order = 0, Active = true });
                _providers.Add(new ProviderSetting() { ProviderName = "Hand Coded WebDAV Connector (Obdevex)", ClassName = "WebDavConnectionHelper", Order = 0, Active = true });
            }
            return _providers;
        }
    }
}
