using System;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.ViewModel.Main.Chat;

namespace Pelberia.Editor.View.Controls;

/// <summary>
/// The messages of one chat thread (<see cref="ChatMessagesViewModel"/>), oldest first: the sender
/// and time head each group of messages, the first unread one is marked, and each message has a
/// context menu with the thread's message commands. Follows the view model's scroll requests.
/// </summary>
public class ChatMessages : UserControl
{
    private readonly ScrollViewer _scrollViewer;
    private readonly ItemsControl _items;
    private ChatMessagesViewModel? _viewModel;

    public ChatMessages()
    {
        _items = new ItemsControl
        {
            ItemTemplate = new FuncDataTemplate<ChatMessageViewModel>((_, _) => BuildMessage(), supportsRecycling: true),
            [!ItemsControl.ItemsSourceProperty] = new Binding(nameof(ChatMessagesViewModel.Messages)),
        };
        _scrollViewer = new ScrollViewer
        {
            Content = _items,
            HorizontalScrollBarVisibility = global::Avalonia.Controls.Primitives.ScrollBarVisibility.Disabled,
        };
        Content = _scrollViewer;
    }

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);

        if (_viewModel != null)
        {
            _viewModel.ScrollToEnd -= OnScrollToEnd;
            _viewModel.ScrollIntoView -= OnScrollIntoView;
        }

        _viewModel = DataContext as ChatMessagesViewModel;

        if (_viewModel != null)
        {
            _viewModel.ScrollToEnd += OnScrollToEnd;
            _viewModel.ScrollIntoView += OnScrollIntoView;
        }
    }

    // The list is laid out after the change that asks for the scroll, so the scroll is posted.
    private void OnScrollToEnd() => Dispatcher.UIThread.Post(() => _scrollViewer.ScrollToEnd(), DispatcherPriority.Background);

    private void OnScrollIntoView(ChatMessageViewModel message) =>
        Dispatcher.UIThread.Post(() => _items.ContainerFromItem(message)?.BringIntoView(), DispatcherPriority.Background);

    private Control BuildMessage()
    {
        var sender = new TextBlock { FontWeight = FontWeight.Bold, [!TextBlock.TextProperty] = new Binding("Sender.UserFullName") };
        var time = new TextBlock { Margin = new(8, 0, 0, 0), Opacity = 0.6, [!TextBlock.TextProperty] = new Binding(nameof(ChatMessageViewModel.DisplayedTime)) };
        var header = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Margin = new(0, 8, 0, 2),
            Children = { sender, time },
            [!IsVisibleProperty] = new Binding(nameof(ChatMessageViewModel.IsFirst)),
        };

        var unreadMarker = new TextBlock
        {
            Text = "New",
            Foreground = Brushes.OrangeRed,
            HorizontalAlignment = HorizontalAlignment.Right,
            [!IsVisibleProperty] = new Binding(nameof(ChatMessageViewModel.IsFirstUnread)),
        };

        var text = new TextBlock
        {
            TextWrapping = TextWrapping.Wrap,
            [!TextBlock.TextProperty] = new Binding(nameof(ChatMessageViewModel.Text)),
            [!TextBlock.FontStyleProperty] = new Binding(nameof(ChatMessageViewModel.IsHidden))
            {
                Converter = new FuncValueConverter<bool, FontStyle>(isHidden => isHidden ? FontStyle.Italic : FontStyle.Normal),
            },
        };

        var edited = new TextBlock
        {
            Text = "(edited)",
            Opacity = 0.6,
            [!IsVisibleProperty] = new Binding(nameof(ChatMessageViewModel.IsEdited)),
        };

        var message = new StackPanel { Children = { unreadMarker, header, text, edited }, Background = Brushes.Transparent };
        message.ContextMenu = new ContextMenu
        {
            ItemsSource = new[]
            {
                CreateMenuItem("Edit", nameof(ChatMessagesViewModel.EditMessageCommand)),
                CreateMenuItem("Delete", nameof(ChatMessagesViewModel.DeleteMessageCommand)),
                CreateMenuItem("Undelete", nameof(ChatMessagesViewModel.UndeleteMessageCommand)),
                CreateMenuItem("Mark as unread", nameof(ChatMessagesViewModel.MarkAsUnreadMessageCommand)),
                CreateMenuItem("Copy all text", nameof(ChatMessagesViewModel.CopyAllTextCommand)),
            },
        };
        return message;
    }

    // The menu's data context is the message, which is the command's parameter; the command is the
    // thread's (this control's data context).
    private MenuItem CreateMenuItem(string header, string commandName) => new()
    {
        Header = header,
        [!MenuItem.CommandProperty] = new Binding("DataContext." + commandName) { Source = this },
        [!MenuItem.CommandParameterProperty] = new Binding(),
    };
}
