// Stand-in for the phone platform: namespaces of Microsoft.Phone that the app imports without
// calling into them (Info, Notification, BackgroundAudio, Net.NetworkInformation), each with one
// of its types, empty, so that the namespace exists.
namespace Microsoft.Phone.Info
{
    public static class DeviceStatus
    {
    }
}

namespace Microsoft.Phone.Notification
{
    public class HttpNotificationChannel
    {
    }
}

namespace Microsoft.Phone.BackgroundAudio
{
    public sealed class BackgroundAudioPlayer
    {
    }
}

namespace Microsoft.Phone.Net.NetworkInformation
{
    public static class DeviceNetworkInformation
    {
    }
}
