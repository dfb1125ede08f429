/*
 * Exception with a fixed default message when none is given, plus a serialization constructor.
 */
using System;
using System.Runtime.Serialization;

namespace Backend.UserApi.Model.Exceptions
{
	[Serializable]
	public class ApiUnhandledException : Exception
	{
		public ApiUnhandledException()
			: base("Unhadled exception occurred.")
		{ }

		public ApiUnhandledException(string message) : base(message)
		{ }

		public ApiUnhandledException(string message, Exception innerException)
			: base(message, innerException)
		{ }

		protected ApiUnhandledException(
			SerializationInfo info,
			StreamingContext context)
			: base(info, context)
		{ }

		/// <summary>
		/// No constructor sets this, and only the same assembly can assign it, so it stays null
		/// until such code does.
		/// </summary>
		internal Uri ApiAddress { get; set; }
	}
}
