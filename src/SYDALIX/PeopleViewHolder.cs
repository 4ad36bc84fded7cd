/*
 * Binds one row of the people-involved list by finding the name text and the delete icon in the
 * row view. A tap on the row is forwarded to the listener with the row's position. A tap on the
 * icon passes that position to Incidentcs.deleteadaptor.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Java.Lang;
using System;
using System.Collections.Generic;
using SYDALIXShared;

namespace SYDALIX
{
    public class PeopleViewHolder: RecyclerView.ViewHolder
    {
        private ImageView delete;
        public static Context _mcontext;//context for the viewholder class
        private static List<string> _pplst;
        public TextView Names { get; set; }
     
        /// <summary>
        /// Built from whatever list the most recent mcont call stored in the static field; before
        /// any such call it receives null.
        /// </summary>
        private RecyclerAdapter recyclerAdapter = new RecyclerAdapter(_pplst);
        public PeopleViewHolder(View itemview, Action<int> listener) : base(itemview)
        {
            Names = itemview.FindViewById<TextView>(Resource.Id.names);
            delete = itemview.FindViewById<ImageView>(Resource.Id.delete);
            // Position is read when the tap happens, not when the holder is built, so a recycled
            // holder reports its current row.
            itemview.Click += (sender, e) => listener(Position);

            delete.Click += Delete;
        }
        /// <summary>
        /// method to get the context
        /// </summary>
        /// <param name="context"></param>
        /// <param name="pplst"></param>
        public static void mcont(Context context,List<string>pplst)
        {
            _mcontext = context;
            _pplst= pplst;
        }
        private void Delete(object sender, EventArgs e)
        {
            Incidentcs.deleteadaptor(Position);
        
        }

       
    }
}
