
/*
 * Sets an event's pitching and batting hands from the players' last recorded hands, falling back
 * to their default hands.
 */
namespace Pelberia.Baseball.Model.Games
{
    public static class HandsExtensions
    {
        internal static void UpdateHands(this IHandsEvent @this) {
            var hand = @this.GetLastBatterHand();
            var defHand = @this.BatterDefaultHand != Hand.Either ? @this.BatterDefaultHand : hand;
            if (hand == Hand.Either)
                hand = defHand;
            // With a switch pitcher, two switch players both get Right; otherwise the pitcher
            // throws with the inverse of the batter's hand.
            if (@this.PitcherDefaultHand == Hand.Switch) {
                if (defHand == Hand.Switch) {
                    @this.SetPitchHand(Hand.Right);
                    @this.SetBatHand(Hand.Right);
                } else {
                    var pitHand = hand.Invert();
                    @this.SetPitchHand(pitHand);
                    @this.SetBatHand(hand);
                }
            } else {
                var pitHand = @this.GetLastPitcherHand();
                if (pitHand == Hand.Either || pitHand == Hand.Switch) pitHand = @this.PitcherDefaultHand;
                @this.SetPitchHand(pitHand);
                // A switch batter takes the side opposite the pitcher's hand.
                @this.SetBatHand(defHand == Hand.Switch ? pitHand.Invert() : hand);
            }
        }
    }
}
