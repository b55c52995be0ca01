// Stand-in for the Xam.Plugin.Connectivity package: IsConnected reports CrossConnectivity.Connected, which the host sets (default true).
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static IConnectivity Current { get; } = new ConnectivityImplementation();
        public static bool Connected { get; set; } = true;
    }

    class ConnectivityImplementation : IConnectivity
    {
        public bool IsConnected => CrossConnectivity.Connected;
    }
}

namespace Plugin.Connectivity.Abstractions
{
    public interface IConnectivity
    {
        bool IsConnected { get; }
    }
}
