// Stand-in for the Android permission plug-in: there is no device here, so a request does nothing and
// the caller goes on.
namespace Plugins.Android.PermissionPlease
{
    public class PermissionPlease
    {
        public enum AndroidPermission
        {
            READ_EXTERNAL_STORAGE
        }

        public static void GrantPermission(AndroidPermission permission)
        {
        }
    }
}
