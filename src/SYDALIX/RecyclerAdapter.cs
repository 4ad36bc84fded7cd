/*
 * Shows a list of names in a RecyclerView. Each row is inflated from PeopleInvolvedRow, wrapped in
 * a PeopleViewHolder and given the name at its position. The adapter holds a reference to the
 * caller's list, so removals made through delete change that list as well.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Java.Lang;
using System.Collections.Generic;
using System.Linq;
using SYDALIXShared;

namespace SYDALIX
{
    public class RecyclerAdapter : RecyclerView.Adapter
    {
        private List<string> peopleinvolvednames;
        public RecyclerAdapter(List<string>peopleinvolvednames)
        {
            this.peopleinvolvednames = peopleinvolvednames;
        }

        /// <summary>
        /// Removes the name, then reports only that one position so RecyclerView animates a single
        /// removal; a position outside 0..Count-1 throws from RemoveAt.
        /// </summary>
        public void delete(int position)
        {
            peopleinvolvednames.RemoveAt(position);
            NotifyItemRemoved(position);//notify the adapter after removing item from position
        }

        public override int ItemCount
        {
            get
            {
                return peopleinvolvednames.Count;
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            PeopleViewHolder viewHolder = holder as PeopleViewHolder;
            viewHolder.Names.Text = peopleinvolvednames[position];
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemview = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.PeopleInvolvedRow, parent, false);
            PeopleViewHolder holder = new PeopleViewHolder(itemview, OnClick);
            return holder;
        }

        /// <summary>
        /// Ignores the tapped position, so row taps have no effect.
        /// </summary>
        private void OnClick(int obj)
        {
        }
    }
}
