using System.Collections.Generic;

namespace SynergyXR.ContentProcessingModule.Validation
{
    /// <summary>Whether content may be imported, and if not, why (one text per rule it broke).</summary>
    public class ValidationResult
    {
        public List<string> Errors = new List<string>();
        public bool Valid => Errors.Count == 0;
    }
}
