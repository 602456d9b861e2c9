/*
 * Time picker dialog that limits the selectable time to a minimum and maximum. When the user moves
 * the picker outside that range, it snaps back to the last accepted time. The title is set to the
 * current time in the device's short time format. It hooks into the picker's changes by reading
 * the base dialog's private picker field through Java reflection.
 */
using Android.App;
using Android.Widget;
using Java.Text;
using Java.Util;
using Android.Content;
using Java.Lang.Reflect;
using Java.Interop;

namespace ZalvoTra.AndroidPlatform
{
    public class RangeTimePickerDialog : TimePickerDialog
    {
        int currentHour, currentMinute;
        /// <summary>
        /// With these defaults no time is rejected: hours run from 0 to 23, so none is below -1 or
        /// above 25.
        /// </summary>
        int minHour = -1, minMinute = -1;
        int maxHour = 25, maxMinute = 25;
        readonly Calendar calendar = Calendar.Instance;
        readonly DateFormat dateFormat;

        public RangeTimePickerDialog(Context context, TimePickerDialog.IOnTimeSetListener callBack, int hourOfDay, int minute, bool is24HourView) : base(context, callBack, hourOfDay, minute, is24HourView)
        {
            currentHour = hourOfDay;
            currentMinute = minute;
            dateFormat = DateFormat.GetTimeInstance(DateFormat.Short);

            // If the base class has no such field, or it cannot be read, the exception is caught
            // and nothing is registered, so range checks never run.
            try
            {
                Field mTimePickerField = this.Class.Superclass.GetDeclaredField("mTimePicker");
                mTimePickerField.Accessible = true;

                TimePicker mTimePicker = (TimePicker)mTimePickerField.Get(this);
                mTimePicker.SetOnTimeChangedListener(this);
            }
            catch (Java.Lang.NoSuchFieldException)
            {

            }
            catch (Java.Lang.IllegalArgumentException)
            {

            }
            catch (Java.Lang.IllegalAccessException)
            {

            }
        }

        /// <summary>
        /// Neither bound is checked against the other; both take effect from the next time change.
        /// </summary>
        public void setMin(int hour, int minute)
        {
            minHour = hour;
            minMinute = minute;
        }

        public void setMax(int hour, int minute)
        {
            maxHour = hour;
            maxMinute = minute;
        }

        /// <summary>
        /// Example: with a minimum of 8:30, picking 8:15 matches minHour with 15 &lt; 30 and is
        /// rejected. The picker is then set back to the last valid time stored in currentHour and
        /// currentMinute.
        /// </summary>
        public override void OnTimeChanged(TimePicker view, int hourOfDay, int minute)
        {
            base.OnTimeChanged(view, hourOfDay, minute);
            bool validTime = true;

            if (hourOfDay < minHour || hourOfDay == minHour && minute < minMinute)
                validTime = false;

            if (hourOfDay > maxHour || hourOfDay == maxHour && minute > maxMinute)
                validTime = false;

            if (validTime)
            {
                currentHour = hourOfDay;
                currentMinute = minute;
            }

            UpdateTime(currentHour, currentMinute);
            updateDialogTitle(view, currentHour, currentMinute);
        }



        /// <summary>
        /// Reuses one Calendar, so only the hour and minute change; the date is whatever it held
        /// when the dialog was built.
        /// </summary>
        void updateDialogTitle(TimePicker timePicker, int hourOfDay, int minute)
        {
            calendar.Set(CalendarField.HourOfDay, hourOfDay);
            calendar.Set(CalendarField.Minute, minute);
            string title = dateFormat.Format(calendar.Time);
            this.SetTitle(title);
        }
    }
}
