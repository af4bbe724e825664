namespace Pelberia.Baseball.Core.Services.DataProvider.Reporting.PickoffAttempt;

/// <summary>
/// The "pickofftype" codes of the pickoff events that the report's expressions select: per base,
/// attempts are 3, 6 and 9, outs 2, 5 and 8, errors 4, 7 and 10 (the codes the pickoff attempts
/// filter uses).
/// </summary>
internal static class PitchOutcome
{
    public const int PickoffAttempt1stBase = 3;
    public const int PickoffAttempt2ndBase = 6;
    public const int PickoffAttempt3rdBase = 9;

    public const int PickOffCaughtStealing1stBase = 2;
    public const int PickOffCaughtStealing2ndBase = 5;
    public const int PickOffCaughtStealing3rdBase = 8;

    public const int PickOffAttemptPickedOffError1stBase = 4;
    public const int PickOffAttemptPickedOffError2ndBase = 7;
    public const int PickOffAttemptPickedOffError3rdBase = 10;
}
