using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;

namespace SYDALIX
{
    /// <summary>
    /// Shows the attached pictures in the incident screen's strip. It keeps the caller's list, not
    /// a copy, so a deleted picture also leaves that list. Edit and delete are handed back to the
    /// screen with the row's position.
    /// </summary>
    internal class PhotoAlbumAdapter : RecyclerView.Adapter
    {
        public event EventHandler<int> ItemClick;

        private List<Bitmap> mPhotoAlbum;
        private Action<int, EventImage> eventImageAction;
        private Context context;
        private UIStyles uIStyles = new UIStyles();

        public PhotoAlbumAdapter(List<Bitmap> photoAlbum, Action<int, EventImage> eventImageAction)
        {
            mPhotoAlbum = photoAlbum;
            this.eventImageAction = eventImageAction;
        }

        public override int ItemCount
        {
            get
            {
                return mPhotoAlbum.Count;
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            PhotoViewHolder viewHolder = holder as PhotoViewHolder;
            viewHolder.Image.SetImageBitmap(mPhotoAlbum[position]);
        }

        /// <summary>
        /// The strip's context is kept for the delete question.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            context = parent.Context;
            View itemview = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.PhotoAlbumRow, parent, false);
            PhotoViewHolder holder = new PhotoViewHolder(itemview, OnClick, OnEdit, OnDelete);
            return holder;
        }

        private void OnClick(int position)
        {
            if (ItemClick != null)
                ItemClick(this, position);
        }

        private void OnEdit(int position)
        {
            eventImageAction(position, EventImage.Edit);
        }

        /// <summary>
        /// Asks first. On Yes the picture leaves the list before the screen is called back, so the
        /// screen's empty check sees the new count.
        /// </summary>
        private void OnDelete(int position)
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(context);
            builder.SetMessage(uIStyles.AddLangStringsMessage("MobileApp:Delete:Image"));
            builder.SetCancelable(false);
            builder.SetPositiveButton(uIStyles.AddLangStringsMessage("MobileApp:Yes"), (senderAlert, args) =>
            {
                mPhotoAlbum.RemoveAt(position);
                NotifyDataSetChanged();
                eventImageAction(position, EventImage.Delete);
            });
            builder.SetNegativeButton(uIStyles.AddLangStringsMessage("MobileApp:Cancel"), (senderAlert, args) =>
            {
            });
            AlertDialog alert = builder.Create();
            alert.Show();
        }
    }
}
