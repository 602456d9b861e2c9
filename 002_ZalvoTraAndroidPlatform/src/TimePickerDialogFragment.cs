/*
 * Builds a 24-hour RangeTimePickerDialog whose initial time comes from a static _dateTime set by
 * NewInstance, so the latest call decides it for every instance. "horaSalida" uses the current
 * time, "horaRegreso" uses the given time, and any other tag keeps the previous value.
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
	public class TimePickerDialogFragment : AppCompatDialogFragment
	{
		readonly Context		_context;

		private Android.App.TimePickerDialog.IOnTimeSetListener 	_listener;
		private static System.DateTime								_dateTime;
        private static string										_tag;

		public static TimePickerDialogFragment NewInstance ( Android.App.TimePickerDialog.IOnTimeSetListener listener, string tag, System.DateTime time )
		{
			TimePickerDialogFragment frag = new TimePickerDialogFragment();

			frag.setListener(listener);

			if(tag == "horaSalida")
			{
				_dateTime = System.DateTime.Now;
			}

			if(tag == "horaRegreso")
			{
				_dateTime = time;
			}

			return frag;
		}

		public void setListener(Android.App.TimePickerDialog.IOnTimeSetListener listener)
		{
			this._listener = listener;	
		}

		public override Dialog OnCreateDialog(Bundle savedState)
		{
			System.DateTime date = _dateTime;

			Console.WriteLine("OnCreateDialog:: date.Hour: " + date.Hour.ToString());
			Console.WriteLine("OnCreateDialog:: date.Hour: " + date.Month.ToString());
			RangeTimePickerDialog  tpd = new RangeTimePickerDialog(this.Activity, _listener, date.Hour, date.Minute, true);

			// The same hour and minute used as the initial time are passed to setMin.
			tpd.setMin(date.Hour, date.Minute);

			return tpd;
		}
	}
} 
