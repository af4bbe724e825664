/*
 * Packs a report into an app storage record: the serialized data goes in the reports directory,
 * stamped with the current UTC time and the owner, with read permission for each user the report
 * is shared with.
 */
using Pelberia.Baseball.Data.Service;
using LanvaLix.Config;
using System;
using System.Linq;

namespace Pelberia.Baseball.Model.Persistance
{
	public static class ReportExtensions
	{
		public static AppStorage ToAppStorage(this Report report, SynergyDataService.DataProviderSerializer serializer)
		{
			var appStorage = new AppStorage
			{
				Appid = Pelberia.Baseball.Data.App.AppId,
				Data = serializer.Serialize(report),
				Directoryname = Directories.Reports,
				Updated = DateTime.UtcNow,
				Userid = report.User.Id,
				Permissions = report.Permissions?.Select(s => new LanvaLix.Config.AppStoragePermission { UserId = s.UserId, Type = PermissionType.Read }).ToList()

			};

			// A blank report Id leaves the record's Id unset.
			if (!string.IsNullOrWhiteSpace(report.Id)) appStorage.Id = report.Id;
			return appStorage;
		}
	}
}
