/*
 * Binds a list of customer license id strings to a simple one-line list row. Each drawn row shows
 * the id at that position. Drawing a row also records that id in selectedItem and builds a Login
 * and a ForgotPassword from it.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;

namespace SYDALIX
{
    /// <summary>
    /// Adapter over plain strings; the row index doubles as the item id.
    /// </summary>
    class CustomerLicenseIdTableView : BaseAdapter<string>
    {
        List<string> tabledata;
        private Activity context;
        Login login;
        ForgotPassword forgotPassword;
        string selectedItem= string.Empty;
        public CustomerLicenseIdTableView(List<string> items)
        {
            tabledata = items;
        }

        public CustomerLicenseIdTableView(Activity context, List<string> items) : base()
        {
            this.context = context;
            tabledata = items;
        }

        public override string this[int position]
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
        
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Runs for every row the list draws, so selectedItem and the two screen objects always
            // reflect the row most recently rendered, not one the user tapped.
            selectedItem = tabledata[position];
            bool isOpenFromSession = false;
            login = new Login(selectedItem, isOpenFromSession);
            forgotPassword = new ForgotPassword(selectedItem, isOpenFromSession);
            string data = tabledata[position];
            View view = convertView;
            // Reuses a recycled row when the list supplies one; otherwise it inflates the platform
            // SimpleListItem1 layout, whose Text1 view receives the id.
            if (view == null)
                view = context.LayoutInflater.Inflate(Android.Resource.Layout.SimpleListItem1, null);

            TextView mText = (TextView)view;
            view.FindViewById<TextView>(Android.Resource.Id.Text1).Text = data ;
            return view;
        }
    }
}
