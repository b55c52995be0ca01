// Stand-in for the Plugin.Permissions package: answers from CrossPermissions.Statuses (Granted when unset: this machine has no permission prompts).
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static IPermissions Current { get; } = new PermissionsImplementation();
        public static ConcurrentDictionary<Permission, PermissionStatus> Statuses { get; } = new ConcurrentDictionary<Permission, PermissionStatus>();
    }

    class PermissionsImplementation : IPermissions
    {
        static PermissionStatus Status(Permission p) => CrossPermissions.Statuses.TryGetValue(p, out var s) ? s : PermissionStatus.Granted;
        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) => Task.FromResult(Status(permission));
        /// <summary>
        /// No prompt is shown and no status changes: this returns what a check would.
        /// </summary>
        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
            => Task.FromResult(permissions.Distinct().ToDictionary(p => p, Status));
        /// <summary>
        /// This is always false here, while on Android it depends on the user's earlier answers.
        /// </summary>
        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission) => Task.FromResult(false);
        // There is no settings app to open here.
        public bool OpenAppSettings() => false;
    }
}

namespace Plugin.Permissions.Abstractions
{
    public enum Permission { Unknown, Calendar, Camera, Contacts, Location, LocationAlways, LocationWhenInUse, MediaLibrary, Microphone, Phone, Photos, Reminders, Sensors, Sms, Storage, Speech }
    public enum PermissionStatus { Denied, Disabled, Granted, Restricted, Unknown }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);
        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
        Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission);
        bool OpenAppSettings();
    }
}
