// Stands in for the device's media store and gallery folder, Android.Provider.MediaStore,
// Android.Content.ContentResolver, Android.Database cursors, Android.Media.ExifInterface, the
// support library's FileProvider and Android.OS.Environment's folder names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SkiaSharp;

namespace HostDevice
{
    /// <summary>
    /// The media store: gallery files with numeric ids. The id -> file table is kept in the gallery
    /// folder, one "id name" line a file, so the same data folder is the same phone.
    /// </summary>
    public static class Gallery
    {
        internal const string MediaUri = "content://media/external/images/media";
        internal const string DocumentsAuthority = "com.android.providers.media.documents";
        static readonly object gate = new object();
        static string Table => Path.Combine(Phone.GalleryDir, ".media");

        /// <summary>Copies a host file into the gallery; the document uri an image chooser gives for it.</summary>
        public static Android.Net.Uri Add(string sourceFile)
        {
            long id = Store(Path.GetFileName(sourceFile), file => File.Copy(sourceFile, file));
            return Android.Net.Uri.Parse("content://" + DocumentsAuthority + "/document/image%3A" + id);
        }

        /// <summary>Writes a new gallery file named after name and registers it; its id.</summary>
        internal static long Store(string name, Action<string> write)
        {
            lock (gate)
            {
                var rows = Rows();
                long id = rows.Count == 0 ? 1 : rows.Keys.Max() + 1;
                var file = Path.Combine(Phone.GalleryDir, name);
                if (File.Exists(file)) file = Path.Combine(Phone.GalleryDir, Path.GetFileNameWithoutExtension(name) + "_" + id + Path.GetExtension(name));
                write(file);
                File.AppendAllText(Table, id + " " + Path.GetFileName(file) + "\n");
                return id;
            }
        }

        /// <summary>The registered files by id, as full paths.</summary>
        internal static SortedDictionary<long, string> Rows()
        {
            lock (gate)
            {
                var rows = new SortedDictionary<long, string>();
                if (File.Exists(Table))
                    foreach (var line in File.ReadAllLines(Table).Where(l => l.Contains(' ')))
                        rows[long.Parse(line.Substring(0, line.IndexOf(' ')))] = Path.Combine(Phone.GalleryDir, line.Substring(line.IndexOf(' ') + 1));
                return rows;
            }
        }

        /// <summary>The media id a media or document uri names, or null.</summary>
        internal static string IdOf(Android.Net.Uri uri)
        {
            var u = new System.Uri(uri.ToString());
            var last = System.Uri.UnescapeDataString(u.Segments.Last());
            if (u.Host == DocumentsAuthority) return last.Substring(last.LastIndexOf(':') + 1);
            if (uri.ToString().StartsWith(MediaUri + "/")) return last;
            return null;
        }

        /// <summary>The file behind a file, media, document or FileProvider uri.</summary>
        public static string FileOf(Android.Net.Uri uri)
        {
            if (uri.Scheme == "file") return uri.Path;
            var id = IdOf(uri);
            if (id != null) return Rows().TryGetValue(long.Parse(id), out var file) ? file : null;
            var path = System.Uri.UnescapeDataString(new System.Uri(uri.ToString()).AbsolutePath);
            return path.StartsWith(Android.Support.V4.Content.FileProvider.Root + "/") ? path.Substring(Android.Support.V4.Content.FileProvider.Root.Length) : null;
        }
    }
}

namespace Android.Database
{
    public interface ICursor : IDisposable
    {
        bool MoveToFirst();
        string GetString(int columnIndex);
        int GetColumnIndexOrThrow(string columnName);
    }

    /// <summary>Rows of text columns; the position starts before the first row, as Android's.</summary>
    sealed class ListCursor : Java.Lang.Object, ICursor
    {
        readonly string[] columns;
        readonly List<string[]> rows;
        int position = -1;

        public ListCursor(string[] columns, List<string[]> rows) { this.columns = columns; this.rows = rows; }

        public bool MoveToFirst() { position = 0; return rows.Count > 0; }

        public string GetString(int columnIndex)
        {
            if (position < 0 || position >= rows.Count) throw new InvalidOperationException("Index " + position + " requested, with a size of " + rows.Count);
            return rows[position][columnIndex];
        }

        public int GetColumnIndexOrThrow(string columnName)
        {
            int index = Array.IndexOf(columns, columnName);
            return index >= 0 ? index : throw new ArgumentException("column '" + columnName + "' does not exist");
        }
    }
}

namespace Android.Content
{
    using Android.Database;
    using HostDevice;

