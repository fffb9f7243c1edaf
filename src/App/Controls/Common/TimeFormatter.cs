using System;

namespace App.Controls.Common {
	internal class TimeFormatter {

		/// <summary>
		/// Forms a String that is the given Time (24 hour format)
		/// </summary>
		/// <param name="when">The time</param>
		/// <returns>H:mm:ss</returns>
		static public string FormatTime(DateTime when) {
			string timestr;
			
			// Get the Hour, Minute, Second contained in the passed in Date/Time
			// then form them together in a string
			timestr = when.Hour.ToString() + ":";

			// make sure the minutes and seconds are 2 digits format; i.e. 3 = 03
			timestr += when.Minute.ToString().PadLeft(2,'0') + ":";
			timestr += when.Second.ToString().PadLeft(2,'0');

			return timestr;
		}

	}
}
