/*
 * Records a tagging template change as an action plus the template and its id; Delete carries only
 * the id, leaving Template null.
 */
using LanvaLix.Config;

namespace Pelberia.Data;

/// <summary>
/// A tagging template created, updated or removed.
/// </summary>
public class TemplateOperation
{
    public enum OperationState
    {
        Add,
        Update,
        Delete,
    }

    public OperationState Action { get; private init; }

    public TaggingTemplate Template { get; private init; }

    public string TemplateId { get; private init; }

    /// <summary>
    /// Reading template.Id means a null template throws here and in Update instead of producing an
    /// operation.
    /// </summary>
    public static TemplateOperation Add(TaggingTemplate template) => new() { Action = OperationState.Add, Template = template, TemplateId = template.Id };

    public static TemplateOperation Update(TaggingTemplate template) => new() { Action = OperationState.Update, Template = template, TemplateId = template.Id };

    public static TemplateOperation Delete(string templateId) => new() { Action = OperationState.Delete, TemplateId = templateId };
}
