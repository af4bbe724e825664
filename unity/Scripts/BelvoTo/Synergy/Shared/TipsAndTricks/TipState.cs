using System;
using System.Collections.Generic;
using Synergy.StateManager;

namespace BelvoTo.Synergy.Shared.TipsAndTricks
{
    /// <summary>The tips and tricks loaded from the backend.</summary>
    public class TipState : StateHolder<TipState>
    {
        public StateField<TipCollection> Tips = new StateField<TipCollection>(new TipCollection());
    }

    /// <summary>The tips list as the backend sends it.</summary>
    [Serializable]
    public class TipCollection
    {
        public List<Tip> tips = new List<Tip>();
    }
}
