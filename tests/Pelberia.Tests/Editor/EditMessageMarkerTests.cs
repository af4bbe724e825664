/*
 * Builds EditMessageStats from threads stored under generated clip keys and passes them through
 * MessageToTooltipConverter. It checks the text for a mix that includes unread messages, for read
 * messages only, and for Empty.
 */
using System.Collections.Generic;
using System.Globalization;
using Pelberia.Editor.View.Converters;
using Pelberia.Editor.ViewModel.Services.Messaging;

namespace Pelberia.Tests.Editor;

public class EditMessageMarkerTests
{
    [Fact]
    public void An_edit_row_tells_unread_messages_before_read_ones_and_nothing_without_any()
    {
        var converter = new MessageToTooltipConverter();
        EditMessageStats Stats(params ThreadModel[] threads)
        {
            var clips = new Dictionary<string, ThreadModel>();
            // Each thread gets its own key, clip0, clip1 and so on, so no thread overwrites
            // another in the dictionary.
            for (var i = 0; i < threads.Length; i++) clips[$"clip{i}"] = threads[i];
            return new EditMessageStats("edit", clips);
        }

        // A single thread with one unread message out of three is enough to give the unread text.
        Assert.Equal("Has unread messages", converter.Convert(Stats(Thread(2, 0), Thread(3, 1)), typeof(string), null, CultureInfo.InvariantCulture));
        Assert.Equal("Has messages", converter.Convert(Stats(Thread(2, 0)), typeof(string), null, CultureInfo.InvariantCulture));
        Assert.Null(converter.Convert(EditMessageStats.Empty, typeof(string), null, CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// The threads differ only in their total and unread counts.
    /// </summary>
    private static ThreadModel Thread(int total, int unread) =>
        new(new ThreadKey("edit", "clip"), total, unread, new LastMessageInfo(System.DateTime.UtcNow, "AB: hi"));
}
