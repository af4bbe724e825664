namespace Pelberia.Client.CowboyRemote.Interfaces
{
    /// <summary>
    /// Members take implicit values from 0 in declaration order, so inserting or reordering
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
        Up,
        Down,
        Left,
        Right,
        Select,
        Eject,
        Stop,
        Skip,
        Back,
        Sleep,
        Power,
        NumberPound,
        NumberPress,
        Pause,
        Export,
        Cut,
        SlowPlay,
        ForwardOne,
        BackOne,
        PrintOff,
        One,
        Two,
        Envelope,
        Record,
        VolumeUp,
        VolumeDown,
        Mute,
     }
}
