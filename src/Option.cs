using System.Text.RegularExpressions;

namespace QuadeRix
{
	internal abstract class Option
	{
		internal static Regex MakeFormat (bool longForm, string optionName)
		{
			// Square brackets in a name mark an optional part: "[no-]" becomes "(no-)?" after the
			// replacements.
			var pattern = Regex.Escape ((longForm ? "--" : "-") + optionName);

			// Escape() escapes square brackets in a way that we _don't_ want, so we need to unescape
			// those.  Do it in two steps.
			pattern = pattern.Replace (@"\[", "(");
			// Escape() turns "[" into "\[" but leaves "]" alone, so each is replaced on its own.
			pattern = pattern.Replace ("]", ")?");

			return new Regex (@"^" + pattern + "$", RegexOptions.IgnoreCase);
		}

		protected Option () { }
	}
}
