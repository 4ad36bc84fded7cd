/*
 * Holds Android-side types shared across screens. These are a static holder for a camera file,
 * directory and bitmap, enums for upload media, image actions and screen names, a listener for
 * saving edited images, and a broadcast receiver that passes each broadcast on as an event.
 */
using System; 
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using SYDALIXShared;
using SYDALIXShared.Models;
using SYDALIXShared.Services;
using Newtonsoft.Json;
using Plugin.Fingerprint.Dialog;
using System.IO;
using Xamarin.Auth;
using static Android.Content.PM.PackageManager;
    
namespace SYDALIX
{
     /// <summary>
     /// Static fields are shared across the whole process, so every screen reads and overwrites the
     /// same file, directory and bitmap.
     /// </summary>
     public static class AppClass
    {
        public static Java.IO.File _file;
        public static Java.IO.File _dir;
        public static Bitmap bitmap;
    }
    
    public enum UploadMediaType
    {
        CameraImage = 0,
        CameraVideo = 1
    }
    /// <summary>
    /// The Description attributes hold readable labels for each action, separate from the numeric
    /// values 1 and 2.
    /// </summary>
    enum EventImage
    {
        [System.ComponentModel.Description("Delete Image")]
        Delete = 1,

        [System.ComponentModel.Description("Edit Image")]
        Edit = 2
    }
    public interface EventImageActionListener
    {
        /// <summary>
        /// Implementers receive the edited image as a stream, with its list position and whether it
        /// is new or came from the camera.
        /// </summary>
        void Edited_img_to_save(Stream stream, int position, bool isNewImage, bool isCamaraPicked);
    }
    public enum ScreenName
    {
        Login,
        Home,
        Register,
        Settings,
        Forgotpassword,
        FingerprintLogin,
        Incidentcs
    }

   
    /// <summary>
    /// Raises ConnectionStatusChanged for every broadcast it receives without reading the intent,
    /// so subscribers must query the connection state themselves. The null check skips raising when
    /// nobody has subscribed.
    /// </summary>
    [BroadcastReceiver]
    public class NetworkStatusChange : BroadcastReceiver
    {
        public event EventHandler ConnectionStatusChanged;
        public override void OnReceive(Context context, Intent intent) 
        {
            if (ConnectionStatusChanged != null)
                ConnectionStatusChanged(this, EventArgs.Empty);
        }
    }

    class UploadSessionService
    {
        public UploadSessionService()
        {
        }
    }
}
