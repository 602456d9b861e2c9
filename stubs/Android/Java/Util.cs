// Stand-in for the Android platform (Java.Util, Java.Text): dates, calendars, locales over System.DateTime / CultureInfo.
using System;
using System.Globalization;
using System.Text;

namespace Java.Util
{
    public class Date : Java.Lang.Object
    {
        internal readonly DateTime value;
        public Date() : this(DateTime.Now) { }
        public Date(long millis) : this(DateTimeOffset.FromUnixTimeMilliseconds(millis).LocalDateTime) { }
        internal Date(DateTime v) { value = v; }
        public long Time => new DateTimeOffset(value).ToUnixTimeMilliseconds();
        public override string ToString() => value.ToString("ddd MMM dd HH:mm:ss yyyy", CultureInfo.InvariantCulture);
    }

    public enum CalendarField { Year = 1, Month = 2, DayOfMonth = 5, HourOfDay = 11, Minute = 12 }

    public class Calendar : Java.Lang.Object
    {
        DateTime value = DateTime.Now;
        public static Calendar Instance => new Calendar();
        public static Calendar GetInstance(TimeZone zone) => new Calendar();
        public static Calendar GetInstance(Locale locale) => new Calendar();
        public void Set(CalendarField field, int v) => value = field switch
        {
            CalendarField.Year => value.AddYears(v - value.Year), CalendarField.Month => value.AddMonths(v + 1 - value.Month), CalendarField.DayOfMonth => value.AddDays(v - value.Day),
            CalendarField.HourOfDay => value.AddHours(v - value.Hour), _ => value.AddMinutes(v - value.Minute)
        };
        public Date Time { get => new Date(value); set => this.value = value.value; }
        public long TimeInMillis { get => new DateTimeOffset(value).ToUnixTimeMilliseconds(); set => this.value = DateTimeOffset.FromUnixTimeMilliseconds(value).LocalDateTime; }
    }

    public class TimeZone : Java.Lang.Object
    {
        readonly TimeZoneInfo zone;
        TimeZone(TimeZoneInfo z) { zone = z; }
        public static TimeZone Default => new TimeZone(TimeZoneInfo.Local);
    }

    public class Locale : Java.Lang.Object
    {
        static Locale current;
        public Locale(string language) : this(language, "") { }
        public Locale(string language, string country) { Language = language ?? ""; Country = country ?? ""; }
        public string Language { get; }
        internal string Country { get; }
        internal CultureInfo Culture { get { try { return new CultureInfo(Country == "" ? Language : Language + "-" + Country); } catch (CultureNotFoundException) { return CultureInfo.InvariantCulture; } } }
        public string DisplayName => Culture.DisplayName;
        public static Locale Default
        {
            get => current ??= new Locale(CultureInfo.CurrentCulture.TwoLetterISOLanguageName);
            set { current = value; if (value != null) { CultureInfo.CurrentCulture = value.Culture; CultureInfo.CurrentUICulture = value.Culture; } }
        }
        public override string ToString() => Country == "" ? Language : Language + "_" + Country;
    }

    public class ArrayList : Java.Lang.Object { }
}

namespace Java.Text
{
    public class DateFormat : Java.Lang.Object
    {
        public const int Short = 3;
        internal string pattern;
        public static DateFormat GetTimeInstance(int style) => new DateFormat { pattern = "t" };
        public string Format(Java.Util.Date date) => date.value.ToString(pattern, CultureInfo.CurrentCulture);
    }

    public class SimpleDateFormat : DateFormat
    {
        public SimpleDateFormat(string pattern) { this.pattern = Convert(pattern); }
        public SimpleDateFormat(string pattern, Java.Util.Locale locale) : this(pattern) { }
        /// <summary>Java date pattern letters to .NET custom format.</summary>
        static string Convert(string p)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < p.Length; i++)
            {
                char c = p[i];
                if (c == '\'') { int j = p.IndexOf('\'', i + 1); if (j < 0) j = p.Length; sb.Append('\'').Append(p, i + 1, j - i - 1).Append('\''); i = j; continue; }
                int n = 1; while (i + n < p.Length && p[i + n] == c) n++;
                string run = new string(c, n);
                sb.Append(c switch { 'E' => n >= 4 ? "dddd" : "ddd", 'a' => "tt", 'S' => new string('f', n), 'k' => "HH", 'Z' => "zzz", 'u' => "d", _ when char.IsLetter(c) && "yMdHhmsfz".IndexOf(c) < 0 => "", _ => run });
                i += n - 1;
            }
            return sb.ToString();
        }
    }
}
