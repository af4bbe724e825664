/*
 * Puts local and web chat message commands behind one interface. Each method builds an audit
 * context from the operation type and its payload. It then passes the shared change store, a
 * registration callback, a web callback, a local callback, that context and the method name to
 * IFlow.ProcessCommand. No callback is invoked in this class; each runs only if ProcessCommand
 * invokes it.
 */
using Pelberia.Data.Commands;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.OfflineSupport.Audit;
using LanvaLix.Editor;
using System.Threading.Tasks;
using System.Collections.Generic;
using Pelberia.Data.Composition;
using DynamicData.Kernel;

namespace Pelberia.Client.Data.Composition.OfflineSupport.Commands
{
    public class ChatMessagesCommands : IDataChatMessagesCommands
    {
        private IDataChatMessagesCommands _localCommands;
        private IDataChatMessagesCommands _webCommands;
        private IFlow _flow;

        /// <summary>
        /// Created once per instance by the factory. It is the first argument to every
        /// ProcessCommand call and is also the store the registration lambdas write to.
        /// </summary>
        private readonly IChangesStore<ChatMessage> _chatMessageChanges;
        private readonly IAuditStore<ChatMessage> _auditStore;

        public ChatMessagesCommands(
            IDataChatMessagesCommands localCommands,
            IDataChatMessagesCommands webCommands,
            IChangesStoreFactory changesStoreFactory,
            IAuditStoreFactory auditStoreFactory,
            IFlow flow)
        {
            _localCommands = localCommands;
            _webCommands = webCommands;
            _flow = flow;
            _chatMessageChanges = changesStoreFactory.CreateChatMessageChangesStore();
            _auditStore = auditStoreFactory.CreateChatMessageAuditStore();
        }

        public Task Create(ChatMessage chatMessage)
        {
            // Every audit context here uses OperationMode.OnDemand and differs only in operation
            // type and payload.
            var context = new AuditContext<ChatMessage>(OperationMode.OnDemand, OperationType.Add, _auditStore, chatMessage);
            // The flow's task is returned without an await, and this class adds no error handling
            // of its own.
            return _flow.ProcessCommand(
                _chatMessageChanges,
                () => _chatMessageChanges.RegisterAdd(chatMessage),
                () => _webCommands.Create(chatMessage),
                () => _localCommands.Create(chatMessage),
                context,
                nameof(Create)
            );

        }

        public Task Create(IEnumerable<ChatMessage> chatMessages)
        {
            // The sequence is turned into an array before the lambdas capture it. Whenever those
            // lambdas run, they then see the same fixed elements instead of enumerating a lazy
            // source again.
            chatMessages = chatMessages.AsArray();
            var context = new AuditContext<ChatMessage>(OperationMode.OnDemand, OperationType.Add, _auditStore, chatMessages.AsArray());
            return _flow.ProcessCommand(
                _chatMessageChanges,
                () => _chatMessageChanges.RegisterAdd(chatMessages),
                () => _webCommands.Create(chatMessages),
                () => _localCommands.Create(chatMessages),
                context,
                nameof(Create)
            );
        }

        public Task Delete(IEnumerable<string> chatMessageIds)
        {
            // The one array feeds the context and all three callbacks, so the caller's sequence is
            // enumerated only here.
            var chatMessageIdsArray = chatMessageIds.AsArray();
            var context = new AuditContext<ChatMessage>(OperationMode.OnDemand, OperationType.Delete, _auditStore, chatMessageIdsArray);
            return _flow.ProcessCommand(
                _chatMessageChanges,
                () => _chatMessageChanges.RegisterDelete(chatMessageIdsArray),
                () => _webCommands.Delete(chatMessageIdsArray),
                () => _localCommands.Delete(chatMessageIdsArray),
                context,
                nameof(Delete)
            );
        }

        public Task Delete(string chatMessageId)
        {
            // A single id is passed as a string to the context and to the string overloads. The
            // batch delete passes an array instead.
            var context = new AuditContext<ChatMessage>(OperationMode.OnDemand, OperationType.Delete, _auditStore, chatMessageId);
            return _flow.ProcessCommand(
                _chatMessageChanges,
                () => _chatMessageChanges.RegisterDelete(chatMessageId),
                () => _webCommands.Delete(chatMessageId),
                () => _localCommands.Delete(chatMessageId),
                context,
                nameof(Delete)
            );
        }

        public Task Update(ChatMessage chatMessage)
        {
            // The same message object is captured by all three callbacks, so any change to it
            // before they run is seen by each of them.
            var context = new AuditContext<ChatMessage>(OperationMode.OnDemand, OperationType.Update, _auditStore, chatMessage);
            return _flow.ProcessCommand(
                _chatMessageChanges,
                () => _chatMessageChanges.RegisterUpdate(chatMessage),
                () => _webCommands.Update(chatMessage),
                () => _localCommands.Update(chatMessage),
                context,
                nameof(Update)
            );
        }

        public Task Update(IEnumerable<ChatMessage> chatMessages)
        {
            // The array is made for the same reason as in the batch Create.
            chatMessages = chatMessages.AsArray();
            var context = new AuditContext<ChatMessage>(OperationMode.OnDemand, OperationType.Update, _auditStore, chatMessages.AsArray());
            return _flow.ProcessCommand(
                 _chatMessageChanges,
                 () => _chatMessageChanges.RegisterUpdate(chatMessages),
                 () => _webCommands.Update(chatMessages),
                 () => _localCommands.Update(chatMessages),
                 context,
                nameof(Update)
            );
        }

        public Task MarkAsRead(IEnumerable<ChatMessage> chatMessages)
        {
            chatMessages = chatMessages.AsArray();
            // Read marking is audited as an Update.
            var context = new AuditContext<ChatMessage>(OperationMode.OnDemand, OperationType.Update, _auditStore, chatMessages.AsArray());
            return _flow.ProcessCommand(
                 _chatMessageChanges,
                 () => _chatMessageChanges.RegisterUpdate(chatMessages),
                 () => _webCommands.MarkAsRead(chatMessages),
                 () => _localCommands.MarkAsRead(chatMessages),
                 context,
                 nameof(MarkAsRead)
            );
        }
    }
}
