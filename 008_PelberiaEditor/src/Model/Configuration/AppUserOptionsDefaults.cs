/*
 * Holds the preset navigation operations that AppUserOptions copies into its button slots. The
 * sports set is obtained from BackForwardOperationMappings.GetBackForwardSecondsOperation for each
 * key, the same call the AppUserOptions constructor uses. The baseball set is spelled out with
 * explicit values. The instances are shared statics, so AppUserOptions clones them before
 * assigning.
 */
namespace Pelberia.Editor.Model.Configuration;

public static class AppUserOptionsDefaults
{
    public static readonly BackForwardOperation Button1NavigationOperationSportsDefault = BackForwardOperationMappings.GetBackForwardSecondsOperation(ActionKeys.BackForwardOperationA);
    public static readonly BackForwardOperation Button2NavigationOperationSportsDefault = BackForwardOperationMappings.GetBackForwardSecondsOperation(ActionKeys.BackForwardOperationB);
    public static readonly BackForwardOperation Button3NavigationOperationSportsDefault = BackForwardOperationMappings.GetBackForwardSecondsOperation(ActionKeys.BackForwardOperationC);
    public static readonly BackForwardOperation Button4NavigationOperationSportsDefault = BackForwardOperationMappings.GetBackForwardSecondsOperation(ActionKeys.BackForwardOperationD);

    /// <summary>
    /// Arguments are key, forward flag, amount and unit. Buttons A and B step backward by 3 seconds
    /// and 1 frame. Buttons C and D step forward by 1 frame and 3 seconds, so the set is symmetric
    /// around the current position.
    /// </summary>
    public static readonly BackForwardOperation Button1NavigationOperationBaseballDefault = new(
        ActionKeys.BackForwardOperationA,
        false,
        3,
        BackForwardUnit.Seconds);
    public static readonly BackForwardOperation Button2NavigationOperationBaseballDefault = new(
        ActionKeys.BackForwardOperationB,
        false,
        1,
        BackForwardUnit.Frames);
    public static readonly BackForwardOperation Button3NavigationOperationBaseballDefault = new(
        ActionKeys.BackForwardOperationC,
        true,
        1,
        BackForwardUnit.Frames);
    public static readonly BackForwardOperation Button4NavigationOperationBaseballDefault = new(
        ActionKeys.BackForwardOperationD,
        true,
        3,
        BackForwardUnit.Seconds);
}
