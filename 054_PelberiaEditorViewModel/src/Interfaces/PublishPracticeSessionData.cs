using System;

namespace Pelberia.Editor.ViewModel.Interfaces;

/// <summary>
/// Provides metadata required for publishing a practice session, including
/// the session title, date, and associated site.
/// </summary>
/// <param name="Title">The title of the practice session.</param>
/// <param name="Date">The date on which the practice session was conducted.</param>
/// <param name="SiteDisplay">The display name of the site where the practice session took place.</param>
public record PublishPracticeSessionData(
    string Title, 
    DateTime Date, 
    string SiteDisplay);
