/*
 * Holds one validation result: its own level and message, an optional custom level and message,
 * and a flat list of nested child errors. Set and SetCustom recompute a cached combined level and
 * message. CollectNestedErrors only fills NestedErrors, so nested errors show up in the combined
 * result at the next Set or SetCustom call. The combined level is the highest of the set levels,
 * using the enum's order. Messages are joined one per line, with bullets when there is more than
 * one source.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Pelberia.Common.JsonEditor
{
    public class ValidationErrorState
    {
        private const string BulletText = " • ";
        
        public string Message { get; private set; }
        public ValidationErrorLevel Level { get; private set; }
        public string CustomMessage { get; private set; }
        public ValidationErrorLevel CustomLevel { get; private set; }
        public readonly List<ValidationErrorState> NestedErrors = new List<ValidationErrorState>();
        
        private readonly StringBuilder _stringBuilder = new StringBuilder();
        private string _combinedMessage;
        private ValidationErrorLevel _combinedLevel;
        
        /// <summary>
        /// Returns the cached values from the last Set or SetCustom; both are default or null until
        /// one of them has been called.
        /// </summary>
        public (ValidationErrorLevel level, string message) GetCombinedLevelAndMessage()
        {
            return (_combinedLevel, _combinedMessage);
        }

        public void Set(ValidationErrorLevel level, string message)
        {
            this.Level = level;
            this.Message = message;
            UpdateCombined();
        }
        
        public void SetCustom(ValidationErrorLevel level, string message)
        {
            this.CustomLevel = level;
            this.CustomMessage = message;
            UpdateCombined();
        }

        /// <summary>
        /// Flattens the hierarchy: a child is added only if its own Level is not None, but its
        /// already collected nested errors are always added. A valid child can therefore still pass
        /// on its descendants' errors.
        /// </summary>
        public void CollectNestedErrors(List<TypeInstanceTracker> nestedTrackers)
        {
            NestedErrors.Clear();
            
            if (nestedTrackers != null)
            {
                foreach (var errorState in nestedTrackers.Select(child => child.GetValidationErrorState()))
                {
                    if (errorState.Level != ValidationErrorLevel.None)
                    {
                        NestedErrors.Add(errorState);
                    }
                
                    NestedErrors.AddRange(errorState.NestedErrors);
                }
            }
        }

        private void UpdateCombined()
        {
            _combinedLevel = ValidationErrorLevel.None;
            
            // decide if we should include the bullet text in front
            var hasMultiple = (NestedErrors.Count + (Level != ValidationErrorLevel.None ? 1 : 0) + (CustomLevel != ValidationErrorLevel.None ? 1 : 0)) > 1;
            
            if (Level != ValidationErrorLevel.None)
            {
                if (hasMultiple)
                    _stringBuilder.Append(BulletText);
                
                _stringBuilder.AppendLine(Message);
                _combinedLevel = Level;
            }
            
            if (CustomLevel != ValidationErrorLevel.None)
            {
                if (hasMultiple)
                    _stringBuilder.Append(BulletText);
                
                _stringBuilder.AppendLine(CustomMessage);

                // Custom takes over only when it is higher, so the combined level is a maximum,
                // not an override.
                if (CustomLevel > _combinedLevel)
                    _combinedLevel = CustomLevel;
            }

            if (NestedErrors.Count > 0)
            {
                // Uses each nested error's own Level and Message, not its combined values. The
                // Count check keeps Max from running on an empty list.
                var level = NestedErrors.Max(childError => childError.Level);

                if (level > _combinedLevel)
                    _combinedLevel = level;
                
                foreach (var error in NestedErrors)
                {
                    if (hasMultiple)
                        _stringBuilder.Append(BulletText);
                    
                    _stringBuilder.AppendLine(error.Message);
                }
            }
            
            if (_stringBuilder.Length > 0)
            {
                _combinedMessage = _stringBuilder.ToString();
                // Clearing the builder keeps messages from piling up across calls. With no active
                // source the message becomes null rather than empty.
                _stringBuilder.Clear();
            }
            else
            {
                _combinedMessage = null;
            }
        }
    }
}
