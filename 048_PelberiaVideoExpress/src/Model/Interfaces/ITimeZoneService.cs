using System;
using System.Collections.ObjectModel;

namespace Pelberia.VideoExpress.Model.Interfaces
{
	/// <summary>
	/// Exposes Timezone operations.
	/// </summary>
	public interface ITimeZoneService
	{
		/// <summary>
		/// Occurs when display timezone changes.
		/// </summary>
		event EventHandler<TimeZoneInfo> DisplayTimeZoneChanged;

		/// <summary>
		/// Gets the list of all available timezones.
		/// </summary>
		ReadOnlyCollection<TimeZoneInfo> TimeZones { get; }

		/// <summary>
		/// Gets or sets the user's preffered timezone.
		/// </summary>
		TimeZoneInfo DisplayTimeZone { get; set; }
	}
}
