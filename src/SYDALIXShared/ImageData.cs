/*
 * Holds one media file as bytes with its name, mime type and extension; SetMimeType fills Mime
 * from an extension, and the upload code reads Stream, Mime and Extension.
 */
namespace SYDALIXShared
{
    public class ImageData
    {
        #region Properties
        public string Name { get; set; }
        public byte[] Stream { get; set; }
        public string Mime { get; set; }
        public string Extension { get; set; }
        public System.IntPtr Byte { get; set; }
        public int Length { get; set; }
        #endregion

        /// <summary>
        /// Sets the type of the mime.
        /// </summary>
        /// <param name="extension">The extension.</param>
        public void SetMimeType(string extension)
        {
            string mime = string.Empty;

            // Matching ignores case and expects no dot: "JPG" gives "image/jpeg" and "mp4" gives
            // "video/mp4", while ".jpg" or "gif" leave Mime empty. A null extension throws here.
            if (extension.Equals("jpeg", System.StringComparison.OrdinalIgnoreCase) || extension.Equals("jpg", System.StringComparison.OrdinalIgnoreCase))
            {
                mime = "image/jpeg";
            }
            else if (extension.Equals("png", System.StringComparison.OrdinalIgnoreCase))
            {
                mime = "image/png";
            }
            else if (extension.Equals("MOV", System.StringComparison.OrdinalIgnoreCase))
            {
                mime = "video/quicktime";
            }
            else if (extension.Equals("MP4", System.StringComparison.OrdinalIgnoreCase))
            {
                mime = "video/mp4";
            }

            Mime = mime;
        }
    }
}
