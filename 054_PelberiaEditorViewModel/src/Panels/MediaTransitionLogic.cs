namespace Pelberia.Editor.ViewModel.Panels
{
    public static class MediaTransitionLogic
    {
        /// <summary>
        /// Determines whether MediaPlayerDefaultForwardRate should be set after a transition.
        /// It is set only when transitioning to reverse.
        /// </summary>
        /// <param name="isForward">True if transitioning to forward, false if transitioning to reverse.</param>
        /// <returns>True if the setter should be called; false otherwise.</returns>
        public static bool ShouldSetMediaPlayerDefaultForwardRate(bool isForward)
        {
            // Going forward needs no call. Only the switch to reverse makes the caller set the
            // default forward rate, so the later return to forward plays at that rate.
            return !isForward;
        }
    }
}
