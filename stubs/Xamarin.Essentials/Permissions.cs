// Stand-in for Xamarin.Essentials' Permissions: the user answers every request at once as the host
// says (HostDevice.PermissionsGranted), and the status is that answer.
using System.Threading.Tasks;
using StandIn.Device;

namespace Xamarin.Essentials
{
    public static class Permissions
    {
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new()
        {
            return Task.FromResult(Status);
        }

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
        {
            return Task.FromResult(Status);
        }

        private static PermissionStatus Status => HostDevice.PermissionsGranted ? PermissionStatus.Granted : PermissionStatus.Denied;

        public abstract class BasePermission
        {
        }

        public class LocationWhenInUse : BasePermission
        {
        }
    }

    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Disabled,
        Granted
    }
}
