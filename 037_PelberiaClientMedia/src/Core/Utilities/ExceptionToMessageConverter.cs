/*
 * Turns HTTP status codes, WebException statuses and SocketException error codes into display
 * strings. Each public extension takes an onlyCode flag. When it is false, the result joins a
 * fixed English sentence for the value with a bracketed tag built by FormatError. When it is true,
 * the result is the tag alone. The sentence comes from a private lookup that falls back to
 * "Other." for any value it does not list. The tag always carries the numeric enum value, so
 * unlisted codes can still be identified.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace Pelberia.Client.Media.Core.Utilities
{
	/// <summary>
	/// Holds no fields, and every method derives its string from its argument alone.
	/// </summary>
	public static class ExceptionToMessageConverter
	{
		/// <summary>
		/// Casts the enum to int so the tag shows the raw socket code; for example,
		/// ConnectionRefused becomes [Socket Error Code:10061].
		/// </summary>
		private static string FormatSocketErrorCode(SocketError error)
		{
			return FormatError("Socket Error Code", ((int)error).ToString());
		}

		/// <summary>
		/// A null status produces the literal "unknown" in place of a number, while NotFound gives
		/// [HTTP Status Code:404].
		/// </summary>
		private static string FormatHttpStatusCode(HttpStatusCode? statusCode)
		{
			return FormatError("HTTP Status Code", statusCode.HasValue ? ((int)statusCode.Value).ToString() : "unknown");
		}

		/// <summary>
		/// Writes the WebExceptionStatus as its integer value rather than its name.
		/// </summary>
		private static string FormatWebExceptionStatus(WebExceptionStatus status)
		{
			return FormatError("Web Exception Status", ((int)status).ToString());
		}

		/// <summary>
		/// Shared tag layout for all three kinds: the title and value are joined by a colon with no
		/// space and wrapped in square brackets.
		/// </summary>
		private static string FormatError(string title, string error)
		{
			return $"[{title}:{error}]";
		}

		/// <summary>
		/// For NotFound with onlyCode false, the result is "The server cannot find the requested
		/// resource. [HTTP Status Code:404]". For null it is "Unknown error [HTTP Status
		/// Code:unknown]".
		/// </summary>
		public static string GetHumanReadableHttpStatus(this HttpStatusCode? httpStatusCode, bool onlyCode)
		{
			if (!onlyCode)
			{
				return GetHumanReadableHttpStatusCodeMessage(httpStatusCode) + " " + FormatHttpStatusCode(httpStatusCode);
			}
			else
			{
				return FormatHttpStatusCode(httpStatusCode) ?? "";
			}
		}

		/// <summary>
		/// Checks the listed statuses one by one. Comparing a null nullable to a value yields
		/// false, so null passes every equality test and reaches the HasValue check near the end.
		/// </summary>
		private static string GetHumanReadableHttpStatusCodeMessage(this HttpStatusCode? httpStatusCode)
		{
			if (httpStatusCode == HttpStatusCode.BadRequest)
				return "Server cannot process the request.";
			if (httpStatusCode == HttpStatusCode.Unauthorized)
				return "Not authorized.";
			if (httpStatusCode == HttpStatusCode.Forbidden)
				return "Forbidden.";
			if (httpStatusCode == HttpStatusCode.NotFound)
				return "The server cannot find the requested resource.";
			if (httpStatusCode == HttpStatusCode.ProxyAuthenticationRequired)
				return "Not authorized (proxy).";
			if (httpStatusCode == HttpStatusCode.RequestTimeout)
				return "Request timed out.";
			if (httpStatusCode == HttpStatusCode.PreconditionFailed)
				return "Precondition failed.";
			if (httpStatusCode == HttpStatusCode.RequestUriTooLong)
				return "URI too long.";
			if (httpStatusCode == HttpStatusCode.UnsupportedMediaType)
				return "Media format of the requested data is not supported by the server.";
			if (httpStatusCode == HttpStatusCode.InternalServerError)
				return "Server has encountered a error.";
			if (httpStatusCode == HttpStatusCode.BadGateway)
				return "Gateway server got an invalid response.";
			if (httpStatusCode == HttpStatusCode.ServiceUnavailable)
				return "The server is not ready to handle the request. Common causes are a server that is down for maintenance or that is overloaded.";
			if (httpStatusCode == HttpStatusCode.GatewayTimeout)
				return "Gateway server cannot get a response in time.";
			if (httpStatusCode == HttpStatusCode.MisdirectedRequest)
				return "The request was directed at a server that is not able to produce a response.";
			if (httpStatusCode == HttpStatusCode.UnprocessableEntity)
				return "Unprocessable entity.";
			// Null and unlisted codes both arrive here unmatched, and this test separates them:
			// null reads "Unknown error", while values such as 200 go on to "Other.".
			if (!httpStatusCode.HasValue)
				return "Unknown error";
			// Reached only by non-null statuses without an entry above, such as OK (200) or
			// Conflict (409).
			return "Other.";
		}

		/// <summary>
		/// Reads webException.Status directly, so a null exception throws NullReferenceException.
		/// With onlyCode false, one space separates the sentence from the [Web Exception Status:n]
		/// tag.
		/// </summary>
		public static string GetHumanReadableWebException(this WebException webException, bool onlyCode)
		{
			if (!onlyCode)
			{
				return GetHumanReadableWebExceptionStatusMessage(webException) + " " + FormatWebExceptionStatus(webException.Status);
			}
			else
			{
				return FormatWebExceptionStatus(webException.Status) ?? "";
			}
		}

		/// <summary>
		/// Like the other lookups, this returns only the sentence; the public caller appends the
		/// numeric tag.
		/// </summary>
		private static string GetHumanReadableWebExceptionStatusMessage(this WebException webException)
		{
			// Any status without a case lands in the default branch and reads "Other.".
			switch (webException.Status)
			{
				case WebExceptionStatus.ConnectFailure:
					return "The remote service point could not be contacted. Check your network connection.";
				case WebExceptionStatus.NameResolutionFailure:
					return "The name resolver service could not resolve the host name. Check your network connection.";
				case WebExceptionStatus.ConnectionClosed:
					return "The connection was prematurely closed.";
				case WebExceptionStatus.TrustFailure:
					return "A server certificate could not be validated.";
				case WebExceptionStatus.RequestProhibitedByProxy:
					return "This request was not permitted by the proxy.";
				case WebExceptionStatus.SecureChannelFailure:
					return "An error occurred while establishing a connection using SSL.";
				case WebExceptionStatus.ProxyNameResolutionFailure:
					return "The name resolver service could not resolve the proxy host name.";
				case WebExceptionStatus.CacheEntryNotFound:
					return "he specified cache entry was not found.";
				case WebExceptionStatus.KeepAliveFailure:
					return "The connection for a request that specifies the Keep-alive header was closed unexpectedly.";
				case WebExceptionStatus.MessageLengthLimitExceeded:
					return "A message was received that exceeded the specified limit when sending a request or receiving a response from the server.";
				case WebExceptionStatus.Pending:
					return "An internal asynchronous request is pending.";
				case WebExceptionStatus.PipelineFailure:
					return "The request was a pipelined request and the connection was closed before the response was received.";
				// ProtocolError is reported generically here; this method does not inspect the
				// HTTP status behind it.
				case WebExceptionStatus.ProtocolError:
					return "Protocol Error.";
				case WebExceptionStatus.ReceiveFailure:
					return "A complete response was not received from the remote server.";
				case WebExceptionStatus.RequestCanceled:
					return "The request was canceled.";
				case WebExceptionStatus.RequestProhibitedByCachePolicy:
					return "The request was not permitted by the cache policy.";
				case WebExceptionStatus.SendFailure:
					return "A complete request could not be sent to the remote server.";
				case WebExceptionStatus.ServerProtocolViolation:
					return "The server response was not a valid HTTP response.";
				case WebExceptionStatus.Timeout:
					return "No response was received during the time-out period for a request.";
				case WebExceptionStatus.UnknownError:
					return "An exception of unknown type has occurred.";
				// Success is listed as well, so a WebException carrying Success still gets a
				// sentence rather than "Other.".
				case WebExceptionStatus.Success:
					return "No error was encountered.";
				default:
					return "Other.";
			}
		}

		/// <summary>
		/// Uses SocketException.SocketErrorCode, not the native error number, for both the sentence
		/// and the tag. With onlyCode true it returns just the tag, such as [Socket Error
		/// Code:10060] for TimedOut.
		/// </summary>
		public static string GetHumanReadableSocketErrorCode(this SocketException socketException, bool onlyCode)
		{
			if (!onlyCode)
			{
				// With TimedOut, the result is "The connection attempt timed out, or the connected
				// host has failed to respond. [Socket Error Code:10060]".
				return GetHumanReadableSocketErrorMessage(socketException) + " " + FormatSocketErrorCode(socketException.SocketErrorCode);
			}
			else
			{
				return FormatSocketErrorCode(socketException.SocketErrorCode) ?? "";
			}
		}

		private static string GetHumanReadableSocketErrorMessage(this SocketException socketException)
		{
			// The code is read once and compared against each listed SocketError value in turn,
			// and the first match decides the sentence.
			SocketError code = socketException.SocketErrorCode;

			// SocketError.SocketError is the generic failure value, distinct from the unlisted
			// codes that fall through to "Other." at the end.
			if (code == SocketError.SocketError)
				return "An unspecified Socket error has occurred.";
			// Success is covered too, so an exception reporting Success reads "The Socket
			// operation succeeded." rather than "Other.".
			if (code == SocketError.Success)
				return "The Socket operation succeeded.";
			if (code == SocketError.OperationAborted)
				return "The overlapped operation was aborted due to the closure of the Socket.";
			if (code == SocketError.IOPending)
				return "The application has initiated an overlapped operation that cannot be completed immediately.";
			if (code == SocketError.Interrupted)
				return "A blocking Socket call was canceled.";
			if (code == SocketError.AccessDenied)
				return "An attempt was made to access a Socket in a way that is forbidden by its access permissions.";
			if (code == SocketError.Fault)
				return "An invalid pointer address was detected by the underlying socket provider.";
			if (code == SocketError.InvalidArgument)
				return "An invalid argument was supplied to a Socket member.";
			if (code == SocketError.TooManyOpenSockets)
				return "There are too many open sockets in the underlying socket provider.";
			if (code == SocketError.WouldBlock)
				return "An operation on a nonblocking socket cannot be completed immediately.";
			if (code == SocketError.InProgress)
				return "A blocking operation is in progress.";
			if (code == SocketError.AlreadyInProgress)
				return "The nonblocking Socket already has an operation in progress.";
			if (code == SocketError.NotSocket)
				return "A Socket operation was attempted on a non-socket.";
			if (code == SocketError.DestinationAddressRequired)
				return "A required address was omitted from an operation on a Socket.";
			if (code == SocketError.MessageSize)
				return "The datagram is too long.";
			if (code == SocketError.ProtocolType)
				return "The protocol type is incorrect for this Socket.";
			if (code == SocketError.ProtocolOption)
				return "An unknown, invalid, or unsupported option or level was used with a Socket.";
			if (code == SocketError.ProtocolNotSupported)
				return "The protocol is not implemented or has not been configured.";
			if (code == SocketError.SocketNotSupported)
				return "The support for the specified socket type does not exist in this address family.";
			if (code == SocketError.OperationNotSupported)
				return "The address family is not supported by the protocol family.";
			if (code == SocketError.ProtocolFamilyNotSupported)
				return "The protocol family is not implemented or has not been configured.";
			if (code == SocketError.AddressFamilyNotSupported)
				return "The address family specified is not supported. This error is returned if the IPv6 address family was specified and the IPv6 stack is not installed on the local machine. This error is returned if the IPv4 address family was specified and the IPv4 stack is not installed on the local machine.";
			if (code == SocketError.AddressAlreadyInUse)
				return "Only one use of an address is normally permitted.";
			if (code == SocketError.AddressNotAvailable)
				return "The selected IP address is not valid in this context.";
			if (code == SocketError.NetworkDown)
				return "The network is not available.";
			if (code == SocketError.NetworkUnreachable)
				return "No route to the remote host exists.";
			if (code == SocketError.NetworkReset)
				return "The application tried to set KeepAlive on a connection that has already timed out.";
			if (code == SocketError.ConnectionAborted)
				return "The connection was aborted by .NET or the underlying socket provider.";
			if (code == SocketError.ConnectionReset)
				return "The connection was reset by the remote peer.";
			if (code == SocketError.NoBufferSpaceAvailable)
				return "No free buffer space is available for a Socket operation.";
			if (code == SocketError.IsConnected)
				return "The Socket is already connected.";
			if (code == SocketError.NotConnected)
				return "The application tried to send or receive data, and the Socket is not connected.";
			if (code == SocketError.Shutdown)
				return "A request to send or receive data was disallowed because the Socket has already been closed.";
			if (code == SocketError.TimedOut)
				return "The connection attempt timed out, or the connected host has failed to respond.";
			if (code == SocketError.ConnectionRefused)
				return "The remote host is actively refusing a connection.";
			if (code == SocketError.HostDown)
				return "The operation failed because the remote host is down.";
			if (code == SocketError.HostUnreachable)
				return "There is no network route to the specified host.";
			if (code == SocketError.ProcessLimit)
				return "Too many processes are using the underlying socket provider.";
			if (code == SocketError.SystemNotReady)
				return "The network subsystem is unavailable.";
			if (code == SocketError.VersionNotSupported)
				return "The version of the underlying socket provider is out of range.";
			if (code == SocketError.NotInitialized)
				return "The underlying socket provider has not been initialized.";
			if (code == SocketError.Disconnecting)
				return "A graceful shutdown is in progress.";
			if (code == SocketError.TypeNotFound)
				return "The specified class was not found.";
			if (code == SocketError.HostNotFound)
				return "No such host is known. The name is not an official host name or alias.";
			if (code == SocketError.TryAgain)
				return "The name of the host could not be resolved. Try again later.";
			if (code == SocketError.NoRecovery)
				return "The error is unrecoverable or the requested database cannot be located.";
			if (code == SocketError.NoData)
				return "The requested name or IP address was not found on the name server.";
			// Reached by every SocketError value not compared above, so the tag appended by the
			// caller is the only way to tell such codes apart.
			return "Other.";
		}
	}
}
