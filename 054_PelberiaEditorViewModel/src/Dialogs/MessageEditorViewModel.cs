/*
 * Drives a chat input box that either posts a new message to a thread or rewrites an existing one.
 * CurrentMessage holds the typed text. StartEditMessageCommand switches into edit mode and
 * remembers the message id, and SendMessageCommand then routes to the edit path or the send path
 * according to IsEditMode. Both paths clear the text and signal EditSendingOrEditing before
 * awaiting the messaging service. Separately, EditOwner and TeamMembers feed the owner and access
 * texts, and OpenShareEditCommand raises a share event for the thread's edit.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Avalonia.Controls;
using Splat;
using Pelberia.Data;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Services.Interfaces;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Panels.Messaging;
using Pelberia.Editor.ViewModel.Resources;
using Pelberia.Editor.ViewModel.Services.Messaging;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using DynamicData;

namespace Pelberia.Editor.ViewModel.Dialogs
{
    public partial class MessageEditorViewModel : ReactiveViewModel
    {
        
        private readonly Subject<Unit> _editStartedSubject = new();
        public IObservable<Unit> EditStarted => _editStartedSubject;
        
        private readonly Subject<Unit> _editSendingOrEditingSubject = new();
        public IObservable<Unit> EditSendingOrEditing => _editSendingOrEditingSubject;
        private readonly IMessagingService _messagingService;
        private readonly IUserContext _userContext;
        private readonly IEventManager _eventManager;
        /// <summary>
        /// Set by DoStartEditMessage and cleared by DoCancelEditMessage. DoConfirmEditMessage does
        /// not clear it, so it still holds the last edited id after a confirm.
        /// </summary>
        private string _currentEditingMessageId;

        [Reactive] public partial string CurrentMessage { get; [param: NotNull] set; }

        [Reactive] public partial ThreadKey Key { get; [param: NotNull] set; }
        public ReactiveCommand<Unit, Unit> SendMessageCommand { get; }
        
        public ReactiveCommand<ChatMessageViewModel, Unit> StartEditMessageCommand { get; }
        public ReactiveCommand<Unit, Unit> ConfirmEditMessageCommand { get; }
        public ReactiveCommand<Unit, Unit> CancelEditMessageCommand { get; }
        public ReactiveCommand<Unit, Unit> OpenShareEditCommand { get; }

        [Reactive] public partial bool IsEditMode { get; private set; }
        [Reactive] public partial string InfoToolTip { get; [param: NotNull] private set; }
        [Reactive] public partial List<UserRefViewModel> TeamMembers { get; [param: NotNull] set; } = [];
        [Reactive] public partial UserRefViewModel EditOwner { get; [param: NotNull] set; }
        [Reactive] public partial string? OwnerInfo { get; [param: NotNull] private set; }
        [Reactive] public partial bool IsOwnedByCurrentUser { get; private set; }
        [Reactive] public partial string MemberInfo { get; [param: NotNull] private set; }
        
        [Reactive] public partial bool CanOpenShareEdit { get; private set; }
        [Reactive] public partial bool IsEditShared { get; private set; }
        

        public MessageEditorViewModel(IMessagingService messagingService, IUserContext userContext, IEventManager eventManager, IScopeAccessProvider scopeAccessProvider)
        {
            _messagingService = messagingService;
            _userContext = userContext;
            _eventManager = eventManager;

            // WhenAnyValue also emits the current value on subscription. At construction EditOwner
            // is null, so OwnerInfo becomes empty and both ownership flags start false.
            this.WhenAnyValue(x => x.EditOwner)
                .Subscribe(x =>
                {
                    OwnerInfo = x != null 
                        ? string.Format(Strings.ChatMessageOwnerInfo_Format, x.UserFullName) 
                        : string.Empty;
                    IsOwnedByCurrentUser = x != null && x.User.Id == _userContext.Current.UserId;
                    // EditsSharing is read only when EditOwner changes; a later change of that
                    // flag alone does not update CanOpenShareEdit.
                    CanOpenShareEdit = IsOwnedByCurrentUser && scopeAccessProvider.EditsSharing;
                    UpdateMembersInfo();
                })
                .DisposeWith(Disposables);
            
            // Only a new list assigned to TeamMembers triggers this; adding to the existing list
            // in place raises no change. The initial empty list gives IsEditShared false.
            this.WhenAnyValue(x => x.TeamMembers)
                .Subscribe(teamMembers =>
                {
                    InfoToolTip = Strings.ChatMessageInfoTooltip;
                    IsEditShared = teamMembers != null && teamMembers.Count > 0;
                    UpdateMembersInfo();
                })
                .DisposeWith(Disposables);
                
            // The command can run only while CurrentMessage is non-empty.
            SendMessageCommand = ReactiveCommand.CreateFromTask(DoSendMessage,
                this.WhenAnyValue(x => x.CurrentMessage)
                    .Select(x => !string.IsNullOrEmpty(x)))
                .DisposeWith(Disposables);
            
            StartEditMessageCommand = ReactiveCommand.Create<ChatMessageViewModel>(DoStartEditMessage)
                .DisposeWith(Disposables);
            ConfirmEditMessageCommand = ReactiveCommand.CreateFromTask(DoConfirmEditMessage,
                this.WhenAnyValue(x => x.CurrentMessage)
                    .Select(x => !string.IsNullOrEmpty(x)))
                .DisposeWith(Disposables);
            // Cancelling is enabled only while an edit is in progress.
            CancelEditMessageCommand = ReactiveCommand.Create(DoCancelEditMessage,
                this.WhenAnyValue(x => x.IsEditMode)
                    .Select(x => x))
                .DisposeWith(Disposables);
            OpenShareEditCommand = ReactiveCommand.Create(DoOpenShareEdit,
                this.WhenAnyValue(x => x.CanOpenShareEdit))
                .DisposeWith(Disposables);
            
              
            InfoToolTip = Strings.ChatMessageInfoTooltip;
            
        }

        private void UpdateMembersInfo()
        {
            // Counts only the other members. With 1 member this reads "You and 1 other have access
            // to this edit."; with 0 or 3 it uses "others".
            MemberInfo = $"You and {TeamMembers.Count} {(TeamMembers.Count == 1 ? "other" : "others")} have access to this edit.";
        }

        private async Task DoSendMessage()
        {
            // Null or empty text returns early, so no blank message or edit is sent.
            if (string.IsNullOrEmpty(CurrentMessage))
            {
                return;
            }
            // While an edit is open, sending commits the edit instead of posting a new message.
            if(IsEditMode)
            {
                await DoConfirmEditMessage();
            }
            else
            {
                await SendCurrentMessage();
            }
        }

        private async Task SendCurrentMessage()
        {
            // The text is copied before clearing so the box empties and listeners are notified
            // right away. If SendMessage then fails, the text is not restored.
            var message = CurrentMessage;
            CurrentMessage = string.Empty;
            _editSendingOrEditingSubject.OnNext(Unit.Default);
            await _messagingService.SendMessage(Key, message);
        }

        private void DoStartEditMessage(ChatMessageViewModel chatMessage)
        {
            IsEditMode = true;
            // This id is what DoConfirmEditMessage later passes to EditMessage.
            this._currentEditingMessageId = chatMessage.Id;
            CurrentMessage = chatMessage.Text;
            _editStartedSubject.OnNext(Unit.Default);
        }

        private void DoCancelEditMessage()
        {
            IsEditMode = false;
            _currentEditingMessageId = null;
            CurrentMessage = string.Empty;
        }

        private async Task DoConfirmEditMessage()
        {
            // Edit mode ends before the await, so another send during that await takes the
            // new-message path.
            IsEditMode = false;
            var message = CurrentMessage;
            CurrentMessage = string.Empty;
            _editSendingOrEditingSubject.OnNext(Unit.Default);
            // Uses the id stored when the edit started; if no edit was started, it is whatever
            // that field holds.
            await _messagingService.EditMessage(_currentEditingMessageId, message);
        }

        private void DoOpenShareEdit()
        {
            // Repeats the command's can-execute condition for direct calls.
            if (!CanOpenShareEdit)
            {
                return;
            }

            var args = new ShareContentViaSynergyEventArgs();
            // Shares the edit identified by the thread key's EditId under the label "edit".
            args.AddEdit(Key.EditId, "edit");

            _eventManager.Raise<ShareContentEvent, ShareContentEventArgs>(args);
        }
    }
}
