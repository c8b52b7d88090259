/*
 * Defines an option that takes a string value, accepting formats such as "-o", "--output" or
 * "/out", each compiled through Option.MakeFormat into a case-insensitive regex. When matched it
 * takes the following element as its value unless that element is missing or looks like an option,
 * then falls back to its default argument, and throws if there is none.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace QuadeRix
{
	public class Flag : IOption
	{
		/// <summary>
		/// Null makes the argument required.
		/// </summary>
		public readonly string DefaultArgument;
		private List<Regex> formats;
		private string name;

		public Flag (string defaultArgument, string firstFormat, params string[] formats)
		{
			DefaultArgument = defaultArgument;
			name = firstFormat;

			this.formats = new List<Regex> (formats.Length + 1);
			AddFormat (firstFormat);

			foreach (var format in formats)
			{
				AddFormat (format);
			}
		}

		public bool IsMatch (string flagText)
		{
			foreach (var format in formats)
			{
				if (format.IsMatch (flagText)) {
					return true;
				}
			}
			return false;
		}

		public bool IsMatch (string flagText, string[] commandLineElements, ref int index, out object value)
		{
			if ( ! IsMatch (flagText)) {
				value = null;
				return false;
			}

			value = GetValue (commandLineElements, ref index);
			return true;
		}

		public override string ToString() { return name; }
		public bool ArgumentRequired { get { return DefaultArgument == null; } }

		static Regex shortFormFormat = new Regex(@"^\-([^\-:=])$", RegexOptions.IgnoreCase);
		/// <summary>
		/// Long names need at least two characters, so "--o" is rejected here and must be written
		/// "-o".
		/// </summary>
		static Regex longFormFormat  = new Regex(@"^\-{2}([^\-:=\s][^:=\s]+)$", RegexOptions.IgnoreCase);
		static Regex dosFormFormat   = new Regex(@"^/([^\-:=\s][^:=\s]*)$", RegexOptions.IgnoreCase);

		void AddFormat (string format)
		{
			var match = shortFormFormat.Match (format);
			if (match.Success)
			{
				var flagName = match.Groups[1].Value;
				AddShortFormat (flagName);
				return;
			}

			match = longFormFormat.Match (format);
			if (match.Success)
			{
				var flagName = match.Groups[1].Value;
				AddLongFormat (flagName);
				return;
			}

			match = dosFormFormat.Match (format);
			if (match.Success)
			{
				var flagName = match.Groups[1].Value;
				AddDosFormat (flagName);
				return;
			}

			throw new CommandLineException (string.Format("Format \"{0}\" was not recognised as a valid flag.", format));
		}

		void AddShortFormat (string flagName)
		{
			var regex = Option.MakeFormat (false, flagName);
			formats.Add (regex);
		}

		void AddLongFormat (string flagName)
		{
			var regex = Option.MakeFormat (true, flagName);
			formats.Add (regex);
		}

		void AddDosFormat (string flagName)
		{
			// A one-letter DOS name is registered as short form, so "/o" yields the pattern for
			// "-o", the same text CommandLine builds when it reads "/o".
			var isLong = flagName.Length != 1;

			var regex = Option.MakeFormat (isLong, flagName);
			formats.Add (regex);
		}

		object GetValue (string[] commandLineElements, ref int index)
		{
			var argument = GetArgument (commandLineElements, index + 1);
			if (argument != null)
			{
				// Advancing index makes the caller skip the consumed element.
				index++;
				return argument;
			}

			if (DefaultArgument != null)
			{
				return DefaultArgument;
			}

			throw new CommandLineException (string.Format("Required argument missing for command-line flag \"{0}\"", this));
		}

		object GetArgument (string[] commandLineElements, int index)
		{
			if (index >= commandLineElements.Length) {
				return null;
			}

			var argument = commandLineElements [index];
			if (CommandLine.IsOption (argument)) {
				return null;
			}

			return argument;
		}
	}
}
