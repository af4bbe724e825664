using Pelberia.Data;
using System;

namespace Pelberia.Editor.Model.Events;

/// <summary>
/// Tells subscribers that a new tagging template was created.
/// </summary>
public class NewTaggingTemplateCreatedEventArgs : EventArgs
{
    public string TemplateId { get; }

    /// <summary>
    /// Source tag set id used when the new template was created as a duplicate.
    /// Null indicates a normal new template creation.
    /// </summary>
    public string CreatedAsDuplicateOfTemplateId { get; }

    /// <summary>
    /// Leaving the second argument out gives the normal, not duplicated, creation path.
    /// </summary>
    public NewTaggingTemplateCreatedEventArgs(string templateId, string createdAsDuplicateOfTemplateId = null)
    {
        TemplateId = templateId;
        CreatedAsDuplicateOfTemplateId = createdAsDuplicateOfTemplateId;
    }
}
