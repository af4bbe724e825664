using System;

namespace Pelberia.Baseball.Controls;

/// <summary>
/// What a <see cref="PitchResultControlEx"/> draws over its field: which runners, runs and end
/// points of the pitch or at-bat it shows.
/// </summary>
public enum PitchDisplayType
{
    RunsAndEndPlayersOnBase,
    EndPlayersOnBase,
    StartPlayersOnBase,
    BaseRunning,
    StartPlayersOnBaseAndEndPoints,
    AtBatStartPlayersOnBaseAndEndPoints,
    PickOff,
    Ball,
    Contact,
    Ghosted,
    Hidden
}

/// <summary>
/// The background of a <see cref="PitchResultControlEx"/>. The first two values index the
/// control's background shapes (the field drawing, the simple diamond); the others draw no shape.
/// </summary>
public enum PitchResultBackgroundType
{
    Field,
    Default,
    Color,
    Transparent
}

/// <summary>
/// The state of one base in a <see cref="PitchResultControlEx"/> (runs from, to or failing there,
/// and its focus), or which bases a play reached (First to Home and their combinations).
/// </summary>
[Flags]
public enum PitchResultBaseState
{
    None = 0,
    RunFrom = 1,
    RunTo = 1 << 1,
    RunFailed = 1 << 2,
    BaseFocus = 1 << 3,
    OnFocus = 1 << 4,
    OutFocus = 1 << 5,
    Empty = 1 << 6,
    First = 1 << 7,
    Second = 1 << 8,
    Third = 1 << 9,
    Home = 1 << 10,
    FirstSecond = First | Second,
    FirstThird = First | Third,
    FirstHome = First | Home,
    SecondThird = Second | Third,
    SecondHome = Second | Home,
    ThirdHome = Third | Home,
    FirstSecondThird = First | Second | Third,
    FirstSecondHome = First | Second | Home,
    FirstThirdHome = First | Third | Home,
    SecondThirdHome = Second | Third | Home,
    FirstSecondThirdHome = First | Second | Third | Home
}
