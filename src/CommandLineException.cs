/*
 * Exception raised for bad option definitions and unparseable command lines; the constructor
 * taking an option adds a line naming it by its first format.
 */
using System;
using System.Runtime.Serialization;

namespace QuadeRix
{
	[Serializable]
	public class CommandLineException : Exception, ISerializable
	{
		public CommandLineException (string message) : base (message) { messageExtension = null; }
		public CommandLineException (string message, IOption option) : base (message) { messageExtension = string.Format ("Option: \"{0}\"", option); }
		public CommandLineException (string message, Exception innerException) : base (message, innerException) { messageExtension = null; }
		/// <summary>
		/// Two newlines are always appended, followed by the option line when there is one;
		/// serialization carries that line so a deserialized exception keeps it.
		/// </summary>
		public override string Message { get { return $"{base.Message}{Environment.NewLine}{Environment.NewLine}{messageExtension}"; } }
		string messageExtension;

		#region ISerializable members

		protected CommandLineException (SerializationInfo info, StreamingContext context) : base(info,context) { messageExtension = info.GetString ("messageExtension"); }
		public override void GetObjectData (SerializationInfo info, StreamingContext context) { info.AddValue("messageExtension", messageExtension); base.GetObjectData(info, context); }

		#endregion
	}
}
