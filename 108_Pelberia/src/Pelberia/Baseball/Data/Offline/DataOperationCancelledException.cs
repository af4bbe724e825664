/*
 * Defines the cancellation exception for data operations. NoLoggedInUser builds one whose token is
 * already cancelled and whose IsNoLoggedInUser flag is set, so callers can tell that cause apart
 * from other cancellations.
 */
using System;
using System.Runtime.Serialization;
using System.Threading;

namespace Pelberia.Baseball.Data.Offline
{
    [Serializable]
    public partial class DataOperationCancelledException : OperationCanceledException
    {
        protected DataOperationCancelledException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }

        public DataOperationCancelledException(string message)
            : base(message)
        {
        }

        public DataOperationCancelledException(string message, CancellationToken token)
            : base(message, token)
        {
        }

        /// <summary>
        /// Only this factory sets the flag, through the private setter. Instances built by the
        /// constructors keep it false.
        /// </summary>
        public static DataOperationCancelledException NoLoggedInUser() =>
            new DataOperationCancelledException("Cannot execute data operation because there is no logged-in user.", new CancellationToken(true)) { IsNoLoggedInUser = true };

        /// <summary>
        /// This data operation was cancelled because there is no logged in user.
        /// </summary>
        public bool IsNoLoggedInUser { get; private set; }
    }
}
