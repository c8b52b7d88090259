/*
 * Exercises the command-line library through ProgramCommandLine, a subclass that registers four
 * options and exposes ValueOf and HasValueFor to the tests. The cases cover the following: switch
 * spellings and negations, flag values given separately or inline, defaults and fallbacks, and the
 * order of leftover arguments. They also cover the rejection of bad formats, bad defaults and
 * unknown options, and an exception that keeps its message across serialization.
 */
using System.Runtime.Serialization;
using Xunit;

namespace QuadeRix.Tests
{
	/// <summary>
	/// A program's command line, as a user of the library writes one.
	/// </summary>
	class ProgramCommandLine : CommandLine
	{
		/// <summary>
		/// Bracketed parts are optional: the cases below expect --verb, --verbose and --no-verbose
		/// all to match, with the no- form turning the switch off, and /-v to negate /v.
		/// </summary>
		public static readonly Switch Verbose = new Switch ("-v", "--[no-]verb[ose]", "/[-]verbose", "/[-]v");
		public static readonly Switch Quiet = new Switch ("-q");
		/// <summary>
		/// A null default means File reads as null when absent, and a bare -f with nothing after it
		/// throws.
		/// </summary>
		public static readonly Flag File = new Flag (null, "-f", "--file", "/file");
		/// <summary>
		/// A bare -l or --level yields this default, "3".
		/// </summary>
		public static readonly Flag Level = new Flag ("3", "-l", "--level", "/level");

		public ProgramCommandLine (params string[] args) : base (args, Verbose, Quiet, File, Level) { }
		/// <summary>
		/// Lets a test register its own option set, as the bad-default case does.
		/// </summary>
		public ProgramCommandLine (string[] args, params IOption[] options) : base (args, options) { }

		public bool Value (Switch option) { return ValueOf (option); }
		public bool Value (Switch option, bool defaultValue) { return ValueOf (option, defaultValue); }
		public string Value (Flag option) { return ValueOf (option); }
		public string Value (Flag option, string defaultValue) { return ValueOf (option, defaultValue); }
		public bool Has (IOption option) { return HasValueFor (option); }
	}

	/// <summary>
	/// Lets the test call the base serialization constructor to rebuild an exception from a
	/// SerializationInfo.
	/// </summary>
	class RevivedException : CommandLineException
	{
		public RevivedException (SerializationInfo info, StreamingContext context) : base (info, context) { }
	}

	public class CommandLineTests
	{
		/// <summary>
		/// Later elements win: -v then --no-verbose ends false, and in -qv the bundled v turns the
		/// switch back on after --no-verbose.
		/// </summary>
		[Theory]
		[InlineData (true, "-v")]
		[InlineData (true, "--verbose")]
		[InlineData (true, "--verb")]
		[InlineData (true, "--VERBOSE")]
		[InlineData (true, "/verbose")]
		[InlineData (true, "/v")]
		[InlineData (false, "--no-verbose")]
		[InlineData (false, "/-verbose")]
		[InlineData (false, "/-v")]
		[InlineData (false, "-v", "--no-verbose")]
		[InlineData (true, "--no-verbose", "-qv")]
		public void SwitchesTurnOnAndOff (bool expected, params string[] args)
		{
			Assert.Equal (expected, new ProgramCommandLine (args).Value (ProgramCommandLine.Verbose));
		}

		[Fact]
		public void AbsentSwitchIsFalseOrTheDefault ()
		{
			var commandLine = new ProgramCommandLine ("-q");
			Assert.True (commandLine.Value (ProgramCommandLine.Quiet));
			Assert.False (commandLine.Value (ProgramCommandLine.Verbose));
			Assert.True (commandLine.Value (ProgramCommandLine.Verbose, true));
		}

