/*
 * Telemetry name strings. Properties holds attribute keys for query description, dropping local
 * changes and store type. Activities.Data holds the activity names for query and command
 * execution.
 */
namespace Pelberia.Client.Data.Composition.Telemetry;

public static class Keys
{
	public static class Properties
	{
		public static readonly string QueryDescription = "query.description";
		public static readonly string CommandDropLocalChanges = "command.drop_local_changes";
		public static readonly string DataStoreType = "data.store.type";
	}

	public static class Activities
	{
		public static class Data
		{
			public static readonly string QueryOnline = "data.query.execute";
			public static readonly string CommandOnline = "data.command.execute";
		}
	}
}
