using System;
using Android.App;
using Android.OS;
using Android.Widget;

namespace SYDALIX
{
    /// <summary>
    /// Time picker dialog for the incident screen. It opens at the current time in 24-hour form and
    /// hands the picked hour and minute back as a TimeSpan.
    /// </summary>
    public class TimePickerFragment : DialogFragment, TimePickerDialog.IOnTimeSetListener
    {
        public static readonly string TAG = "TimePickerFragment";

        private Action<TimeSpan> timeSelectedHandler = delegate { };

        public static TimePickerFragment NewInstance(Action<TimeSpan> onTimeSelected)
        {
            TimePickerFragment frag = new TimePickerFragment();
            frag.timeSelectedHandler = onTimeSelected;
            return frag;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            DateTime now = DateTime.Now;
            TimePickerDialog dialog = new TimePickerDialog(Activity, this, now.Hour, now.Minute, true);
            return dialog;
        }

        /// <summary>
        /// Seconds are always 0.
        /// </summary>
        public void OnTimeSet(TimePicker view, int hourOfDay, int minute)
        {
            timeSelectedHandler(new TimeSpan(hourOfDay, minute, 0));
        }
    }
}