    public class ContentResolver : Java.Lang.Object
    {
        static readonly string[] documentColumns = { "document_id", "_display_name", "mime_type" };
        static readonly string[] mediaColumns = { "_id", "_data", "_display_name", "mime_type" };

        /// <summary>
        /// The media store's answer: a document uri gives its document row ("image:ID" first), a
        /// media uri its media row ("_id" first), the media collection its rows matching a
        /// "column =?" selection. Other uris give null. The projection is not applied.
        /// </summary>
        public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            var media = Gallery.Rows().Select(r => new[] { r.Key.ToString(), r.Value, Path.GetFileName(r.Value), "image/jpeg" }).ToList();
            var text = uri.ToString();
            if (text == Gallery.MediaUri)
            {
                if (selection != null)
                {
                    int column = Array.IndexOf(mediaColumns, selection.Substring(0, selection.IndexOf('=')).Trim());
                    media = media.Where(r => r[column] == selectionArgs[0]).ToList();
                }
                return new ListCursor(mediaColumns, media);
            }
            var id = Gallery.IdOf(uri);
            if (id == null) return null;
            var rows = media.Where(r => r[0] == id).ToList();
            if (text.StartsWith(Gallery.MediaUri)) return new ListCursor(mediaColumns, rows);
            return new ListCursor(documentColumns, rows.Select(r => new[] { "image:" + r[0], r[2], r[3] }).ToList());
        }
    }
}

namespace Android.Provider
{
    using Android.Content;
    using Android.Graphics;
    using HostDevice;

    public static class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ExtraOutput = "output";

        public static class Images
        {
            public static class Media
            {
                public static Android.Net.Uri ExternalContentUri { get; } = Android.Net.Uri.Parse(Gallery.MediaUri);

                /// <summary>The picture behind uri, decoded as it is stored (as Android, no EXIF rotation).</summary>
                public static Bitmap GetBitmap(ContentResolver cr, Android.Net.Uri url)
                {
                    using var input = File.OpenRead(Gallery.FileOf(url) ?? throw new FileNotFoundException("No file for " + url));
                    return BitmapFactory.DecodeStream(input);
                }

                /// <summary>Writes the picture into the gallery as a JPEG of quality 50, as Android does; its media uri.</summary>
                public static string InsertImage(ContentResolver cr, Bitmap source, string title, string description)
                {
                    long id = Gallery.Store(DateTimeOffset.Now.ToUnixTimeMilliseconds() + ".jpg", file =>
                    {
                        using var output = File.Create(file);
                        source.Compress(Bitmap.CompressFormat.Jpeg, 50, output);
                    });
                    return Gallery.MediaUri + "/" + id;
                }

                public static class InterfaceConsts
                {
                    public const string Id = "_id";
                    public const string Data = "_data";
                }
            }
        }
    }
}

namespace Android.Media
{
    public enum Orientation
    {
        Undefined = 0, Normal = 1, FlipHorizontal = 2, Rotate180 = 3, FlipVertical = 4,
        Transpose = 5, Rotate90 = 6, Transverse = 7, Rotate270 = 8
    }

    /// <summary>The EXIF data of an image; here its orientation tag.</summary>
    public class ExifInterface : Java.Lang.Object
    {
        public const string TagOrientation = "Orientation";
        readonly int orientation;

        public ExifInterface(string filename) : this(File.ReadAllBytes(filename)) { }

        /// <summary>Reads the stream from its start when it can seek (the app decodes the same stream first).</summary>
        public ExifInterface(Stream inputStream) : this(ReadAll(inputStream)) { }

        ExifInterface(byte[] data)
        {
            using var codec = SKCodec.Create(new MemoryStream(data));
            orientation = codec == null ? 0 : (int)codec.EncodedOrigin;
        }

        static byte[] ReadAll(Stream stream)
        {
            if (stream.CanSeek) stream.Position = 0;
            var bytes = new MemoryStream();
            stream.CopyTo(bytes);
            return bytes.ToArray();
        }

        public int GetAttributeInt(string tag, int defaultValue) => tag == TagOrientation && orientation != 0 ? orientation : defaultValue;
    }
}

namespace Android.Support.V4.Content
{
    using Android.Content;

    public class FileProvider : Java.Lang.Object
    {
        /// <summary>The path segment under which a provider uri carries the file's path (a root-path entry).</summary>
        internal const string Root = "/root";

        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file) =>
            Android.Net.Uri.Parse("content://" + authority + Root + string.Join("/", file.AbsolutePath.Split('/').Select(System.Uri.EscapeDataString)));
    }
}

namespace Android.OS
{
    public static class Environment
    {
        public const string DirectoryPictures = "Pictures";
    }
}
