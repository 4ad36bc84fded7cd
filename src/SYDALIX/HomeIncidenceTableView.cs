/*
 * Adapter that shows event types by name in the home list. GetItem both returns the name and
 * records a copy of that row's event type in a static field, so whatever reads selectedEventType
 * sees the last item requested.
 */
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using SYDALIXShared;

namespace SYDALIX
{
    public class HomeIncidenceTableView : BaseAdapter<EventTypes>
    {
        List<EventTypes> tabledata;
        private Activity context;
        /// <summary>
        /// Static and overwritten by every GetItem call, so it holds whichever row was fetched
        /// last, which is normally the tapped one.
        /// </summary>
        public static EventTypes selectedEventType;
        private int topbarSize;
        public HomeIncidenceTableView(List<EventTypes> items)
        {
            tabledata = items;
        }

        public HomeIncidenceTableView(Activity context, List<EventTypes> items) : base()
        {
            this.context = context;
            tabledata = items;

        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override EventTypes this[int position]
        {
            get { return tabledata[position]; }
        }

        public override int Count
        {
            get { return tabledata.Count; }
        }

        /// <summary>
        /// Copies Key and Name into a new object, so later edits to the list's items do not change
        /// the recorded selection. The name string is returned as a Java object.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            EventTypes item = tabledata[position];
            string displayValue = item.Name;
            selectedEventType = new EventTypes
            {                
                Key = tabledata[position].Key, 
                Name = tabledata[position].Name
            };

            return displayValue;
        }

        /// <summary>
        /// Only draws the row: the event type the user picked is set by GetItem on the click.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            EventTypes item = tabledata[position];
            string data = item.Name;
            View view = convertView ;
            if (view == null)
               view = context.LayoutInflater.Inflate(Resource.Layout.HomeIncidenceTableViewCell, null);
            view.FindViewById<TextView>(Resource.Id.label).Text = data; 
            return view;
        }
    }

    /// <summary>
    /// Derives from the Home activity, so it inherits all of Home's fields, including the static
    /// ones.
    /// </summary>
    public class HomeIncidenceTableViewCell : Home
    {
        public HomeIncidenceTableViewCell(IntPtr handle) 
        {
        }
        public void UpdateCell(string IncidenceTitle)
        {
        }

       
    }
}
