/*
 * Shows a date picker whose initial and minimum dates come from values that NewInstance stores in
 * static fields, and reports the chosen date to the listener given there. Because _dateTime and
 * _tag are static, every instance uses the values from the latest NewInstance call.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using AndroidX.AppCompat.App;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace ZalvoTra.AndroidPlatform
{
	public class DatePickerDialogFragment : AppCompatDialogFragment
	{
		private readonly Context		_context;

		private Android.App.DatePickerDialog.IOnDateSetListener	_listener;
		private static System.DateTime							_date;
		private static System.DateTime							_dateTime;
		private static string 									_tag;

		public static DatePickerDialogFragment NewInstance(Android.App.DatePickerDialog.IOnDateSetListener listener, string tag, System.DateTime time)
		{
			DatePickerDialogFragment frag = new DatePickerDialogFragment();

			frag.setListener(listener);

			_tag = tag;

			// Only "fechaNacimiento" and "fechaHoy" set _dateTime; any other tag keeps the
			// previous value.
			if (tag == "fechaNacimiento")
            {
				_dateTime = time;	
			}

			if (tag == "fechaHoy")
			{
				_dateTime = time;
			}

			return frag;
		}

		public void setListener(Android.App.DatePickerDialog.IOnDateSetListener listener)
		{
			this._listener = listener;	
		}

		public override Dialog OnCreateDialog(Bundle savedState)
		{
			System.DateTime date	= _dateTime;

			// One is subtracted from the month because DatePickerDialog months are zero-based.
			DatePickerDialog dpd	= new DatePickerDialog(Activity, _listener, date.Year, date.Month - 1, date.Day);

			// The minimum is the milliseconds from 1970-01-01 to _dateTime, with no time zone
			// conversion.
			dpd.DatePicker.MinDate	= (long)(_dateTime - new System.DateTime(1970, 1, 1)).TotalMilliseconds;

			// For birth dates, the picker is moved to the date 18 years back, and that date also
			// becomes the maximum.
			if (_tag == "fechaNacimiento")
			{
				dpd.DatePicker.UpdateDate(System.DateTime.Now.AddYears(-18).Year, System.DateTime.Now.AddYears(-18).Month, System.DateTime.Now.AddYears(-18).Day);
				dpd.DatePicker.MaxDate	= (long)(System.DateTime.Now.AddYears(-18) - new System.DateTime(1970, 1, 1)).TotalMilliseconds;	
			}

			return dpd;
		}
	}
}
