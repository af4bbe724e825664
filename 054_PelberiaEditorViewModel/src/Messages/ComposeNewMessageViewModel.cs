/*
 * Builds a message thread view for one edit and clip pair. It pairs a list of existing messages
 * with an editor for writing new ones, both using the same ThreadKey and disposed with this view
 * model. The constructor links the two: edit requests from the list start editing in the editor,
 * and sending or editing stops the list from following the first unread message. HandleOpen loads
 * who owns and shares the edit, resets any edit in progress, and marks the thread as read.
 */
using System;
using System.Linq;
using ReactiveUI;
using System.Threading.Tasks;
using Avalonia.Media;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.Model.Services.Interfaces;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Panels.Messaging;
using Pelberia.Editor.ViewModel.Services.Messaging;
using Pelberia.Data;
using Pelberia.Data.Queries;
using System.Reactive.Disposables;
using Pelberia.Editor.ViewModel.ViewModel.Main.Chat;

namespace Pelberia.Editor.ViewModel.Messages;

public class ComposeNewMessageViewModel : ReactiveViewModel
{
  private readonly IDataProvider _dataProvider;
  private readonly IUserContext _userContext;

  public ThreadKey Key { get; }

  public ChatMessagesViewModel SelectedMessages { get; init; }

  public MessageEditorViewModel MessageEditor { get; }

  public UserRefViewModel Sender { get; }


  public ComposeNewMessageViewModel(InfrastructureBroker infrastructureBroker, AppBroker appBroker, IDataProvider dataProvider, IUserContext userContext, IMessagingService messagingService,
      IScopeAccessProvider scopeAccessProvider, string editId, string clipId)
  {
    _dataProvider = dataProvider;
    _userContext = userContext;

    Key = new ThreadKey(editId, clipId);
    Sender = new UserRefViewModel(userContext.Current.ToRefModel());
    SelectedMessages = new ChatMessagesViewModel(infrastructureBroker, appBroker, messagingService, userContext, Key).DisposeWith(Disposables);
    MessageEditor = new MessageEditorViewModel(messagingService, userContext, infrastructureBroker.EventManager, scopeAccessProvider) { Key = Key }.DisposeWith(Disposables);

    // Choosing to edit a message in the list hands that message to the editor's
    // StartEditMessageCommand, but only if the command can run.
    SelectedMessages.EditMessageRequested.Subscribe(chatMessageViewModel => MessageEditor.StartEditMessageCommand.ExecuteIfCan(chatMessageViewModel)).DisposeWith(Disposables);

    // Once the user sends or edits, the list no longer jumps to the first unread message.
    MessageEditor.EditSendingOrEditing.Subscribe(_ => SelectedMessages.FollowFirstUnread = false).DisposeWith(Disposables);
  }

  public async Task HandleOpen()
  {
    // Get returns null when the edit is not held locally. The editor then gets no owner and an
    // empty team member list.
    var editState = await _dataProvider.Edits.Local.Get(Key.EditId);
    MessageEditor.EditOwner = editState != null ? new UserRefViewModel(editState.Data.User) : null;
    MessageEditor.TeamMembers = editState != null ? editState.GetSharedWithTeamMembersForEdit(_userContext).ToList() : [];

    // Any message edit still in progress is cancelled before the thread is marked as read.
    MessageEditor.CancelEditMessageCommand.ExecuteIfCan();

    await SelectedMessages.AutoMarkThreadAsRead();
  }

}
