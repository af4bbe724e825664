/*
 * Foldable used only for the DummyGroupInFoldableClass marker type, skipping all base type checks.
 */
using System;
using System.Collections.Generic;
using Pelberia.Common.Procedures;

namespace Pelberia.Common.JsonEditor
{
    public class DisplayGroupInFoldable : DisplayFoldable
    {
        /// <summary>
        /// Empty type whose only role here is to be matched by IsTypeSupported.
        /// </summary>
        public class DummyGroupInFoldableClass
        {
        }
        
        public override bool IsTypeSupported(Type type, List<string> parentPrefix)
        {
            return type == typeof(DummyGroupInFoldableClass);
        }
    }
}
