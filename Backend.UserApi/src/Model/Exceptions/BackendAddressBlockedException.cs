/*
 * Exception that carries the blocked backend URI in Address. The single-argument constructor
 * supplies a fixed message, and the others take a caller message and optionally an inner
 * exception.
 */
using System;
using System.Runtime.Serialization;

namespace Backend.UserApi.Model.Exceptions
{
	[Serializable]
	public class BackendAddressBlockedException : Exception
	{
		public BackendAddressBlockedException(Uri address)
			: base("Backend address was blocked")
		{
			Address = address;
		}

		public BackendAddressBlockedException(string message, Uri address) : base(message)
		{
			Address = address;
		}

		public BackendAddressBlockedException(string message, Uri address, Exception innerException)
			: base(message, innerException)
		{
			Address = address;
		}


		protected BackendAddressBlockedException(
			SerializationInfo info,
			StreamingContext context)
			: base(info, context)
		{ }

		/// <summary>
		/// Get-only, so it is fixed at construction.
		/// </summary>
		public Uri Address { get; }
	}
}
