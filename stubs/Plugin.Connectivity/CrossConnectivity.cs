// Stand-in for Xam.Plugin.Connectivity (Plugin.Connectivity): the connection state read from the machine's network interfaces, which the host or a test can force off with ConnectivityImplementation.ForcedState.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    /// <summary>
    /// Every network interface that is up and not loopback counts as one ConnectionType.Other.
    /// IsConnected is true if there is at least one. Unlike the plugin, this gives no Wi-Fi or
    /// cellular types and raises no change event.
    /// </summary>
    public enum ConnectionType
    {
        Other
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; }
    }
}

namespace Plugin.Connectivity
{
    public class ConnectivityImplementation
    {
        /// <summary>null: the machine's real state; false: no connection, whatever the network interfaces say.</summary>
        public bool? ForcedState { get; set; }

        public bool IsConnected => ConnectionTypes.Any();

        public IEnumerable<ConnectionType> ConnectionTypes
        {
            get
            {
                if (ForcedState == false)
                    return new ConnectionType[0];
                return RealConnectionTypes();
            }
        }

        static List<ConnectionType> RealConnectionTypes()
        {
            var types = new List<ConnectionType>();
            NetworkInterface[] interfaces;
            try
            {
                interfaces = NetworkInterface.GetAllNetworkInterfaces();
            }
            catch (NetworkInformationException)
            {
                // A failed interface query gives an empty list, so the state reads as
                // disconnected.
                return types;
            }
            foreach (var ni in interfaces)
            {
                if (ni.OperationalStatus != OperationalStatus.Up || ni.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    continue;
                types.Add(ConnectionType.Other);
            }
            return types;
        }
    }

    public static class CrossConnectivity
    {
        static readonly ConnectivityImplementation current = new ConnectivityImplementation();

        public static ConnectivityImplementation Current => current;
    }
}
