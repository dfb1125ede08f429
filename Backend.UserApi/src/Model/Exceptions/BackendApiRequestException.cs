/*
 * Wraps a failed backend request together with its HTTP metadata, reusing the inner exception's
 * message and stack trace. It maps the failure to a ResponseResult.
 */
using System;
using System.Net.Sockets;
using System.Threading.Tasks;
using Backend.UserApi.Model.Enums;
using Backend.UserApi.Responses;

namespace Backend.UserApi.Model.Exceptions
{
	[Serializable]
	public sealed class BackendApiRequestException : Exception
	{
		/// <summary>
		/// innerException is required, because its Message is read during construction.
		/// </summary>
		public BackendApiRequestException(
			HttpMetadata metadata, 
			Exception innerException) : base(innerException.Message, innerException)
		{
			Metadata = metadata;
		}

		public override string StackTrace => InnerException.StackTrace;

		public override string Message
		{
			get
			{
				// Drops the ", see inner exception" fragment wherever it appears in the message.
				return base.Message?.Replace(", see inner exception", string.Empty);
			}
		}

		/// <summary>
		/// Gets the additional request's metadata.
		/// </summary>
		public HttpMetadata Metadata { get; }

		internal ResponseResult ToResponseResult()
		{
			// Checks run in order: timeout first, then a missing status code combined with, in
			// turn, no socket code, host not found, or any other non-success socket code. A null
			// Metadata falls into TransportError. Example: no status code with ConnectionRefused
			// gives ServerNotAnswering, while any status code gives Error.
			if (InnerException is TaskCanceledException)
			{
				return ResponseResult.RequestTimeout;
			}

			if (Metadata?.StatusCode is null && Metadata?.SocketCode is null)
			{
				return ResponseResult.TransportError;
			}

			if (Metadata?.StatusCode is null && Metadata?.SocketCode == SocketError.HostNotFound)
			{
				return ResponseResult.NoInternetConnection;
			}

			if (Metadata?.StatusCode is null && Metadata?.SocketCode != SocketError.Success)
			{
				return ResponseResult.ServerNotAnswering;
			}

			return ResponseResult.Error;
		}
	}
}
