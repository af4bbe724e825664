namespace Pelberia.Editor.ViewModel.Panels.Timeline;


/// <summary>
/// Represents a row viewmodel that within the tag tree structure can depend on the order of the sibling tags
/// which affects the taggingtemplate instance clips arrangement of where the clip will be inserted within the row.
/// </summary>
internal interface IHierarchicalTagOrderedRow
{
    /// <summary>
    /// Returns the serialized TagOrderIndex for this viewmodel. This must be of same format as
    /// the one used in the ClipReferrals and CustomEditClipState models.
    /// </summary>
    /// <seealso cref="TimestampCalculator.SerializeTagOrderIndex"/>
    string TagOrderIndex { get; }
}
