// Stand-in for Plugin.Permissions 6.x: checks a permission with the phone and requests it through
// the current activity; the request finishes when the activity passes the answer on to
// PermissionsImplementation.Current.OnRequestPermissionsResult, as on a phone.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AndroidX.Core.Content;
using Plugin.CurrentActivity;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    /// <summary>
    /// Only Unknown and Camera exist here, while the real enum lists many more permissions.
    /// </summary>
    public enum Permission
    {
        Unknown,
        Camera
    }

    /// <summary>
    /// The real enum also has Disabled and Restricted, so the numeric values of these members
    /// differ from it.
    /// </summary>
    public enum PermissionStatus
    {
        Denied,
        Granted,
        Unknown
    }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);

        Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission);

        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
    }
}

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static IPermissions Current => PermissionsImplementation.Current;
    }

    public class PermissionsImplementation : IPermissions
    {
        private readonly Dictionary<int, (Permission[] Asked, TaskCompletionSource<Dictionary<Permission, PermissionStatus>> Answer)> pending =
            new Dictionary<int, (Permission[], TaskCompletionSource<Dictionary<Permission, PermissionStatus>>)>();

        private readonly HashSet<Permission> denied = new HashSet<Permission>();

        private int nextRequestCode = 25;

        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        private static string AndroidName(Permission permission)
        {
            return permission == Permission.Camera ? "android.permission.CAMERA" : null;
        }

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            var name = AndroidName(permission);
            var activity = CrossCurrentActivity.Current.Activity;
            if (name == null || activity == null)
            {
                return Task.FromResult(PermissionStatus.Unknown);
            }
            var granted = ContextCompat.CheckSelfPermission(activity, name) == Android.Content.PM.Permission.Granted;
            return Task.FromResult(granted ? PermissionStatus.Granted : PermissionStatus.Denied);
        }

        /// <summary>True once the user has turned the permission down.</summary>
        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission)
        {
            // Answers from this stub's own record of the user's last answers, while the real
            // plugin asks Android through ActivityCompat.ShouldShowRequestPermissionRationale.
            lock (denied)
            {
                return Task.FromResult(denied.Contains(permission));
            }
        }

        public async Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var results = new Dictionary<Permission, PermissionStatus>();
            var toAsk = new List<Permission>();
            foreach (var permission in permissions)
            {
                var status = await CheckPermissionStatusAsync(permission);
                if (status == PermissionStatus.Denied)
                {
                    toAsk.Add(permission);
                }
                else
                {
                    results[permission] = status;
                }
            }
            if (toAsk.Count == 0)
            {
                return results;
            }
            var answer = new TaskCompletionSource<Dictionary<Permission, PermissionStatus>>(TaskCreationOptions.RunContinuationsAsynchronously);
            int requestCode;
            lock (pending)
            {
                requestCode = nextRequestCode++;
                pending[requestCode] = (toAsk.ToArray(), answer);
            }
            CrossCurrentActivity.Current.Activity.RequestPermissions(toAsk.Select(AndroidName).ToArray(), requestCode);
            foreach (var entry in await answer.Task)
            {
                results[entry.Key] = entry.Value;
            }
            return results;
        }

        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            (Permission[] Asked, TaskCompletionSource<Dictionary<Permission, PermissionStatus>> Answer) request;
            lock (pending)
            {
                if (!pending.Remove(requestCode, out request))
                {
                    return;
                }
            }
            var results = new Dictionary<Permission, PermissionStatus>();
            foreach (var permission in request.Asked)
            {
                var index = System.Array.IndexOf(permissions, AndroidName(permission));
                var granted = index >= 0 && index < grantResults.Length && grantResults[index] == Android.Content.PM.Permission.Granted;
                results[permission] = granted ? PermissionStatus.Granted : PermissionStatus.Denied;
                lock (denied)
                {
                    if (granted) denied.Remove(permission); else denied.Add(permission);
                }
            }
            request.Answer.SetResult(results);
        }
    }
}
