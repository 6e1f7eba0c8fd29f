// Stand-in for the phone platform (WinRT's Windows.Networking and .Connectivity): the host names
// are the IPv4 addresses of this machine's network interfaces that are up.
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Windows.Networking.Connectivity;

namespace Windows.Networking
{
    public sealed class HostName
    {
        public HostName(string hostName)
        {
            CanonicalName = hostName;
        }

        public string CanonicalName { get; }

        /// <summary>The adapter of an address of this machine; null for other names.</summary>
        public IPInformation IPInformation { get; internal set; }
    }
}

namespace Windows.Networking.Connectivity
{
    public sealed class IPInformation
    {
        internal IPInformation(NetworkAdapter networkAdapter)
        {
            NetworkAdapter = networkAdapter;
        }

        public NetworkAdapter NetworkAdapter { get; }
    }

    public sealed class NetworkAdapter
    {
        internal NetworkAdapter(uint ianaInterfaceType)
        {
            IanaInterfaceType = ianaInterfaceType;
        }

        /// <summary>The IANA ifType: 6 Ethernet, 24 loopback, 71 Wi-Fi (IEEE 802.11), 1 other.</summary>
        public uint IanaInterfaceType { get; }
    }

    public static class NetworkInformation
    {
        public static IReadOnlyList<HostName> GetHostNames()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(nic => nic.OperationalStatus == OperationalStatus.Up)
                .SelectMany(nic => nic.GetIPProperties().UnicastAddresses
                    .Where(address => address.Address.AddressFamily == AddressFamily.InterNetwork)
                    .Select(address => new HostName(address.Address.ToString())
                    {
                        IPInformation = new IPInformation(new NetworkAdapter(IanaType(nic.NetworkInterfaceType))),
                    }))
                .ToList();
        }

        private static uint IanaType(NetworkInterfaceType type)
        {
            switch (type)
            {
                case NetworkInterfaceType.Ethernet:
                    return 6;
                case NetworkInterfaceType.Loopback:
                    return 24;
                case NetworkInterfaceType.Wireless80211:
                    return 71;
                // Every other interface kind, such as tunnels or PPP, reports 1 in this stub,
                // whereas WinRT reports the adapter's actual IANA type.
                default:
                    return 1;
            }
        }
    }
}
