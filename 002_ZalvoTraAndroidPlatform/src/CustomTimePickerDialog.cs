/*
 * Time picker dialog that finds the platform's internal TimePicker by its "timePicker" id in the
 * "android" package and sets its hour and minute directly. The minute is divided by the
 * five-minute interval before it is set. If that view cannot be found, the base dialog's own
 * update is used.
 */
using Android.App;
using Android.Content;
using Android.Widget;

namespace ZalvoTra.AndroidPlatform
{
    public class CustomTimePickerDialog : TimePickerDialog
    {
        /// <summary>
        /// Step in minutes; UpdateTime divides the minute by it.
        /// </summary>
        private static int TIME_PICKER_INTERVAL = 5;

        /**
		* TimePicker View
		*/
        private TimePicker mTimePicker;

        /**
         * Time Set Call back Listener
         */
        private static IOnTimeSetListener mTimeSetListener;

        /**
         * Constructor
         * @param context
         * @param callBack
         * @param hourOfDay
         * @param minute
         * @param is24HourView
         */

        public CustomTimePickerDialog(Context context, IOnTimeSetListener callBack, int hourOfDay, int minute,
                bool is24HourView) : base(context, callBack, hourOfDay, minute, is24HourView)
        {
            mTimeSetListener = callBack;
        }


        /// <summary>
        /// The picker is looked up lazily because this can run before OnAttachedToWindow has stored
        /// it.
        /// </summary>
        public override void UpdateTime(int hourOfDay, int minuteOfHour)
        {
            if (mTimePicker == null)
                mTimePicker = FindViewById<TimePicker>(Context.Resources.GetIdentifier("timePicker", "id", "android"));
            if (mTimePicker == null)
            {
                base.UpdateTime(hourOfDay, minuteOfHour);
                return;
            }
            mTimePicker.Hour = hourOfDay;
            // Integer division, so for example minute 37 is set as 7.
            mTimePicker.Minute = (minuteOfHour / TIME_PICKER_INTERVAL);
        }

        /// <summary>
        /// Finds the picker again once the dialog's views exist, so later UpdateTime calls reach
        /// it.
        /// </summary>
        public override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            mTimePicker = FindViewById<TimePicker>(Context.Resources.GetIdentifier("timePicker", "id", "android"));
        }
    }
}
