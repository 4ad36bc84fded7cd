using System;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace SYDALIX
{
    /// <summary>
    /// One row of the photo strip: the picture, an edit icon and a delete icon.
    /// </summary>
    public class PhotoViewHolder : RecyclerView.ViewHolder
    {
        private ImageView edit;
        private ImageView delete;
        public ImageView Image { get; set; }

        /// <summary>
        /// Each listener gets the row's position read at tap time, so it reflects the row's
        /// current place after removals.
        /// </summary>
        public PhotoViewHolder(View itemview, Action<int> listener, Action<int> editListener, Action<int> deleteListener) : base(itemview)
        {
            Image = itemview.FindViewById<ImageView>(Resource.Id.photoimage);
            edit = itemview.FindViewById<ImageView>(Resource.Id.photoedit);
            delete = itemview.FindViewById<ImageView>(Resource.Id.photodelete);
            itemview.Click += (sender, e) => listener(Position);
            edit.Click += (sender, e) => editListener(Position);
            delete.Click += (sender, e) => deleteListener(Position);
        }
    }
}
