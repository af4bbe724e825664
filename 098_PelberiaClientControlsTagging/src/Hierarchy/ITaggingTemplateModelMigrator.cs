/*
 * Contract for attempting a migration of a saved VizCanvas2 tagging template model; the call
 * returns nothing.
 */
using Pelberia.Client.Controls.Tagging.ViewModels.Persistence.V2;

namespace Pelberia.Client.Controls.Tagging.Hierarchy;

public interface ITaggingTemplateModelMigrator
{
    void TryMigrate(VizCanvas2 savedTaggingTemplateModel);
}
