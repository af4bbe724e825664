/*
 * Chooses whether adding or removing a user applies to one report or to all reports.
 */
namespace Pelberia.Baseball.Core.ViewModels.Persistence;

public enum AddRemoveUserToReportOptions
{
    SingleReport,
    AllReports
}
