/*
 * Shows a picture in a Syncfusion image editor and hands the edited result back to a listener.
 * OnCreate reads the image path and position from the intent, decodes a downscaled, EXIF-rotated
 * bitmap, round-trips it through JPEG and loads it into the editor. Choosing the Save header item
 * attaches Editor_ImageSaving. That handler passes the edited stream, the position and the
 * NewImage and CamaraPicked flags to the static listener, then closes the screen.
 */
using Android.App;
using Android.Content.PM;
using Android.Widget;
using Android.OS;
using Android.Graphics;
using System.IO;
using SYDALIXShared.Services;
using Android.Content;
using SYDALIXShared;
using Android.Media;
using Android.Runtime;
using Orientation = Android.Media.Orientation;

namespace SYDALIX
{
    [Activity(Label = "CameraEdit", ScreenOrientation = ScreenOrientation.Portrait)]
    public class CameraEdit : BaseActivity
    {
        /// <summary>
        /// A single static slot shared by all instances. addListener replaces any earlier listener,
        /// and it must be set before a save, since Editor_ImageSaving calls it without a null
        /// check.
        /// </summary>
        static EventImageActionListener listeners;
        int position;
        string location;
        Bitmap bmp;

        public static void addListener(EventImageActionListener listener)
        {
            listeners = listener;
        }

        public static void removeListener()
        {
            listeners = null;
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            var path = Intent.GetStringExtra("imagePath");
            position = Intent.GetIntExtra("Position", 0);
            // Bounds of 1000 wide by 700 high keep large camera photos from being decoded at full
            // size.
            Bitmap bitmap = decodeSampledBitmapFromFile(path, 1000, 700);
            MemoryStream stream = new MemoryStream();
            // The sampled bitmap is encoded to JPEG at quality 100 and decoded again, so the
            // editor receives a fresh bitmap built from those bytes.
            bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
            byte[] byteArray = stream.ToArray();

            bmp = BitmapFactory.DecodeByteArray(byteArray, 0, byteArray.Length);

            Syncfusion.SfImageEditor.Android.SfImageEditor editor = new Syncfusion.SfImageEditor.Android.SfImageEditor(this);
            SetContentView(editor);
            editor.Bitmap = bmp;

            Syncfusion.SfImageEditor.Android.HeaderToolbarItem headerItem = new Syncfusion.SfImageEditor.Android.HeaderToolbarItem();


            // Each selection of the "Save" header item attaches the ImageSaving handler once, so
            // repeated saves fire it once each.
            editor.ToolbarSettings.ToolbarItemSelected += delegate (object sender, Syncfusion.SfImageEditor.Android.ToolbarItemSelectedEventArgs e)
              {
                  if (e.ToolbarItem is Syncfusion.SfImageEditor.Android.HeaderToolbarItem
                  && (e.ToolbarItem as Syncfusion.SfImageEditor.Android.HeaderToolbarItem).Text == "Save")
                  {
                      editor.ImageSaving -= Editor_ImageSaving;
                      editor.ImageSaving += Editor_ImageSaving;
                  }
              };
        }

        void Editor_ImageSaving(object sender, Syncfusion.SfImageEditor.Android.ImageSavingEventArgs args)
        {
            // When the picture did not come from the camera, the editor's own save is cancelled;
            // the stream is still passed to the listener below in either case.
            args.Cancel = !Intent.GetBooleanExtra("CamaraPicked", false);


            listeners.Edited_img_to_save(args.Stream, position, Intent.GetBooleanExtra("NewImage", false), Intent.GetBooleanExtra("CamaraPicked", false));
            OnBackPressed();
        }

        public byte[] ConvertBitMapToByteArray(Bitmap bitmap)
        {
            byte[] ImageAsByteArray = null;
            string filePath = this.GetExternalFilesDir(Android.OS.Environment.DirectoryPictures).Path + "img.jpeg";

            MemoryStream stream = new MemoryStream();
            bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
            ImageAsByteArray = stream.ToArray();

            return ImageAsByteArray;
        }

        private void Editor_ImageSaved(object sender, Syncfusion.SfImageEditor.Android.ImageSavedEventArgs e)
        {
            location = e.Location;

            OnBackPressed();

        }

        //Resize Bitmap with orientation
        public static Bitmap decodeSampledBitmapFromFile(string path, int reqWidth, int reqHeight)
        {
            // First decode only the bitmap's bounds and compute an inSampleSize
            BitmapFactory.Options options = new BitmapFactory.Options();
            // With InJustDecodeBounds set, the first DecodeFile only fills OutWidth and OutHeight,
            // without allocating pixels.
            options.InJustDecodeBounds = true;
            BitmapFactory.DecodeFile(path, options);

            int height = options.OutHeight;
            int width = options.OutWidth;
            // Rgb565 uses two bytes per pixel instead of four, halving the decoded size.
            options.InPreferredConfig = Bitmap.Config.Rgb565;
             int inSampleSize = 1;

            // The factor comes from the height first and is replaced by the width ratio if the
            // width still exceeds its bound. For a 4000 by 2000 photo, 2000/700 rounds to 3;
            // 4000/3 is 1333, which is over 1000, so the factor becomes 4000/1000 = 4. Images no
            // taller than reqHeight keep a factor of 1 unless they are too wide.
            if (height > reqHeight)
                inSampleSize = (int)System.Math.Round((float)height / (float)reqHeight);

            int expectedWidth = width / inSampleSize;
            if (expectedWidth > reqWidth)
                inSampleSize = (int)System.Math.Round((float)width / (float)reqWidth);
            options.InSampleSize = inSampleSize;
            // Decode bitmap with inSampleSize set
            options.InJustDecodeBounds = false;
            Bitmap bmp = BitmapFactory.DecodeFile(path, options);
            Matrix mtx = new Matrix();
            ExifInterface ei = new ExifInterface(path);
            // Photos whose EXIF tag asks for 90, 180 or 270 degrees are rotated into a new bitmap.
            // Flips, transposes, normal and missing tags are left as decoded, and any other value
            // is rotated by 90.
            switch (ei.GetAttributeInt(ExifInterface.TagOrientation, (int)Orientation.Undefined))
            {
               
                case (int)Orientation.Rotate180:
                    mtx.PreRotate(180);
                    bmp = Bitmap.CreateBitmap(bmp, 0, 0, bmp.Width, bmp.Height, mtx, false);
                    mtx.Dispose();
                    break;
                case (int)Orientation.Rotate90:
                    mtx.PreRotate(90);
                    bmp = Bitmap.CreateBitmap(bmp, 0, 0, bmp.Width, bmp.Height, mtx, false);
                    mtx.Dispose();
                    break;
                case (int)Orientation.Rotate270:
                    mtx.PreRotate(270);
                    bmp = Bitmap.CreateBitmap(bmp, 0, 0, bmp.Width, bmp.Height, mtx, false);
                    mtx.Dispose();
                    break;
                case (int)Orientation.Undefined:
                case (int)Orientation.Normal:
                case (int)Orientation.FlipHorizontal:
                case (int)Orientation.FlipVertical:
                case (int)Orientation.Transpose:
                case (int)Orientation.Transverse:
                    break;
                default:
                    mtx.PreRotate(90);
                    bmp = Bitmap.CreateBitmap(bmp, 0, 0, bmp.Width, bmp.Height, mtx, false);
                    mtx.Dispose();
                    break;
            }
            mtx = null;
            return bmp;
        }
    }
}
