/*
 * Splits an array of command-line elements into option values and positional arguments for a
 * derived class, which passes its Switch and Flag definitions to the constructor and reads results
 * through the protected ValueOf overloads. Each element is treated as "--", a bundle of short
 * options, a long option with optional "=value", a DOS option with optional ":value", or a
 * positional argument. Option text is rewritten into "-x" or "--name" form and offered to each
 * IOption in turn, and a matching flag may consume the following element.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace QuadeRix
{
	public abstract class CommandLine
	{
		protected List<IOption> options;
		/// <summary>
		/// Holds one parsed value per option given on the command line: a boxed bool for switches,
		/// a string for flags. An option that never appeared has no entry, which is how HasValueFor
		/// and the defaulting ValueOf overloads tell "not given" apart from a given value.
		/// </summary>
		private Dictionary<IOption,object> optionValues;
		private List<string> arguments;

		public string[] Arguments { get { return arguments.ToArray(); } }

		protected CommandLine (string[] commandLineElements, params IOption[] options)
		{
			arguments = new List<string> (commandLineElements.Length);
			Validate (options);

			this.options = new List<IOption> (options);
			optionValues = new Dictionary<IOption,object> (this.options.Count);

			Parse (commandLineElements);
		}

		/// <summary>
		/// Rejects a flag whose default argument would itself parse as an option, such as "-v",
		/// because Flag.GetArgument refuses option-looking elements as values.
		/// </summary>
		void Validate (IOption[] options)
		{
			foreach (var commandLineOption in options)
			{
				var flag = commandLineOption as Flag;
				if (flag != null && flag.DefaultArgument != null)
				{
					var argument = flag.DefaultArgument;
					if (IsOption (argument))
					{
						throw new CommandLineException (string.Format("\"{1}\" is not a valid default argument for flag {0}\n" +
							"Is the default argument missing from the flag definition?", flag, argument));
					}
				}
			}
		}

		protected bool HasValueFor (IOption option) { return optionValues.ContainsKey (option); }

		protected bool ValueOf (Switch theSwitch) { return ValueOf (theSwitch, false); }
		protected bool ValueOf (Switch theSwitch, bool defaultValue)
		{
			if ( ! HasValueFor (theSwitch)) return defaultValue;
			return GetValueOfKnownPresent (theSwitch);
		}

		protected string ValueOf (Flag option)
		{
			if ( ! HasValueFor (option)) return null;
			return GetValueOfKnownPresent (option);
		}
		protected string ValueOf (Flag option, string defaultValue)
		{
			if ( ! HasValueFor (option)) return defaultValue;
			return GetValueOfKnownPresent (option);
		}

		/// <summary>
		/// The first character after the dash may not be a digit, '*', dash or whitespace, so "-5"
		/// and a lone "-" stay positional arguments while "-abc" is a bundle of three one-letter
		/// options.
		/// </summary>
		static Regex shortFormOption = new Regex (@"^\-([^-\s\d*][^-\s]*)$", RegexOptions.IgnoreCase);
		/// <summary>
		/// "--out=file" gives name "out" and value "file"; "--out=" still counts as an attached
		/// value and yields an empty string.
		/// </summary>
		static Regex longFormOption  = new Regex (@"^\-{2}([^-:=\s][^:=\s]*)(=(.*))?$", RegexOptions.IgnoreCase);
		static Regex dosFormOption   = new Regex (@"^/(-)?([^-:=\s][^:=\s]*)(:(.*))?$", RegexOptions.IgnoreCase);

		/// <summary>
		/// Flag also calls this to decide whether the next element can be its argument.
		/// </summary>
		internal static bool IsOption (string commandLineElement)
		{
			return shortFormOption.IsMatch (commandLineElement)
				|| longFormOption.IsMatch (commandLineElement)
				|| dosFormOption.IsMatch (commandLineElement)
				;
		}

		void Parse (string[] commandLineElements)
		{
			for (var i = 0 ; i < commandLineElements.Length; i++)
			{
				// The inner Parse may move i past elements it consumes (a flag's argument, or
				// everything after "--"), so the loop resumes after them.
				Parse (commandLineElements, ref i);
			}
		}

		void Parse (string[] commandLineElements, ref int index)
		{
			var commandLineElement = commandLineElements [index];

			// Everything after a bare "--" is positional even if it looks like an option, and
			// setting index to the length ends the outer loop.
			if (commandLineElement == "--")
			{
				AddArguments (commandLineElements, index + 1);
				index = commandLineElements.Length;
				return;
			}

			var match = shortFormOption.Match (commandLineElement);
			if (match.Success)
			{
				var optionNames = match.Groups[1].Value;
				MatchShortFormOptions (commandLineElements, ref index, optionNames);
				return;
			}

			match = longFormOption.Match (commandLineElement);
			if (match.Success)
			{
				MatchLongFormOption (commandLineElements, ref index, match.Groups);
				return;
			}

			match = dosFormOption.Match (commandLineElement);
			if (match.Success)
			{
				MatchDosFormOption (commandLineElements, ref index, match.Groups);
				return;
			}

			arguments.Add (commandLineElement);
		}

		void AddArguments (string[] commandLineElements, int start)
		{
			for (var index = start; index < commandLineElements.Length; index++)
			{
				arguments.Add (commandLineElements [index]);
			}
		}

		void MatchDosFormOption (string[] commandLineElements, ref int index, GroupCollection groups)
		{
			var offMarker = groups [1].Value;
			var name = groups [2].Value;

			// DOS options don't distinguish between long and short form options.
			// However, we need to know whether a format is long or short (see
			// Option.MakeFormat).  We'll apply a heuristic: one-character options
			// are short form, everything else is long form.
			string optionName;
			// For "/-x" the off marker and name are joined into "-" plus "-x", the same text
			// Switch.AddDosFormat builds for a one-letter off form, and "/-name" becomes "---name"
			// to match its long off form.
			if (name.Length == 1)
				optionName = string.Format ("-{0}{1}", offMarker, name);
			else
				optionName = string.Format ("--{0}{1}", offMarker, name);

			if (groups [3].Value.Length > 0)
			{
				var optionValue = groups [4].Value;
				MatchOption (optionName, optionValue, commandLineElements [index]);
			}
			else
			{
				MatchOption (optionName, commandLineElements, ref index, commandLineElements [index]);
			}
		}

		void MatchShortFormOptions (string[] commandLineElements, ref int index, string optionNames)
		{
			// Each letter is matched on its own; a flag in the bundle may consume the next
			// element, e.g. "-ab value", so the element is kept for the error message.
			var commandLineElement = commandLineElements [index];
			foreach (var optionName in optionNames)
			{
				var fullOptionName = string.Format ("-{0}", optionName);
				MatchOption (fullOptionName, commandLineElements, ref index, commandLineElement);
			}
		}

		void MatchLongFormOption (string[] commandLineElements, ref int index, GroupCollection groups)
		{
			var optionName = groups[1].Value;
			var fullOptionName = string.Format ("--{0}", optionName);

			// Testing the "=..." group rather than the value tells "--out=" (empty value) apart
			// from "--out" (value taken from the next element).
			if (groups[2].Value.Length > 0)
			{
				var optionValue = groups[3].Value;
				MatchOption (fullOptionName, optionValue, commandLineElements [index]);
			}
			else
			{
				MatchOption (fullOptionName, commandLineElements, ref index, commandLineElements [index]);
			}
		}

		/// <summary>
		/// Options are tried in declaration order and the first to accept the text wins. The error
		/// quotes the original element, such as the whole "-abc" bundle.
		/// </summary>
		void MatchOption (string optionText, string[] commandLineElements, ref int index, string commandLineElement)
		{
			foreach (var option in options)
			{
				object value;
				if (option.IsMatch (optionText, commandLineElements, ref index, out value))
				{
					SetOption (option, value);
					return;
				}
			}

			throw new CommandLineException (string.Format("Command-line option \"{0}\" not recognised", commandLineElement));
		}

		void MatchOption (string optionText, string argumentValue, string commandLineElement)
		{
			foreach (var option in options)
			{
				if (option.IsMatch (optionText))
				{
					SetOption (option, argumentValue);
					return;
				}
			}

			throw new CommandLineException (string.Format("Command-line option \"{0}\" not recognised", commandLineElement));
		}

		/// <summary>
		/// Replacing the entry means a repeated option keeps its last value, e.g. "--level 1
		/// --level 2" reads as "2".
		/// </summary>
		void SetOption (IOption option, object value)
		{
			if (optionValues.ContainsKey (option))
			{
				optionValues.Remove (option);
			}

			optionValues.Add (option, value);
		}

		/// <summary>
		/// Reached only after HasValueFor succeeded, so the indexer finds an entry; the checks
		/// reject a stored value of the wrong type.
		/// </summary>
		bool GetValueOfKnownPresent (Switch option)
		{
			if (optionValues[option] == null)
			{
				throw new CommandLineException ("A command-line switch has a value of \"null\"", option);
			}

			var value = optionValues[option] as bool?;
			if ( ! value.HasValue)
			{
				throw new CommandLineException ("A command-line switch has a non-boolean value", option);
			}

			return value.Value;
		}

		string GetValueOfKnownPresent (Flag option)
		{
			if (optionValues[option] == null)
			{
				throw new CommandLineException ("A command-line flag has a value of \"null\"", option);
			}

			var value = optionValues[option] as string;
			if (value == null)
			{
				throw new CommandLineException ("A command-line flag has a non-string value", option);
			}

			return value;
		}
	}
}
