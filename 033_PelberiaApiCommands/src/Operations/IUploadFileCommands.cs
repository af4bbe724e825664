/*
 * Declares upload file lookup and an angle update, all keyed by numeric ids.
 */
using LanvaLix.Operations;
using System.Threading.Tasks;

namespace Pelberia.Api.Commands.Operations;

public interface IUploadFileCommands
{
    /// <summary>
    /// Each filter is optional; uploadStatus takes an array of numeric status values.
    /// </summary>
    Task<UploadFile[]> Search(
        uint? gameId = null,
        uint? uploadJobId = null,
        uint? uploadFileId = null,
        uint[] uploadStatus = null);

    /// <summary>
    /// Returns a plain Task, so no Response comes back.
    /// </summary>
    Task UpdateUploadFileUploadAngle(uint uploadFileId, uint uploadAngle);
}
