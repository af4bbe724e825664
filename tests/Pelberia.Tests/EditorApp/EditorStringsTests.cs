/*
 * Checks that an editor string resolves to non-empty text and that a format string puts its
 * argument into the result.
 */
using Pelberia.Editor.ViewModel.Resources;

namespace Pelberia.Tests.EditorApp;

public class EditorStringsTests
{
    [Fact]
    public void Editor_strings_are_read_from_the_embedded_resources_and_format_strings_take_their_arguments()
    {
        Assert.False(string.IsNullOrEmpty(Strings.Add));
        Assert.Contains("7", string.Format(Strings.ChatMessageOwnerInfo_Format, "7"));
    }
}
