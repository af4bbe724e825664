/*
 * Reads clips by clip id, clip states by edit or invite id, and slide bytes by image Guid, all
 * asynchronously and cancellable.
 */
using LanvaLix.Editor;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Data.Queries
{
	public interface IDataClipsProvider
	{
		Task<CustomerClip> GetClip(string clipId, CancellationToken cancellation = default);

		Task<IEnumerable<CustomerClipState>> GetClips(string editId, CancellationToken cancellation = default);

		Task<IEnumerable<CustomerClipState>> GetInvitationClips(string inviteId, CancellationToken cancellation = default);

		Task<byte[]> GetSlide(Guid imageId, CancellationToken cancellation = default);

		/// <summary>
		/// These default members throw NotImplementedException unless an implementing type defines
		/// Local and Remote itself.
		/// </summary>
		IDataClipsProvider Local => throw new System.NotImplementedException();
		IDataClipsProvider Remote => throw new System.NotImplementedException();
	}
}
