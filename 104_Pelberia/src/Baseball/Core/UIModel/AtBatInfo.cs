/*
 * Bundles a set of at-bats with the selected at-bat and selected pitch, as plain properties that
 * raise no change notifications.
 */
using System.Collections.Generic;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;

namespace Pelberia.Baseball.Core.UIModel
{
    public class AtBatInfo
    {
        public IEnumerable<IMultiGameAtBat> AtBats { get; set; }
        public IMultiGameAtBat SelectedAtBat { get; set; }
        public IReadOnlyAtBatVideoEvent SelectedPitch { get; set; }
    }
}
