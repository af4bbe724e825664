/*
 * Defines the immutable shapes of the announcements that the service filters and shows. A shared
 * base record holds an id, a start and end date, and sport and subscription-level scopes. Image,
 * text and what's-new variants differ only in the content they carry.
 */
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using Pelberia.Editor.Model.Enums;

namespace Pelberia.Editor.ViewModel.Services;

/// <summary>
/// Id is also the key stored in the user's set of shown announcements, so two announcements sharing
/// an id would suppress each other.
/// </summary>
public abstract record Announcement(string Id,
    DateTime StartDate,
    DateTime EndDate,
    ImmutableArray<string> SpecificSportIds,
    ImmutableArray<SubscriptionLevel> SpecificScopeSubscriptionLevels);

public record ImageAnnouncement(string Id,
        DateTime StartDate,
        DateTime EndDate,
        string ImageName,
        ImmutableArray<string> SpecificSportIds,
        ImmutableArray<SubscriptionLevel> SpecificScopeSubscriptionLevels) 
    :Announcement(Id, StartDate, EndDate, SpecificSportIds, SpecificScopeSubscriptionLevels);

public record TextAnnouncement(string Id,
        DateTime StartDate,
        DateTime EndDate,
        string Message,
        ImmutableArray<string> SpecificSportIds,
        ImmutableArray<SubscriptionLevel> SpecificScopeSubscriptionLevels) 
    :Announcement(Id, StartDate, EndDate, SpecificSportIds, SpecificScopeSubscriptionLevels);
    
/// <summary>
/// Carries no content of its own; the service answers it by opening the learning pane.
/// </summary>
public record WhatsNewAnnouncement(string Id,
        DateTime StartDate,
        DateTime EndDate,
        ImmutableArray<string> SpecificSportIds,
        ImmutableArray<SubscriptionLevel> SpecificScopeSubscriptionLevels) 
    :Announcement(Id, StartDate, EndDate, SpecificSportIds, SpecificScopeSubscriptionLevels);
