/*
 * One object carries the pitcher, batter and catcher advanced tags of a single at-bat event.
 * Pitcher, Batter and Catcher each return this same instance through a narrower interface, so a
 * value set through one view is seen through all of them. The event is fixed at construction, and
 * the nullable fields allow an unset state besides a value.
 */
namespace Pelberia.Baseball.Model.Games
{
    internal sealed class AtBatEventAdvancedTags : IPitcherAdvancedTags, IReadOnlyPitcherAdvancedTags,
        IBatterAdvancedTags, IReadOnlyBatterAdvancedTags, ICatcherAdvancedTags, IReadOnlyCatcherAdvancedTags,
        IAdvancedTags
    {
        internal AtBatEventAdvancedTags(IAtBatEvent atBatEvent)
        {
            Event = atBatEvent;
        }
        
        public IAtBatEvent Event { get; }

        public ArmReleaseAngle ArmReleaseAngle { get; set; }
        public MoundPosition MoundPosition { get; set; }
        public PitchDelivery? PitchDelivery { get; set; }
        public PitcherLegKick PitcherLegKick { get; set; }
        public BatterHandsPosition BatterHandsPosition { get; set; }
        public BatterLegKick BatterLegKick { get; set; }
        public bool? Stride { get; set; }
        public bool? Blocks { get; set; }
        public bool? Throws { get; set; }
        public IPitcherAdvancedTags Pitcher => this;
        public IBatterAdvancedTags Batter => this;
        public ICatcherAdvancedTags Catcher => this;
    }
}
