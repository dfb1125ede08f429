/*
 * Exception type whose parameterless constructor supplies a fixed default message; the other
 * constructors pass the message and inner exception to Exception unchanged.
 */
using System;

namespace Backend.UserApi.Model.Exceptions
{
	[Serializable]
	public class SystemDnsServersNotFoundException : Exception
	{
		public SystemDnsServersNotFoundException()
			: base("Cannot find default gateway")
		{
		}

		public SystemDnsServersNotFoundException(string message) : base(message)
		{
		}

		public SystemDnsServersNotFoundException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
