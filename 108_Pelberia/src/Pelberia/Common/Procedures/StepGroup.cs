/*
 * Named, ordered list of steps. The list starts empty rather than null.
 */
using System.Collections.Generic;
using Pelberia.Common.JsonEditor;

namespace Pelberia.Common.Procedures
{
    public class StepGroup {

        [HideNullOption]
        public string ID;
        public List<Step> Steps = new List<Step>();
    }
}
