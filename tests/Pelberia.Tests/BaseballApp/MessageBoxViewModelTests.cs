/*
 * Tests that showing a message opens the box with its button captions, that clicking a button
 * completes the returned task with that button's index and closes the box, and that a null custom
 * caption keeps the preset caption.
 */
using Pelberia.Baseball.Core.ViewModels;
using Pelberia.Common.Services;

namespace Pelberia.Tests.BaseballApp;

public class MessageBoxViewModelTests
{
    [Fact]
    public async Task The_message_answers_with_the_clicked_button_and_closes()
    {
        var box = new MessageBoxViewModel();

        var answer = box.ShowMessage("Close the tab?", "Warning", MessageIcon.Question, ["Close", "Keep", "Cancel"]);
        Assert.True(box.IsOpen);
        Assert.Equal(["Close", "Keep", "Cancel"], box.Buttons.Select(b => b.Title));

        // The second button is "Keep", so the awaited answer is its index, 1.
        box.Buttons[1].Command.Execute(null);

        Assert.Equal(1, await answer);
        Assert.False(box.IsOpen);
    }

    [Fact]
    public void A_null_custom_caption_keeps_the_preset_caption()
    {
        var box = new MessageBoxViewModel();

        // With YesNo, "Exit" replaces Yes and the null caption leaves No in place.
        _ = box.ShowMessage("Changes are not saved.", "Warning", MessageButtons.YesNo, MessageIcon.Warning, ["Exit", null!]);

        Assert.Equal(["Exit", Pelberia.Baseball.Resources.Core.Master.MessageBoxNo], box.Buttons.Select(b => b.Title));
    }
}
