// Replacement for Xam.Plugin.Connectivity (Plugin.Connectivity): answers from the machine's network interfaces.
using System.Linq;
using System.Net.NetworkInformation;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    public interface IConnectivity
    {
        bool IsConnected { get; }
    }
}

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        /// <summary>Set by a host or test to make the device look offline.</summary>
        public static bool SimulateOffline { get; set; }

        public static IConnectivity Current { get; } = new ConnectivityImplementation();

        private class ConnectivityImplementation : IConnectivity
        {
            // The app's servers may sit on this machine, so an up loopback interface counts as a network.
            public bool IsConnected => !SimulateOffline && NetworkInterface.GetAllNetworkInterfaces().Any(n =>
                n.OperationalStatus == OperationalStatus.Up
                || (n.NetworkInterfaceType == NetworkInterfaceType.Loopback && n.OperationalStatus == OperationalStatus.Unknown));
        }
    }
}
