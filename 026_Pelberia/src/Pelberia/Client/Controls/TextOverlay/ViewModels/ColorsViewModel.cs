/*
 * Supplies a fixed, ordered palette of colours that is shared by the whole program through one
 * static read-only list. A static constructor fills the list once, before the class is first used.
 * After that the list is only read through the VerticalHueSets property. The class has no instance
 * members, so creating an instance gives access to nothing beyond what the static property already
 * exposes.
 */
using System.Collections.Generic;
using SkiaSharp;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels
{
    /// <summary>
    /// Only the static list and property carry data. An instance of this class holds no state of
    /// its own.
    /// </summary>
    public class ColorsViewModel
    {
        /// <summary>
        /// A single list shared by every caller. It is filled only by the static constructor, and
        /// nothing in this class adds or removes entries afterwards.
        /// </summary>
        private static readonly List<SKColor> _elementColorsList = new List<SKColor>();

        /// <summary>
        /// The runtime runs this constructor once, before the first access to VerticalHueSets. This
        /// means callers always see the full list, never a partly filled one. The entries stay in
        /// the order of the Add calls below, so the first Add becomes index 0.
        /// </summary>
        static ColorsViewModel()
        {
            // Each entry uses the three-argument SKColor constructor (red, green, blue), which
            // makes the colour fully opaque. There are 71 entries, so valid indices run from 0 to
            // 70. Inserting or reordering lines shifts the index of every entry after the change,
            // which matters to any caller that picks colours by position.
            _elementColorsList.Add(new SKColor(255, 160, 122));
            _elementColorsList.Add(new SKColor(240, 128, 128));
            _elementColorsList.Add(new SKColor(205, 92, 92));
            _elementColorsList.Add(new SKColor(220, 20, 60));
            _elementColorsList.Add(new SKColor(178, 34, 34));
            _elementColorsList.Add(new SKColor(139, 0, 0));
            _elementColorsList.Add(new SKColor(255, 0, 0));
            _elementColorsList.Add(new SKColor(255, 69, 0));
            _elementColorsList.Add(new SKColor(255, 140, 0));
            _elementColorsList.Add(new SKColor(255, 165, 0));
            _elementColorsList.Add(new SKColor(255, 255, 0));
            _elementColorsList.Add(new SKColor(240, 230, 140));
            _elementColorsList.Add(new SKColor(255, 215, 0));
            _elementColorsList.Add(new SKColor(222, 184, 135));
            _elementColorsList.Add(new SKColor(244, 164, 96));
            _elementColorsList.Add(new SKColor(184, 134, 11));
            _elementColorsList.Add(new SKColor(210, 105, 30));
            _elementColorsList.Add(new SKColor(139, 69, 19));
            _elementColorsList.Add(new SKColor(160, 82, 45));
            _elementColorsList.Add(new SKColor(165, 42, 42));
            _elementColorsList.Add(new SKColor(85, 107, 47));
            _elementColorsList.Add(new SKColor(128, 128, 0));
            _elementColorsList.Add(new SKColor(107, 142, 35));
            _elementColorsList.Add(new SKColor(154, 205, 50));
            _elementColorsList.Add(new SKColor(50, 205, 50));
            _elementColorsList.Add(new SKColor(0, 255, 0));
            _elementColorsList.Add(new SKColor(173, 255, 47));
            _elementColorsList.Add(new SKColor(0, 255, 127));
            _elementColorsList.Add(new SKColor(152, 251, 152));
            _elementColorsList.Add(new SKColor(60, 179, 113));
            _elementColorsList.Add(new SKColor(46, 139, 87));
            _elementColorsList.Add(new SKColor(0, 128, 0));
            _elementColorsList.Add(new SKColor(0, 100, 0));
            _elementColorsList.Add(new SKColor(102, 205, 170));
            _elementColorsList.Add(new SKColor(0, 255, 255));
            _elementColorsList.Add(new SKColor(127, 255, 212));
            _elementColorsList.Add(new SKColor(64, 224, 208));
            _elementColorsList.Add(new SKColor(0, 206, 209));
            _elementColorsList.Add(new SKColor(32, 178, 170));
            _elementColorsList.Add(new SKColor(0, 128, 128));
            _elementColorsList.Add(new SKColor(176, 224, 230));
            _elementColorsList.Add(new SKColor(135, 206, 235));
            _elementColorsList.Add(new SKColor(135, 206, 250));
            _elementColorsList.Add(new SKColor(0, 191, 255));
            _elementColorsList.Add(new SKColor(30, 144, 255));
            _elementColorsList.Add(new SKColor(100, 149, 237));
            _elementColorsList.Add(new SKColor(65, 105, 225));
            _elementColorsList.Add(new SKColor(0, 0, 255));
            _elementColorsList.Add(new SKColor(0, 0, 205));
            _elementColorsList.Add(new SKColor(0, 0, 128));
            _elementColorsList.Add(new SKColor(25, 25, 112));
            _elementColorsList.Add(new SKColor(255, 0, 255));
            _elementColorsList.Add(new SKColor(138, 43, 226));
            _elementColorsList.Add(new SKColor(148, 0, 211));
            _elementColorsList.Add(new SKColor(153, 50, 204));
            _elementColorsList.Add(new SKColor(128, 0, 128));
            _elementColorsList.Add(new SKColor(75, 0, 130));
            _elementColorsList.Add(new SKColor(102, 51, 153));
            _elementColorsList.Add(new SKColor(106, 90, 205));
            _elementColorsList.Add(new SKColor(248, 248, 255));
            _elementColorsList.Add(new SKColor(245, 245, 245));
            _elementColorsList.Add(new SKColor(255, 255, 240));
            _elementColorsList.Add(new SKColor(220, 220, 220));
            _elementColorsList.Add(new SKColor(211, 211, 211));
            _elementColorsList.Add(new SKColor(192, 192, 192));
            _elementColorsList.Add(new SKColor(169, 169, 169));
            _elementColorsList.Add(new SKColor(128, 128, 128));
            _elementColorsList.Add(new SKColor(105, 105, 105));
            _elementColorsList.Add(new SKColor(119, 136, 153));
            _elementColorsList.Add(new SKColor(112, 128, 144));
            // This is the last entry, at index 70, the highest valid index.
            _elementColorsList.Add(new SKColor(47, 79, 79));
        }

        /// <summary>
        /// Returns the same list object on every call, typed as IReadOnlyList. Callers therefore
        /// get the full palette in insertion order but cannot add or remove entries through this
        /// type. Reading Count gives 71, and any index outside 0 to 70 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static IReadOnlyList<SKColor> VerticalHueSets => _elementColorsList;
    }
}
