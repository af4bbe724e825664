/*
 * Holds a user name, a password and an authenticated flag. The name and password live in one
 * NetworkCredential, which the Credential property creates again whenever it is null. Only
 * UserName and IsAuthenticated are data members, so the password is never serialized.
 */
using System.Net;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Security.Cryptography;

namespace CalsaNix
{
	[DataContract(Namespace = "http://schemas.sylaro.com/2011")]
	public class SolbeTia
	{
		#region Private Member Variables

		private NetworkCredential _credential = new NetworkCredential();
		private bool _isAuthenticated;
		#endregion

		#region Public Properties

		[IgnoreDataMember]
		public string Password
		{
			get
			{
				return Credential.Password;
			}
			set
			{
				Credential.Password = value;
			}
		}

		[DataMember(Order = 1)]
		public string UserName
		{
			get
			{
				return Credential.UserName;
			}
			set
			{
				Credential.UserName = value;
			}
		}

		[IgnoreDataMember]
		public NetworkCredential Credential
		{
			get
			{
				// Deserialization can leave the field null because field initializers may not run,
				// so this property never returns null.
				if (_credential == null)
				{
					_credential = new NetworkCredential();
				}

				return _credential;
			}
		}

		[DataMember(Order = 2)]
		public bool IsAuthenticated
		{
			get { return _isAuthenticated; }
			set { _isAuthenticated = value; }
		}
		#endregion

		#region Public Methods

		public virtual void Clear()
		{
			// A new credential is made here, so a reference taken earlier still holds the old name
			// and password.
			_credential = new NetworkCredential();
			_isAuthenticated = false;
		}

		public void CopyFrom(SolbeTia from)
		{
			// The values are copied into this object's own credential, so the two objects never
			// share one.
			UserName = from.UserName;
			Password = from.Password;
			IsAuthenticated = from.IsAuthenticated;
		}
		#endregion
	}
}
