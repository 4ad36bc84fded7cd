// Stands in for the Syncfusion packages the app uses: the licence provider (Syncfusion.Licensing) and
// the image editor control for Xamarin.Android (Syncfusion.SfImageEditor.Android). No licence key is
// valid here, so, as the vendor's control does without a valid licence, the editor shows the licence
// message each time it opens and still works.
using System;
using System.IO;
using HostDevice;

namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        internal static string Key { get; private set; }
        public static void RegisterLicense(string licenseKey) => Key = licenseKey;
    }
}

namespace Syncfusion.SfImageEditor.Android
{
    using global::Android.App;
    using global::Android.Content;
    using global::Android.Widget;
    using Bitmap = global::Android.Graphics.Bitmap;

    /// <summary>
    /// Shows its picture; its header toolbar holds the "Save" item (a button on the screen).
    /// </summary>
    public class SfImageEditor : FrameLayout
    {
        readonly ImageView picture;
        Bitmap bitmap;

        public SfImageEditor(Context context) : base(context)
        {
            var save = new Button(context) { Text = "Save" };
            save.Click += (sender, e) => Save();
            AddView(save);
            picture = new ImageView(context);
            AddView(picture);

            var licence = new AlertDialog(context);
            licence.SetTitle("Syncfusion License");
            licence.SetMessage(Licensing.SyncfusionLicenseProvider.Key == null
                ? "This application was built using a trial version of Syncfusion Essential Studio. Include a valid license key to remove this license validation message."
                : "The included Syncfusion license key is invalid.");
            licence.SetButton("OK", (sender, e) => { });
            licence.Show();
        }

        public Bitmap Bitmap
        {
            get => bitmap;
            set { bitmap = value; picture.SetImageBitmap(value); }
        }

        public ToolbarSettings ToolbarSettings { get; } = new ToolbarSettings();
        public event EventHandler<ImageSavingEventArgs> ImageSaving;
        public event EventHandler<ImageSavedEventArgs> ImageSaved;

        /// <summary>
        /// The header's Save item: tells the toolbar listeners, then offers the picture as a JPEG
        /// stream; unless cancelled, writes it into the gallery and tells where.
        /// </summary>
        internal void Save()
        {
            ToolbarSettings.Select(new HeaderToolbarItem { Text = "Save" });
            var jpeg = new MemoryStream();
            bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, jpeg);
            var bytes = jpeg.ToArray();
            var saving = new ImageSavingEventArgs { Stream = new MemoryStream(bytes) };
            ImageSaving?.Invoke(this, saving);
            if (saving.Cancel) return;
            string location = null;
            Gallery.Store(DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".jpg", file => { File.WriteAllBytes(file, bytes); location = file; });
            ImageSaved?.Invoke(this, new ImageSavedEventArgs { Location = location });
        }
    }

    public class ToolbarSettings
    {
        public event EventHandler<ToolbarItemSelectedEventArgs> ToolbarItemSelected;
        internal void Select(ToolbarItem item) => ToolbarItemSelected?.Invoke(this, new ToolbarItemSelectedEventArgs { ToolbarItem = item });
    }

    public class ToolbarItem { }

    public class HeaderToolbarItem : ToolbarItem
    {
        public string Text { get; set; }
    }

    public class ToolbarItemSelectedEventArgs : EventArgs
    {
        public ToolbarItem ToolbarItem { get; internal set; }
    }

    public class ImageSavingEventArgs : EventArgs
    {
        public Stream Stream { get; internal set; }
        public bool Cancel { get; set; }
    }

    public class ImageSavedEventArgs : EventArgs
    {
        public string Location { get; internal set; }
    }
}
