using System.Threading;
using System.Windows.Input;
using ReactiveUI;
using Pelberia.Common;
using Pelberia.Common.Services;

namespace Pelberia.Baseball.Core.ViewModels;

/// <summary>
/// The app's message box as a notification service: ShowMessage fills the caption, icon, text
/// and buttons, opens the box and completes with the button the user clicked. Preset buttons
/// answer true for OK, Yes and Retry, false for No and null for Cancel; custom captions answer
/// their index. One message is shown at a time; the next waits until the open one is answered.
/// Subclasses give the localized captions.
/// </summary>
public abstract class MessageBoxViewModelBase : ViewModelBase, INotificationService
{
    private readonly SemaphoreSlim _oneAtATime = new(1, 1);
    private TaskCompletionSource<int?>? _answer;
    private string? _caption;
    private string? _text;
    private MessageIcon _icon;
    private IReadOnlyList<MessageBoxButtonViewModel> _buttons = [];
    private bool _isOpen;

    public string? Caption
    {
        get => _caption;
        private set => this.RaiseAndSetIfChanged(ref _caption, value);
    }

    public string? Text
    {
        get => _text;
        private set => this.RaiseAndSetIfChanged(ref _text, value);
    }

    public MessageIcon Icon
    {
        get => _icon;
        private set => this.RaiseAndSetIfChanged(ref _icon, value);
    }

    public IReadOnlyList<MessageBoxButtonViewModel> Buttons
    {
        get => _buttons;
        private set => this.RaiseAndSetIfChanged(ref _buttons, value);
    }

    public bool IsOpen
    {
        get => _isOpen;
        private set => this.RaiseAndSetIfChanged(ref _isOpen, value);
    }

    protected abstract string Localize(MessageIcon icon);

    protected abstract string[] Localize(MessageButtons buttons);

    public async Task<bool?> ShowMessage(string text, string caption = "", MessageButtons buttons = MessageButtons.OK, MessageIcon icon = MessageIcon.None,
        IReadOnlyList<string>? buttonCaptions = null, IReadOnlyList<string>? buttonToolTips = null, CancellationToken cancellation = default)
    {
        var presets = Localize(buttons);
        // Custom captions replace the preset ones position by position.
        var captions = presets.Select((preset, i) => buttonCaptions != null && i < buttonCaptions.Count ? buttonCaptions[i] ?? preset : preset).ToArray();
        var index = await Show(text, caption, icon, captions, cancellation);
        return index switch
        {
            0 => true,
            1 when buttons is MessageButtons.YesNo or MessageButtons.YesNoCancel => false,
            _ => null
        };
    }

    public Task<int?> ShowMessage(string text, string caption, MessageIcon icon, IReadOnlyList<string> buttonCaptions,
        IReadOnlyList<string>? buttonToolTips = null, CancellationToken cancellation = default)
        => Show(text, caption, icon, buttonCaptions.ToArray(), cancellation);

    private async Task<int?> Show(string text, string caption, MessageIcon icon, string[] captions, CancellationToken cancellation)
    {
        await _oneAtATime.WaitAsync(cancellation);
        try
        {
            var answer = new TaskCompletionSource<int?>(TaskCreationOptions.RunContinuationsAsynchronously);
            _answer = answer;
            Caption = string.IsNullOrEmpty(caption) ? Localize(icon) : caption;
            Text = text;
            Icon = icon;
            Buttons = captions.Select((title, i) => new MessageBoxButtonViewModel(title, ReactiveCommandFactory.Create(() => Answer(i)), i == 0, i == captions.Length - 1 && captions.Length > 1)).ToArray();
            IsOpen = true;

            // A cancelled wait closes the box as if Cancel was clicked.
            await using (cancellation.Register(() => Answer(null)))
            {
                return await answer.Task;
            }
        }
        finally
        {
            _oneAtATime.Release();
        }
    }

    private void Answer(int? index)
    {
        var answer = Interlocked.Exchange(ref _answer, null);
        if (answer is null) return;

        IsOpen = false;
        answer.TrySetResult(index);
    }
}

/// <summary>
/// One button of the message box; the command answers the box with the button's position.
/// </summary>
public sealed class MessageBoxButtonViewModel(string title, ICommand command, bool isDefault, bool isCancel)
{
    public string Title { get; } = title;
    public ICommand Command { get; } = command;
    public object? CommandParameter => null;
    public bool IsDefault { get; } = isDefault;
    public bool IsCancel { get; } = isCancel;
}
