using System.Collections.Generic;
using System.Linq;

namespace LanvaLix.Operations.LoggerTraining
{
	/// <summary>
	/// Wrapper around <see cref="ItemComparisonResult"/>
	/// </summary>
	public class GroupComparisonItem
	{
		/// <summary>
		/// Sum of matched properties including Items and inner groups.
		/// </summary>
		public int TotalMatched => (Items?.Count(x => x.IsMatched) ?? 0) +
		                           (SubGroups?.Count > 0 ? SubGroups.Select(x => x.TotalMatched).Sum() : 0);
		
		/// <summary>
		/// Sum of missed properties including Items and inner groups.
		/// </summary>
		public int TotalMissed => (Items?.Count(x => !x.IsMatched) ?? 0) +
		                          (SubGroups?.Count > 0 ? SubGroups.Select(x => x.TotalMissed).Sum() : 0);
		
		/// <summary>
		/// Sum of all properties including Items and inner groups.
		/// </summary>
		public int Total => TotalMatched + TotalMissed;
		
		/// <summary>
		/// Reference event name
		/// </summary>
		public string ReferenceName { get; set; }
		
		/// <summary>
		/// Name of event compared to reference event
		/// </summary>
		public string ComparingName { get; set; }
		
		/// <summary>
		/// A reference to an external system object
		/// </summary>
		public string ReferenceId { get; set; }
		
		/// <summary>
		/// A reference to an external system object
		/// </summary>
		public string ComparingId { get; set; }
		
		/// <summary>
		/// Order of this group in parent group.
		/// </summary>
		public int Order { get; set; }
		
		/// <summary>
		/// Order to sub group
		/// </summary>
		public int SubOrder { get; set; }

		/// <summary>
		/// False if some property was skipped in graded event
		/// </summary>
		public bool IsMissingItems { get; set; }
		
		/// <summary>
		/// Not null for asset linked to the reference event.
		/// Used to build view URL for source Annotation Event.
		/// </summary>
		public string SourceAssetId { get; set; }
		
		/// <summary>
		/// Asset Start in source event, zero for target asset. 
		/// </summary>
		public ulong SourceAssetStart { get; set; }
		
		/// <summary>
		/// Asset duration in source event, zero for target asset.
		/// </summary>
		public ulong SourceAssetDuration { get; set; }

		/// <summary>
		/// Not null for asset linked to the comparing event.
		/// Used to build view URL for target Annotation Event.
		/// </summary>
		public string TargetAssetId { get; set; }

		/// <summary>
		///  Asset Start in target event, zero for source asset.
		/// </summary>
		public ulong TargetAssetStart { get; set; }
		
		/// <summary>
		/// Asset duration in target event, zero for source asset. 
		/// </summary>
		public ulong TargetAssetDuration { get; set; }
		
		/// <summary>
		/// Group Comparison items
		/// </summary>
		public IList<ItemComparisonResult> Items { get; set; }

		/// <summary>
		/// Nested groups.
		/// </summary>
		public IList<GroupComparisonItem> SubGroups { get; set; }
	}
}
