/*
 * Wraps one ChatMessage for display in a chat list. Sender, IsSentByUser, DisplayedTime and
 * UtcTime are computed once from the model and the current user profile in the constructor. Id,
 * IsHidden, Text, IsEdited and IsReadByCurrentUser instead read through to whatever model is
 * currently held, so UpdateModel can swap in a newer model and notify only those last four.
 */
using System;
using System.Linq;
using ReactiveUI;
using Pelberia.Data;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Panels.Messaging;
using LanvaLix.Editor;
using ReactiveUI.SourceGenerators;

namespace Pelberia.Editor.ViewModel.Dialogs
{
    public partial class ChatMessageViewModel : ReactiveObject
    {
        private ChatMessage MessageModel { get; set;}

        public UserRefViewModel Sender { get; }
        public bool IsSentByUser { get;  }
        
        public string DisplayedTime { get; }

        public DateTime UtcTime { get; }

        [Reactive] public partial bool IsFirstUnread { get; set; }
        [Reactive] public partial bool IsFirst { get; set; }
        [Reactive] public partial bool IsLast { get; set; }

        public string Id => MessageModel.Id;
        public bool IsHidden => MessageModel.IsHidden;
        public string Text => MessageModel.Text;
        public bool IsEdited => MessageModel.IsEdited;
        public bool IsReadByCurrentUser => MessageModel.IsReadByCurrentUser;

        public ChatMessageViewModel(ChatMessage messageModel, IUserProfile currentUser)
        {
            MessageModel = messageModel;

            UtcTime = messageModel.Created.ToUniversalTime();

            // When no team member has the owner's id, FirstOrDefault yields null and that null is
            // passed straight to UserRefViewModel.
            var owner = currentUser.TeamMembers.FirstOrDefault(x => x.Id == messageModel.Owner.Id);
            Sender = new UserRefViewModel(owner);
            DisplayedTime = messageModel.Created.ToHumanReadableDateTime();
            // Ownership is decided by comparing the message owner's id with the current user's id.
            IsSentByUser = messageModel.Owner.Id == currentUser.UserId;
        }

        public void UpdateModel(ChatMessage messageModel)
        {
            MessageModel = messageModel;
            // Sender, DisplayedTime, IsSentByUser and UtcTime are not recomputed here, so they
            // keep the values taken from the first model.
            this.RaisePropertyChanged(new[] { nameof(IsHidden), nameof(Text), nameof(IsEdited),nameof(IsReadByCurrentUser)});
        }
    }
}
