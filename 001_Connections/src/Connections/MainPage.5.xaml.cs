/*
 * Defines copy-progress event data and opens the system email compose window with one file
 * attached.
 */
namespace Connections
{
    using System;
    using System.Threading.Tasks;
    using Windows.ApplicationModel.Email;
    using Windows.Storage;

    public sealed class CopyProgressEventArgs : EventArgs
    {
        public int TotalFiles { get; set; }
        public int TotalCopied { get; set; }
    }

    internal sealed class EmailSender
    {
        public static async Task ComposeEmailWithFile(StorageFile file)
        {
            var email = new EmailMessage();
            email.Attachments.Add(new EmailAttachment(file.Name, file));

            // This only shows the compose UI, and the user decides whether the message is sent.
            await EmailManager.ShowComposeNewEmailAsync(email);
        }
    }
}
