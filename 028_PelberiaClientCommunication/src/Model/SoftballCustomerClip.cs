/*
 * Softball clip; it shares every field and key of the baseball base and adds none.
 */
using LanvaLix.Sport;

namespace Pelberia.Client.Communication.Model
{
    public class SoftballCustomerClip : BaseballCustomerClipBase
    {
        public SoftballCustomerClip(string editId = null, GameRef game = null, string assetId = null) : base(editId, game, assetId)
        {
        }
    }
}
