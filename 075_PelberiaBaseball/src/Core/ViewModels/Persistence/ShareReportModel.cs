/*
 * Plain data holder with no logic, grouping the current user, the saved reports and the users with
 * the chosen sort column and direction.
 */
using System.Collections.Generic;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Common;

namespace Pelberia.Baseball.Core.ViewModels.Persistence;

public class ShareReportModel
{
	public User CurrentUser { get; set; }
	public IEnumerable<Report> SavedReports { get; set; }
	public IEnumerable<User> Users { get; set; }
	public SavedReportsColumns OrderByColumn { get; set; }
	public SortOrder SortOrder { get; set; }
}
