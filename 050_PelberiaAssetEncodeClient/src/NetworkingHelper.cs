/*
 * Builds RTMP endpoint URIs on port 1935 for this machine, one for each network interface that is
 * up and supports IPv4 or IPv6. Each interface contributes its first IPv4 unicast address, or
 * failing that its first IPv6 one, and interfaces with neither are left out of the result.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Pelberia.Asset.EncodeClient
{
    public static class NetworkingHelper
    {
        public static Uri[] GetLocalRtmpEndpoints()
        {
            var addresses = NetworkInterface
                .GetAllNetworkInterfaces()
                .Where(ni => ni.OperationalStatus == OperationalStatus.Up &&
                             (ni.Supports(NetworkInterfaceComponent.IPv4) || ni.Supports(NetworkInterfaceComponent.IPv6)))
                .ToArray()
                .Select(ni => GetPreferredAddress(ni.GetIPProperties().UnicastAddresses))
                .Where(ip => !string.IsNullOrEmpty(ip))
                .Select(ip => new Uri("rtmp://" + ip + ":1935"))
                .ToArray();

            return addresses;
        }

        private static string GetPreferredAddress(UnicastIPAddressInformationCollection addresses)
        {
            var ipv4Address = addresses.FirstOrDefault(ua => ua.Address.AddressFamily == AddressFamily.InterNetwork);

            if (ipv4Address != null)
                return ipv4Address.Address.ToString();

            var ipv6Address = addresses.FirstOrDefault(ua => ua.Address.AddressFamily == AddressFamily.InterNetworkV6);

            // An IPv6 literal must be wrapped in square brackets inside a URI, so its colons are
            // not read as the port separator.
            if (ipv6Address != null)
                return $"[{ipv6Address.Address}]";

            return null;
        }
    }
}
