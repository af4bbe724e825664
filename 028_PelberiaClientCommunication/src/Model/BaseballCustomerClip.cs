/*
 * Concrete baseball clip with no members of its own beyond the shared baseball event fields.
 */
using LanvaLix.Sport;

namespace Pelberia.Client.Communication.Model
{
    public class BaseballCustomerClip : BaseballCustomerClipBase
    {
        public BaseballCustomerClip(string editId = null, GameRef game = null, string assetId = null) : base(editId, game, assetId)
        {
        }
    }
}
