using System;
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using Location = LocationViewCell.Location;

namespace SYDALIX
{
    /// <summary>
    /// Shows the flattened location tree, one name per row, indented by the row's Level. It keeps
    /// the caller's list, not a copy, so positions index that same list.
    /// </summary>
    public class LocationViewSource : BaseAdapter<Location>
    {
        List<Location> tabledata;
        private Activity context;

        /// <summary>
        /// Offered for a picked location. The screens here take the pick from the Spinner's
        /// ItemSelected or the ListView's ItemClick instead, so nothing raises it.
        /// </summary>
        public event Action<Location> SelectedLocation;

        /// <summary>
        /// Without an activity the source cannot build rows, so it only holds the list.
        /// </summary>
        public LocationViewSource(List<Location> items)
        {
            tabledata = items;
        }

        public LocationViewSource(Activity context, List<Location> items) : base()
        {
            this.context = context;
            tabledata = items;
        }

        public override Location this[int position]
        {
            get { return tabledata[position]; }
        }

        public override int Count
        {
            get { return tabledata.Count; }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Wraps the location so CastJavaObject can read it back through the Instance property.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return new LocationItem(tabledata[position]);
        }

        /// <summary>
        /// Each Level step indents the row by 20 px more. A selected Spinner row has its padding
        /// set back to 10 by Incidentcs.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            Location item = tabledata[position];
            View view = convertView;
            if (view == null)
                view = context.LayoutInflater.Inflate(Resource.Layout.LocationRow, null);
            view.FindViewById<TextView>(Resource.Id.locationname).Text = item.Name;
            view.SetPadding(10 + item.Level * 20, 0, 0, 0);
            return view;
        }

        /// <summary>
        /// Java wrapper around one location.
        /// </summary>
        class LocationItem : Java.Lang.Object
        {
            public LocationItem(Location instance)
            {
                Instance = instance;
            }

            public Location Instance { get; private set; }

            public override string ToString()
            {
                return Instance.Name;
            }
        }
    }
}
