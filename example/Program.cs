/*
 * Reads the process arguments through a subclass of the library's command line and prints each
 * option's value and then the leftover arguments, returning exit code 0. A CommandLineException is
 * written to standard error and turns into exit code 1.
 */
using System;
using QuadeRix;

namespace Example
{
	/// <summary>
	/// A program's own command line: its options are passed to the base constructor and read
	/// back through ValueOf.
	/// </summary>
	class ExampleCommandLine : CommandLine
	{
		static readonly Switch verbose = new Switch ("-v", "--[no-]verbose", "/[-]verbose", "/[-]v");
		static readonly Switch quiet   = new Switch ("-q", "--quiet", "/quiet");
		static readonly Flag output    = new Flag (null, "--output", "-o", "/output");
		static readonly Flag log       = new Flag ("example.log", "--log", "-l", "/log");

		/// <summary>
		/// The same static option objects registered here are later handed to ValueOf by the
		/// properties below, which is how each value is looked up.
		/// </summary>
		public ExampleCommandLine (string[] args) : base (args, verbose, quiet, output, log) { }

		public bool Verbose { get { return ValueOf (verbose); } }
		public bool Quiet { get { return ValueOf (quiet); } }
		public string Output { get { return ValueOf (output, "(none)"); } }
		public string Log { get { return ValueOf (log, "(off)"); } }
	}

	static class Program
	{
		static int Main (string[] args)
		{
			// Reading the properties also happens inside the try, because a switch given an inline
			// value such as --verbose=yes throws only when it is read, not when it is parsed.
			try
			{
				var commandLine = new ExampleCommandLine (args);
				Console.WriteLine ("verbose: {0}", commandLine.Verbose);
				Console.WriteLine ("quiet: {0}", commandLine.Quiet);
				Console.WriteLine ("output: {0}", commandLine.Output);
				Console.WriteLine ("log: {0}", commandLine.Log);
				// Arguments holds the elements that were not taken as options or option values, in
				// command-line order.
				foreach (var argument in commandLine.Arguments)
				{
					Console.WriteLine ("argument: {0}", argument);
				}
				return 0;
			}
			catch (CommandLineException exception)
			{
				Console.Error.WriteLine (exception.Message);
				return 1;
			}
		}
	}
}
