/*
 * Inserts a child into a tracked list through InsertActionRecord and forwards both constructors
 * unchanged.
 */
using System;
using Pelberia.Common.JsonEditor;
using Pelberia.Common.Procedures;
using Synergy.StateManager;

namespace Pelberia.Common.Procedures
{
    public class InsertTargetReferenceRecord : InsertActionRecord
    {
        public InsertTargetReferenceRecord(TypeInstanceTracker listTracker, Type childType) : base(listTracker,childType)
        {}
        
        public InsertTargetReferenceRecord(TypeInstanceTracker listTracker, Type childType, object childObject) : base(listTracker, childType, childObject)
        {
        }

        /// <summary>
        /// Only calls the base insert and adds no behaviour of its own.
        /// </summary>
        public override void Do()
        {
            base.Do();
        }
    }
}
