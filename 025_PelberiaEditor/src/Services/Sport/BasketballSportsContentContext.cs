/*
 * Carries a basketball game from one clip of a live edit onto the other clips. Setup must run
 * first: it stores the game of the first clip that has one, but only for live-production edits or
 * auto-production edits of a live game. Enrich then fills a clip's missing Game and GameDate from
 * that stored game.
 */
using Pelberia.Data;
using Pelberia.Editor.Data.Model;
using Pelberia.Editor.Infrastructure.Extensions;
using LanvaLix.Editor;
using LanvaLix.Sport;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Editor.Services.Sport
{
    /// <inheritdoc/>
    public class BasketballSportsContentContext : GenericSportsContentContext
    {
        /// <summary>
        /// Stays null until Setup finds a game, and while it is null Enrich leaves every clip
        /// unchanged.
        /// </summary>
        private GameRef _game;

        public BasketballSportsContentContext() : base("Basketball")
        {
        }

        /// <inheritdoc/>
        public override void Enrich(CustomerClipState clip)
        {
            var customerClip = clip.Data.CustomerClip;
            if (_game != null)
            {
                if (customerClip.Game == null)
                {
                    customerClip.Game = _game;
                }
                if (customerClip.GameDate == default)
                {
                    customerClip.GameDate = _game.Date;
                }
            }
        }

        /// <inheritdoc/>
        public override void Setup(CustomerEditState edit, IEnumerable<CustomerClipState> clips)
        {
            if (edit.Data.EditType == EditType.LiveProduction ||
                (edit.Data.EditType == EditType.AutoProduction && edit.GetIsLiveGame()))
            {
                _game = clips.Where(c => c.Data?.CustomerClip?.Game != null).Select(c => c.Data.CustomerClip.Game).FirstOrDefault();
            }
        }
    }
}
