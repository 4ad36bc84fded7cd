/*
 * Handles scheduled GCM Network Manager tasks: the two known tags return success without doing any
 * work, and any other tag reports failure.
 */
using Android.Gms.Gcm;
using Android.App;
using SYDALIXShared.Services;
using SYDALIXShared.Models;

namespace SYDALIX
{
    /// <summary>
    /// Exported, but guarded by the network-task bind permission, so only holders of that
    /// permission can bind to it.
    /// </summary>
    [Service(Exported = true, Permission = "com.google.android.gms.permission.BIND_NETWORK_TASK_SERVICE")]
    [IntentFilter(new[] { "com.google.android.gms.gcm.ACTION_TASK_READY" })]
    public class SYDALIXService : GcmTaskService
    {
        public override int OnRunTask(TaskParams taskParams)
        {
            switch (taskParams.Tag)
            {
                case "TAG_TASK_ONEOFF_LOG":

                    return GcmNetworkManager.ResultSuccess;
                case "TAG_TASK_PERIODIC_LOG":
                    return GcmNetworkManager.ResultSuccess;
            }
            return GcmNetworkManager.ResultFailure;
        }
    }
}
