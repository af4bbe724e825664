namespace LanvaLix.Baseball.Consolidated.Source;

/// <summary>
/// Values follow base order, so Batting 0 to Home 4. Off = 5 means the runner has left the bases.
/// </summary>
public enum RunnerLocation
{
    Batting = 0,
    FirstBase = 1,
    SecondBase = 2,
    ThirdBase = 3,
    Home = 4,
    Off = 5,
    AtBat = Batting,
    First = FirstBase,
    Second = SecondBase,
    Third = ThirdBase,

    // Where a runner ended up in the field, named by the game builders of 077.
    InfieldGround = 6,
    InfieldFairFlies = 7,
    OutfieldGround = 8,
    OutfieldFairFlies = 9
}
