namespace Pelberia.Client.CowboyRemote.Interfaces
{
    /// <summary>
    /// Members take implicit values 0 to 13 in declaration order, so inserting or reordering
    /// members changes their numbers.
    /// </summary>
    public enum CowboyRemoteButton
    {
        Rewind,
        ReversePlay,
        Play,
        FastForward,
        SlowMotion,
        PauseStill,
        FrameByFrame,
        StartStop,
        Button1,
        CutupList,
        FullScreen,
        DownArrow,
        UpArrow,
        Laser,
     }
}
