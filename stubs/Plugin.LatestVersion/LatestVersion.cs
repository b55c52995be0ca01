// Stand-in for the Xam.Plugin.LatestVersion package: there is no store here, so the installed app is the latest and opening the store does nothing.
using System.Threading.Tasks;
using Plugin.LatestVersion.Abstractions;

namespace Plugin.LatestVersion
{
    public static class CrossLatestVersion
    {
        public static ILatestVersion Current { get; } = new LatestVersionImplementation();
    }

    class LatestVersionImplementation : ILatestVersion
    {
        public Task<bool> IsUsingLatestVersion() => Task.FromResult(true);
        public Task OpenAppInStore() => Task.CompletedTask;
    }
}

namespace Plugin.LatestVersion.Abstractions
{
    public interface ILatestVersion
    {
        Task<bool> IsUsingLatestVersion();
        Task OpenAppInStore();
    }
}
