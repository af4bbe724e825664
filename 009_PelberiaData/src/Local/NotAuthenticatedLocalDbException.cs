/*
 * Exception whose default message says no user is authenticated; the other constructors pass the
 * message, optional inner exception and serialization data to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace Pelberia.Data.Local {

	[Serializable]
	public sealed class NotAuthenticatedLocalDbException : Exception {

		public NotAuthenticatedLocalDbException() : this("No user authenticated") { }

		public NotAuthenticatedLocalDbException(string message, Exception? innerException = null) : base(message, innerException) { }

		private NotAuthenticatedLocalDbException(SerializationInfo info, StreamingContext context) : base(info, context) { }

	}

}
