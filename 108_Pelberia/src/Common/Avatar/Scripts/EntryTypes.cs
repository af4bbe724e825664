namespace Common.Avatar.Scripts
{
    /// <summary>
    /// Chooses how entries of a sub menu are ordered.
    /// </summary>
    public enum SubMenuSortingBehavior
    {
        /// <summary>
        /// The Hierarchy not sorted. Depends on StartAsActive ObjectMenuTemplate option.
        /// </summary>
        None,

        /// <summary>
        /// Sort by SubMenu Title. Subsection items are not sorted.
        /// </summary>
        Title,

        /// <summary>
        /// Sort by SubMenu category Bounding Volume size. 
        /// Bigger Volume on Top. Subsection items are not sorted, but first items with volume (which are usually categories - they are on top if volume is bigger than items)
        /// </summary>
        BoundsVolume,
    }

    /// <summary>
    /// Chooses which kind of control a sub menu entry shows.
    /// </summary>
    public enum SubMenuEntryType
    {
        Buttons,
        Slider,
        ColorPicker
    }
}
