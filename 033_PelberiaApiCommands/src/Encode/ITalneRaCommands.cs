using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Encode.TalneRa;

namespace Pelberia.Api.Commands.Encode
{
    /// <summary>
    /// Sends clip information for the TalneRa feature.
    /// </summary>
    public interface ITalneRaCommands
    {
        /// <summary>
        /// Updates the stored details of one clip.
        /// </summary>
        Task<Response> UpdateClipInfo(TalneRaClipInfo clipInfo);
    }
}
