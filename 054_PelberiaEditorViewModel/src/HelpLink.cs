namespace Pelberia.Editor.ViewModel;

/// <summary>
/// The help menu's destinations; AppMenuViewModel maps each to its address.
/// </summary>
public enum HelpLink
{
    SelfPacedCourse,
    FeatureArticles,
    Videos,
    Webinars,
    ReleaseNotes,
    SystemRequirements,
    SubmitFeedback,
    TeamSite
}
