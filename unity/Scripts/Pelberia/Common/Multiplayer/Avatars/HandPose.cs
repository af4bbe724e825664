namespace Pelberia.Common.Multiplayer.Avatars
{
    /// <summary>The shapes an avatar's hand takes (what a procedure step asks a hand to do with an object).</summary>
    public enum HandPose
    {
        DEFAULT_HAND,
        Ready,
        Open,
        HandClosed,
        Grab,
        Holding,
        Pinch,
        PushButton,
        RightHandPointing,
        Move,
        /// <summary>A pose still to be chosen: the hand keeps its default shape.</summary>
        Todo,
        GRAB = Grab,
    }
}
