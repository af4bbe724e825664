using Photon.Pun;
using UnityEngine;

namespace Pelberia.Common.Procedures {    
    /// <summary>
    /// Handler for the deprecated placeholder operation, no actual functionality currently.
    /// </summary>
    public class OverrideSettingsOperationHandler : BaseOperationHandler
    {
        public OverrideSettingsOperation Operation;
        
        /// <summary>
        /// Keeps the typed operation; executing it has no effect.
        /// </summary>
        public OverrideSettingsOperationHandler(OverrideSettingsOperation operation) : base(operation)
        {
            Operation = operation;
        }

        /// <summary>
        /// Empty on purpose; running this step changes no state.
        /// </summary>
        public override void SilentExecuteMainBody(ProcedurePlayer player)
        {
            
        }
    }
}
