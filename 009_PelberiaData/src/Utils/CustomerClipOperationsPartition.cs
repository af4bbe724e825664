/*
 * Mutable holder for one run of consecutive clip operations and the Action they all share.
 */
using System;
using System.Collections.Generic;
using LanvaLix.Editor;

namespace Pelberia.Data.Utils
{
    public class CustomerClipOperationsPartition
    {
        public IEnumerable<CustomerClipOperation> Operations;
        public CustomerClipOperation.OperationState Action;
    }
}
