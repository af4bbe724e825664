/*
 * Tests the converter that turns a hot key description into display segments: plain text, and key
 * names drawn as chips.
 */
using System.Globalization;
using System.Linq;
using Pelberia.Editor.View.ValueConverters;

namespace Pelberia.Tests.Editor;

public class HotKeyDisplayTests
{
    [Fact]
    public void A_held_hot_key_shows_its_keys_as_chips_after_a_plain_hold_prefix()
    {
        var converter = new HotKeyDescriptionToSegmentsConverter { DefaultWhenNone = "None" };

        var segments = ((System.Collections.Generic.IEnumerable<HotKeyDisplaySegment>)converter.Convert(
            "Hold Ctrl+Page Down", typeof(object), null, CultureInfo.InvariantCulture)).ToList();

        // "Hold " and the "+" separator stay plain, while each key name is a chip; "Page Down"
        // stays one chip although it contains a space.
        Assert.Equal(
            new[] { ("Hold ", false), ("Ctrl", true), ("+", false), ("Page Down", true) },
            segments.Select(s => (s.Text, s.IsChip)));
        // With no description, the converter gives a single plain segment holding DefaultWhenNone.
        Assert.Equal(new HotKeyDisplaySegment("None", false),
            ((HotKeyDisplaySegment[])converter.Convert(null, typeof(object), null, CultureInfo.InvariantCulture)).Single());
    }
}
