/*
 * Names the kind of pitch-level event, from a pitch to a balk or pickoff; None is 0.
 */
namespace Pelberia.Baseball.Model.Games
{
    public enum PitchEventType
    {
        None,
        Pitch,
        PickOffAttempt,
        PickOff,
        PickOffError,
        Balk,
        IntentionalWalk,
        RunnerLeftEarly
    }
}
