using Pelberia.Client.Skia.Operations;

namespace Pelberia.Client.Controls.Tagging.ViewModels;

/// <summary>
/// The click behaviour of the tagging canvas: the base canvas click operations, resolved under the
/// tagging name.
/// </summary>
public interface ITaggingClickOperationsProvider : IClickOperationsProvider;
