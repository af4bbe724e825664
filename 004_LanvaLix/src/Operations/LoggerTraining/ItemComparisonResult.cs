namespace LanvaLix.Operations.LoggerTraining
{
    /// <summary>
    /// Keeps one comparison result for a single property. ContainerGroupingKey is derived from two
    /// other properties and has no setter. Example: id "g1" and index 2 give "g1 | 2". A null
    /// ContainerGroupingId gives " | 2". ReferenceValue, ComparingValue and Metadata are dynamic,
    /// so no type checks are done on them at compile time.
    /// </summary>
    public class ItemComparisonResult
    {
        /// <summary>
        /// Container Key for game-by-game comparison
        /// </summary>
        public string ContainerGroupingKey => $"{ContainerGroupingId} | {ContainerGroupingIndex}";

        /// <summary>
        /// Property path in Reference event. Example: $[0].ThrowType
        /// First collection item is Team at Bat
        /// </summary>
        public string ReferencePath { get; set; }

        /// <summary>
        /// Property path in comparing event. Example: $[0].ThrowType
        /// First collection item is Team at Bat
        /// </summary>
        public string ComparingPath { get; set; }

        /// <summary>
        /// Flag that shows if property values match.
        /// </summary>
        public bool IsMatched { get; set; }

        /// <summary>
        /// Value in comparison source.
        /// </summary>
        public dynamic ReferenceValue { get; set; }

        /// <summary>
        /// Value in comparison target.
        /// </summary>
        public dynamic ComparingValue { get; set; }

        /// <summary>
        /// Container Group to which compared item belongs.
        /// Used in game-by-game comparison.
        /// Example Value: logger_training_LN_SB_00001001
        /// </summary>
        public string ContainerGroupingId { get; set; }

        /// <summary>
        /// Container group order.
        /// </summary>
        public int ContainerGroupingIndex { get; set; }
        
        /// <summary>
        /// False if value is missing in event description.
        /// </summary>
        public bool IsApplicable { get; set; }

        /// <summary>
        /// False if comparing value is missing in event and source has value 
        /// </summary>
        public bool IsMissing { get; set; }
        
        /// <summary>
        /// Comparison item severity value from 0 to 1.
        /// </summary>
        public float Tolerance { get; set; }
        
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
        /// Event item metadata. i.e. an object with Description value
        /// </summary>
        public dynamic Metadata { get; set; }

        /// <summary>
        /// Property Exclusive description
        /// </summary>
        public string Name { get; set; }
    }
}
