using System.Threading.Tasks;

namespace Pelberia.Common
{
    /// <summary>
    /// The logout proceeds only if the returned task yields true.
    /// </summary>
    public interface ISupportConfirmationOnLogout
    {
        /// <summary>
        /// Should return true if logout is confirmed and false if canceled
        /// </summary>
        Task<bool> ConfirmLogout();
    }
}
