/*
 * Extension methods that add or remove a shape id in one of three link-id arrays on a
 * configuration: activation, deactivation or exclusive. Each single-id method checks for nulls and
 * then assigns the result of the private Add or Remove helper back to the property. The
 * exclusive-link overloads that take an array call the single-id versions once per id, so each id
 * gets the same null checks.
 */
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Controls.Tagging.ViewModels;

/// <summary>
/// Adds or removes one shape id in a configuration's link ids when a link is drawn or deleted.
/// The arrays are replaced, not changed in place, so the change is raised; an id is kept once, and
/// a missing configuration or id changes nothing.
/// </summary>
public static class LinkIdsExtensions
{
    public static void AddIdToActivationLinks(this IActivationLinkableShapeConfiguration? configuration, string? id)
    {
        if (configuration != null && id != null)
            configuration.ActivationLinkIds = Add(configuration.ActivationLinkIds, id);
    }

    public static void RemoveIdFromActivationLinks(this IActivationLinkableShapeConfiguration? configuration, string? id)
    {
        if (configuration != null && id != null)
            configuration.ActivationLinkIds = Remove(configuration.ActivationLinkIds, id);
    }

    public static void AddIdToDeactivationLinks(this IDeactivationSourceLinkableShapeConfiguration? configuration, string? id)
    {
        if (configuration != null && id != null)
            configuration.DeactivationLinkIds = Add(configuration.DeactivationLinkIds, id);
    }

    public static void RemoveIdFromDeactivationLinks(this IDeactivationSourceLinkableShapeConfiguration? configuration, string? id)
    {
        if (configuration != null && id != null)
            configuration.DeactivationLinkIds = Remove(configuration.DeactivationLinkIds, id);
    }

    public static void AddIdToExclusiveLinks(this IExclusiveLinkableShapeConfiguration? configuration, string? id)
    {
        if (configuration != null && id != null)
            configuration.ExclusiveLinkIds = Add(configuration.ExclusiveLinkIds, id);
    }

    public static void RemoveIdFromExclusiveLinks(this IExclusiveLinkableShapeConfiguration? configuration, string? id)
    {
        if (configuration != null && id != null)
            configuration.ExclusiveLinkIds = Remove(configuration.ExclusiveLinkIds, id);
    }

    /// <summary>
    /// A null ids array is treated as empty. A null configuration turns every call into a no-op.
    /// </summary>
    public static void AddIdToExclusiveLinks(this IExclusiveLinkableShapeConfiguration? configuration, string[]? ids)
    {
        foreach (var id in ids ?? [])
            configuration.AddIdToExclusiveLinks(id);
    }

    public static void RemoveIdFromExclusiveLinks(this IExclusiveLinkableShapeConfiguration? configuration, string[]? ids)
    {
        foreach (var id in ids ?? [])
            configuration.RemoveIdFromExclusiveLinks(id);
    }

    /// <summary>
    /// An id already present returns the same array, so it is never added twice. A null array
    /// starts empty. For example, ["a"] plus "b" gives ["a","b"], and ["a"] plus "a" gives ["a"].
    /// </summary>
    private static string[] Add(string[]? ids, string id) =>
        ids?.Contains(id) == true ? ids : [.. ids ?? [], id];

    /// <summary>
    /// Drops every copy of the id, and a null array becomes an empty array, not null. For example,
    /// ["a","b","a"] minus "a" gives ["b"].
    /// </summary>
    private static string[] Remove(string[]? ids, string id) =>
        ids?.Where(x => x != id).ToArray() ?? [];
}
