/*
 * Bundles an operation's finish action, UID and event configuration ID with a message list string
 * supplied by the caller. ProcedurePlayerState's callback handler takes it in
 * ApplyOperationChange, SetOperationState and GetOperationStateList. The handler constructor
 * copies the three values from handler.Operation and logs the result.
 */
using Newtonsoft.Json;
using UnityEngine;
using BelvoTo.UnityUtil;

namespace Pelberia.Common.Procedures
{
    public class OperationNetworkMessage
    {
        public Operation.OperationFinishAction OperationType;
        public string OperationUID;
        public string EventId;
        public string MessageList;

        /// <summary>
        /// Leaves every field at its default, so a deserializer can create the object and then fill
        /// the public fields.
        /// </summary>
        public OperationNetworkMessage() { }

        public OperationNetworkMessage(BaseOperationHandler handler, string messageList)
        {
            OperationType = handler.Operation.FinishAction;
            OperationUID = handler.Operation.UID;
            EventId = handler.Operation.EventConfigurationId;
            MessageList = messageList;

            Debug.Log($"Constructed networkmessage handler {handler.GetType()} with UID {OperationUID ?? "NULL"} and message {MessageList ?? "NULL"}");
        }
    }
}
