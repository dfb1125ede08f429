/*
 * Aggregate exception for URI checks whose constructors pass straight through to
 * AggregateException, plus a view that picks out the URI validation failures among the direct
 * inner exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Backend.UserApi.Model.Exceptions
{
	[Serializable]
	public class AggregateUriValidationException : AggregateException
	{
		public AggregateUriValidationException()
		{
		}

		public AggregateUriValidationException(string message)
			: base(message)
		{
		}

		public AggregateUriValidationException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		public AggregateUriValidationException(IEnumerable<Exception> innerExceptions)
			: base(innerExceptions)
		{
		}

		public AggregateUriValidationException(params Exception[] innerExceptions)
			: base(innerExceptions)
		{
		}

		public AggregateUriValidationException(string message, IEnumerable<Exception> innerExceptions)
			: base(message, innerExceptions)
		{
		}

		public AggregateUriValidationException(string message, params Exception[] innerExceptions)
			: base(message, innerExceptions)
		{
		}

		/// <summary>
		/// Filtered lazily on each enumeration. Other exception types are skipped, as are any
		/// nested inside inner aggregates, so an aggregate holding only other types yields an empty
		/// sequence.
		/// </summary>
		public IEnumerable<UriValidationException> ValidationExceptions => InnerExceptions.OfType<UriValidationException>();
	}
}
