/*
 * Layout template record whose Id is redeclared settable, so it can change after construction.
 */
using System;

namespace Pelberia.Editor.Model.Configuration;

public record SlideLayoutTemplateItem(string? Id, Guid SlideId, string? Title, string? TemplateDataJson, DateTimeOffset LastUsedTimestampUtc)
{
    public string? Id { get; set; } = Id;
}
