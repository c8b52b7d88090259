using System.Text.RegularExpressions;

namespace QuadeRix
{
	internal abstract class Option
	{
		internal static Regex MakeFormat (bool longForm, string switchName)
		{
			// Square brackets in a name mark an optional part: "[no-]" becomes "(no-)?" after the
			// replacements.
			var unoptionalSwitchName = Regex.Escape ((longForm ? "--" : "-") + switchName);

			// Escape() escapes square brackets in a way that we _don't_ want, so we need to unescape
			// those.  Do it in two steps.
			unoptionalSwitchName = unoptionalSwitchName.Replace (@"\[", "(");
			// Escape() turns "[" into "\[" but leaves "]" alone, so each is replaced on its own.
			unoptionalSwitchName = unoptionalSwitchName.Replace ("]", ")?"); // For"[-no[-]]"

			return new Regex (@"^" + unoptionalSwitchName + "$", RegexOptions.IgnoreCase);
		}

		protected Option () { }
	}
}