		/// <summary>
		/// -vf x bundles a switch with a flag that takes the next element, -5 is taken as the value
		/// rather than as an option, and --file= gives an empty string. In every case the value is
		/// consumed, so Arguments stays empty.
		/// </summary>
		[Theory]
		[InlineData ("x", "-f", "x")]
		[InlineData ("x", "--file", "x")]
		[InlineData ("x", "/file", "x")]
		[InlineData ("x", "-vf", "x")]
		[InlineData ("x", "--file=x")]
		[InlineData ("x", "/file:x")]
		[InlineData ("", "--file=")]
		[InlineData ("-5", "-f", "-5")]
		public void FlagTakesItsValue (string expected, params string[] args)
		{
			var commandLine = new ProgramCommandLine (args);
			Assert.Equal (expected, commandLine.Value (ProgramCommandLine.File));
			Assert.Empty (commandLine.Arguments);
		}

		[Fact]
		public void FlagFallsBackToItsDefaultOrIsRequired ()
		{
			// -v is read as an option, not as Level's value, so Level falls back to "3" and
			// Verbose is on.
			var commandLine = new ProgramCommandLine ("-l", "-v");
			Assert.Equal ("3", commandLine.Value (ProgramCommandLine.Level));
			Assert.True (commandLine.Value (ProgramCommandLine.Verbose));
			Assert.False (commandLine.Has (ProgramCommandLine.File));
			Assert.Null (commandLine.Value (ProgramCommandLine.File));
			Assert.Equal ("y", commandLine.Value (ProgramCommandLine.File, "y"));

			Assert.Equal ("3", new ProgramCommandLine ("--level").Value (ProgramCommandLine.Level));
			Assert.Throws<CommandLineException> (() => new ProgramCommandLine ("-f"));
		}

		[Fact]
		public void ArgumentsKeepEveryNonOptionInOrder ()
		{
			// -v is consumed as a switch, while -5 and a lone - stay arguments. After -- every
			// element, even -q and --file=x, is kept as an argument, so Quiet stays false and File
			// stays unset.
			var commandLine = new ProgramCommandLine ("a", "-v", "-5", "-", "b", "--", "-q", "--file=x", "c");
			Assert.Equal (new[] { "a", "-5", "-", "b", "-q", "--file=x", "c" }, commandLine.Arguments);
			Assert.False (commandLine.Value (ProgramCommandLine.Quiet));
			Assert.False (commandLine.Has (ProgramCommandLine.File));
		}

		[Theory]
		[InlineData ("v")]
		[InlineData ("--x")]
		public void BadFormatsAreRejected (string format)
		{
			Assert.Throws<CommandLineException> (() => new Switch (format));
			Assert.Throws<CommandLineException> (() => new Flag (null, format));
		}

		[Fact]
		public void DefaultThatLooksLikeAnOptionIsRejected ()
		{
			// Building the flag itself does not throw; the default "--output" is refused only when
			// the flag is handed to a command line.
			var flag = new Flag ("--output", "-o");
			Assert.Throws<CommandLineException> (() => new ProgramCommandLine (new string[0], flag));
		}

		[Theory]
		[InlineData ("--bogus")]
		[InlineData ("/bogus:x")]
		[InlineData ("-fz")]
		public void UnknownOptionIsNamed (string element)
		{
			// Each offending element, including the bundle -fz, must appear quoted in the message.
			var exception = Assert.Throws<CommandLineException> (() => new ProgramCommandLine (element, "x"));
			Assert.Contains ("\"" + element + "\"", exception.Message);
		}

		[Theory]
		[InlineData ("--verbose=yes")]
		[InlineData ("/v:")]
		public void SwitchWithInlineValueThrowsWhenRead (string element)
		{
			// Parsing accepts the inline value, and the error comes on reading; it names the
			// switch by -v, its first format, whatever spelling was used.
			var commandLine = new ProgramCommandLine (element);
			var exception = Assert.Throws<CommandLineException> (() => commandLine.Value (ProgramCommandLine.Verbose));
			Assert.Contains ("Option: \"-v\"", exception.Message);
		}

		[Fact]
		public void ExceptionSurvivesSerialization ()
		{
			var exception = new CommandLineException ("A command-line switch has a non-boolean value", ProgramCommandLine.Verbose);
			var info = new SerializationInfo (typeof (CommandLineException), new FormatterConverter ());
			exception.GetObjectData (info, new StreamingContext ());

			var revived = new RevivedException (info, new StreamingContext ());
			Assert.Equal (exception.Message, revived.Message);
			Assert.Contains ("Option: \"-v\"", revived.Message);
		}
	}
}
