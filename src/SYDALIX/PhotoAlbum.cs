using System.Collections.Generic;
using Android.Graphics;

namespace SYDALIX
{
    /// <summary>
    /// Holds the pictures of the event being reported. It keeps the caller's list, not a copy, so
    /// the list it returns is the one it was given and a change to either shows in both.
    /// </summary>
    public class PhotoAlbum
    {
        private List<Bitmap> mPhotos = new List<Bitmap>();

        public List<Bitmap> getPhotos(List<Bitmap> photos)
        {
            mPhotos = photos;
            return mPhotos;
        }
    }
}
