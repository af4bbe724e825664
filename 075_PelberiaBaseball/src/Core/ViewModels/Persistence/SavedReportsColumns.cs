/*
 * Names the saved-reports columns. None is the zero value, so default(SavedReportsColumns) is
 * None.
 */
namespace Pelberia.Baseball.Core.ViewModels.Persistence;

public enum SavedReportsColumns
{
    None,
    ModifiedOn,
    ReportName,
    UserName,
    Source
}
