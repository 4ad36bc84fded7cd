// Stands in for the device's media store and gallery folder, Android.Provider.MediaStore,
// Android.Content.ContentResolver and Android.Database cursors.
using System;

namespace HostDevice
{
    public static class Gallery
    {
        public static Android.Net.Uri Add(string sourceFile) => throw new NotImplementedException();
        public static string FileOf(Android.Net.Uri uri) => throw new NotImplementedException();
    }
}

namespace Android.Database
{
    public interface ICursor : IDisposable { }
}

namespace Android.Content
{
    public class ContentResolver : Java.Lang.Object
    {
        public Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder) => throw new NotImplementedException();
    }
}

namespace Android.Provider
{
    public static class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ExtraOutput = "output";
    }
}
