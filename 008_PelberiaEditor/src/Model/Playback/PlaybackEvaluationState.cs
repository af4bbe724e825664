/*
 * Names the two stages of choosing and setting up a playback provider.
 */
namespace Pelberia.Editor.Model.Playback;

public enum PlaybackEvaluationState
{
    EvaluatingProvider,
    ProviderSetup
}
