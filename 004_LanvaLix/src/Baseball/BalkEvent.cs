/*
 * Baseball event record that implements the event, temporal, video, asset, on-base, Mongo id,
 * scoring and angle interfaces through plain auto-properties. These hold a description and
 * numbering, duration and UTC time, asset and angle lists, the runner on each base, both team run
 * totals and a camera-angle modifier.
 */
using System;
using LanvaLix.Assets;
using LanvaLix.Sport;

namespace LanvaLix.Baseball
{
	public class BalkEvent : Leaf, IVideoEvent, IEvent, ITemporal, IEventAssets, IOnbaseConfiguration, IMongoId, IVideoContainer, IScoringEvent, IAngleContainer
	{
		public string Description { get; set; }
		public int EventNum { get; set; }
		public int Index { get; set; }
		public int Duration { get; set; }
		public DateTime Utc { get; set; }
		public System.Collections.Generic.List<EventAsset> Assets { get; set; }
		public BaseballEventPlayer On1B { get; set; }
		public BaseballEventPlayer On2B { get; set; }
		public BaseballEventPlayer On3B { get; set; }
		public string MongoId { get; set; }
		public System.Collections.Generic.List<VideoAngle> Angles { get; set; }
		/// <summary>
		/// EventType has no setter and returns a fixed string, so it is the same on every instance
		/// and deserialization cannot change it.
		/// </summary>
		public string EventType => "WalkEvent";
		public int HomeTeamRuns { get; set; }
		public int AwayTeamRuns { get; set; }
		public EventVideoCameraAngle VideoCameraAngleModifier { get; set; }
	}
}
