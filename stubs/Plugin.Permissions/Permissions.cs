// Stand-in for the Plugin.Permissions package, which is not served. A request is answered as a
// person would answer it: granted, unless the setting PERMISSIONS_REFUSED (a comma-separated list
// such as "Camera") says that this run refuses it. As on Android, the rationale is due once a
// request was refused. Each new device (the host's) starts with nothing asked.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Camera
    }

    public enum PermissionStatus
    {
        Denied,
        Disabled,
        Granted,
        Restricted,
        Unknown
    }
}

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static Permissions Current { get; set; } = new Permissions();
    }

    public class Permissions
    {
        readonly Dictionary<Permission, PermissionStatus> _statuses = new Dictionary<Permission, PermissionStatus>();

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            return Task.FromResult(_statuses.TryGetValue(permission, out var status) ? status : PermissionStatus.Unknown);
        }

        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission)
        {
            return Task.FromResult(_statuses.TryGetValue(permission, out var status) && status == PermissionStatus.Denied);
        }

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var refused = (Environment.GetEnvironmentVariable("PERMISSIONS_REFUSED") ?? "").Split(',');
            foreach (var permission in permissions)
            {
                _statuses[permission] = refused.Contains(permission.ToString()) ? PermissionStatus.Denied : PermissionStatus.Granted;
            }
            return Task.FromResult(permissions.ToDictionary(p => p, p => _statuses[p]));
        }
    }
}
