/*
 * Adds AppContainer extension methods, each returning a new registration builder bound to that
 * container.
 */
using TelvaRia.App.Utilities;

namespace TelvaRia.App.Extensions;

public static class AppContainerExtensions
{
    /// <summary>
    /// TIViewModel cannot be inferred from the container, so callers must supply it explicitly.
    /// </summary>
    public static OrderedRegistrationBuilder<TIViewModel> OrderedRegistrationBuilder<TIViewModel>(this AppContainer container) => new(container);
    public static TagsRegistrationBuilder TagsRegistrationBuilder(this AppContainer container) => new(container);
    public static PlayTypeTagsRegistrationBuilder PlayTypeTagsRegistrationBuilder(this AppContainer container) => new(container);
    public static DefenseHalfCourtTagsRegistrationBuilder DefenseHalfCourtTagsRegistrationBuilder(this AppContainer container) => new(container);
}
