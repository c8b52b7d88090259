/*
 * Defines an on/off option whose value is decided by which of its formats matched, without
 * consuming any argument. Each format string becomes one or two regexes mapped to true or false:
 * "--[no-]verbose" registers "--verbose" as true and "--no-verbose" as false, and "/[-]v"
 * registers "-v" and "--v", matching how CommandLine rewrites "/v" and "/-v".
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace QuadeRix
{
	public class Switch : IOption
	{
		/// <summary>
		/// Maps each compiled format to the value it sets; a short "-v" format only maps to true.
		/// </summary>
		private Dictionary<Regex,bool> valuesByFormat;
		private string name;

		public Switch (string firstFormat, params string[] formats)
		{
			name = firstFormat;

			valuesByFormat = new Dictionary<Regex, bool> (formats.Length + 1);
			AddFormat (firstFormat);

			foreach (var format in formats)
			{
				AddFormat (format);
			}
		}

		public bool IsMatch (string switchText)
		{
			var matchingFormat = GetMatchingFormat (switchText);
			if (matchingFormat == null) {
				return false;
			}

			return true;
		}

		public bool IsMatch (string switchText, string[] commandLineElements, ref int index, out object value)
		{
			var matchingFormat = GetMatchingFormat (switchText);
			if (matchingFormat == null) {
				value = null;
				return false;
			}

			value = valuesByFormat[matchingFormat];
			return true;
		}

		public override string ToString() { return name; }

		static Regex shortFormFormat = new Regex (@"^\-([^\-:=])$", RegexOptions.IgnoreCase);
		/// <summary>
		/// Group 1 captures the literal "[no-]" marker that requests an off form.
		/// </summary>
		static Regex longFormFormat  = new Regex (@"^\-{2}(\[no\-])?([^\-:=\s][^:=\s]+)$", RegexOptions.IgnoreCase);
		static Regex dosFormFormat   = new Regex (@"^/(\[\-])?([^\-:=\s][^:=\s]*)$", RegexOptions.IgnoreCase);

		void AddFormat (string format)
		{
			var match = shortFormFormat.Match (format);
			if (match.Success)
			{
				var switchName = match.Groups[1].Value;
				AddShortFormat (switchName);
				return;
			}

			match = longFormFormat.Match (format);
			if (match.Success)
			{
				var withOffSwitch = match.Groups[1].Length > 0;
				var switchName    = match.Groups[2].Value;
				AddLongFormat (withOffSwitch, switchName);
				return;
			}

			match = dosFormFormat.Match (format);
			if (match.Success)
			{
				var withOffSwitch = match.Groups[1].Length > 0;
				var switchName = match.Groups[2].Value;
				AddDosFormat (withOffSwitch, switchName);
				return;
			}

			throw new CommandLineException (string.Format("Format \"{0}\" was not recognised as a valid switch.", format));
		}

		void AddShortFormat (string switchName)
		{
			var regex = Option.MakeFormat (false, switchName);
			valuesByFormat.Add (regex, true);
		}

		void AddLongFormat (bool withOffSwitch, string switchName)
		{
			var regex = Option.MakeFormat (true, switchName);
			valuesByFormat.Add (regex, true);

			if (withOffSwitch)
			{
				regex = Option.MakeFormat (true, "no-" + switchName);
				valuesByFormat.Add (regex, false);
			}
		}

		void AddDosFormat (bool withOffSwitch, string switchName)
		{
			var isLong = switchName.Length != 1;

			var regex = Option.MakeFormat (isLong, switchName);
			valuesByFormat.Add (regex, true);

			if (withOffSwitch)
			{
				// For a long name such as "/[-]verbose" the off pattern is "---verbose", matching
				// CommandLine's rewrite of "/-verbose".
				regex = Option.MakeFormat (isLong, "-" + switchName);
				valuesByFormat.Add (regex, false);
			}
		}

		/// <summary>
		/// Returns the first matching format, or null when none matches; the caller then reads the
		/// boolean stored for it.
		/// </summary>
		Regex GetMatchingFormat (string switchText)
		{
			foreach (var format in valuesByFormat.Keys)
			{
				if (format.IsMatch (switchText)) {
					return format;
				}
			}
			return null;
		}
	}
}
