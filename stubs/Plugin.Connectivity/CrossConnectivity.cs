// Stand-in for Xam.Plugin.Connectivity (Plugin.Connectivity): the connection state read from the machine's network interfaces, which the host or a test can force with ConnectivityImplementation.ForcedState.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    public enum ConnectionType
    {
        Cellular,
        WiFi,
        Desktop,
        Wimax,
        Other,
        Bluetooth
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }

    public delegate void ConnectivityChangedEventHandler(object sender, ConnectivityChangedEventArgs e);

    public interface IConnectivity
    {
        bool IsConnected { get; }
        IEnumerable<ConnectionType> ConnectionTypes { get; }
        event ConnectivityChangedEventHandler ConnectivityChanged;
    }
}

namespace Plugin.Connectivity
{
    public class ConnectivityImplementation : IConnectivity
    {
        bool? forcedState;

        /// <summary>null: the machine's real state; true or false: that state, whatever the network interfaces say.</summary>
        public bool? ForcedState
        {
            get { return forcedState; }
            set
            {
                bool before = IsConnected;
                forcedState = value;
                bool after = IsConnected;
                if (before != after)
                    ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = after });
            }
        }

        public bool IsConnected => ConnectionTypes.Any();

        public IEnumerable<ConnectionType> ConnectionTypes
        {
            get
            {
                if (forcedState == false)
                    return new ConnectionType[0];
                var types = RealConnectionTypes();
                if (forcedState == true && types.Count == 0)
                    types.Add(ConnectionType.Other);
                return types;
            }
        }

        public event ConnectivityChangedEventHandler ConnectivityChanged;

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
                return types;
            }
            foreach (var ni in interfaces)
            {
                if (ni.OperationalStatus != OperationalStatus.Up || ni.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    continue;
                ConnectionType type;
                switch (ni.NetworkInterfaceType)
                {
                    case NetworkInterfaceType.Wireless80211: type = ConnectionType.WiFi; break;
                    case NetworkInterfaceType.Wwanpp:
                    case NetworkInterfaceType.Wwanpp2: type = ConnectionType.Cellular; break;
                    case NetworkInterfaceType.Ethernet:
                    case NetworkInterfaceType.GigabitEthernet:
                    case NetworkInterfaceType.FastEthernetT:
                    case NetworkInterfaceType.FastEthernetFx:
                    case NetworkInterfaceType.Ethernet3Megabit: type = ConnectionType.Desktop; break;
                    default: type = ConnectionType.Other; break;
                }
                if (!types.Contains(type))
                    types.Add(type);
            }
            return types;
        }
    }

    public static class CrossConnectivity
    {
        static readonly ConnectivityImplementation current = new ConnectivityImplementation();

        public static bool IsSupported => true;

        public static ConnectivityImplementation Current => current;
    }
}
