/*
 * URI validation failure that keeps the offending address text; because it is a
 * UriFormatException, handlers for that type also catch it.
 */
using System;

namespace Backend.UserApi.Model.Exceptions
{
	[Serializable]
	public class UriValidationException : UriFormatException
	{
		public UriValidationException(string address, string message) : base(message)
		{
			Address = address;
		}

		public UriValidationException(string address, string message, Exception innerException)
			: base(message, innerException)
		{
			Address = address;
		}

		public string Address { get; }

		/// <summary>
		/// Example: address "a b" with message "Bad." reads "Uri 'a b' validation failed. Bad."
		/// </summary>
		public override string Message => $"Uri '{Address}' validation failed. {base.Message}";
	}
}
