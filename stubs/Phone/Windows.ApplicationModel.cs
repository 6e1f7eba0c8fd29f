// Stand-in for WinRT's mail composer (Windows.ApplicationModel.Email), which has no mail client
// here, and for namespaces the app only imports (Windows.ApplicationModel.Core,
// Windows.Networking.Proximity), each with one of its types so it exists.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Storage.Streams;

namespace Windows.ApplicationModel.Email
{
    public sealed class EmailAttachment
    {
        public EmailAttachment(string fileName, IRandomAccessStreamReference data)
        {
            FileName = fileName;
            Data = data;
        }

        public string FileName { get; set; }

        public IRandomAccessStreamReference Data { get; set; }
    }

    public sealed class EmailMessage
    {
        public IList<EmailAttachment> Attachments { get; } = new List<EmailAttachment>();
    }

    public static class EmailManager
    {
        /// <summary>Would open the phone's mail composer; there is none here.</summary>
        public static Task ShowComposeNewEmailAsync(EmailMessage message)
        {
            throw new NotSupportedException("There is no mail composer here.");
        }
    }
}

namespace Windows.ApplicationModel.Core
{
    public static class CoreApplication
    {
    }
}

namespace Windows.Networking.Proximity
{
    public static class PeerFinder
    {
    }
}
