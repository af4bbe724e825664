/*
 * Pairs a new ApplicationState with the reason for the change.
 */
namespace Pelberia.Baseball.App;

public record ApplicationStateChange(ApplicationState New, ApplicationStateChangeReason Reason)
{
    public static ApplicationStateChange Empty => new(ApplicationState.Empty, ApplicationStateChangeReason.None);

    public override string ToString() => $"{New} because of {Reason}";
}
