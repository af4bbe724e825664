/*
 * Chooses and builds the matrix perspectives provider for an edit from its edit type and sport.
 * GetCanHaveCustomPerspectives decides from the edit state whether custom perspectives apply.
 * Create builds either the basketball team-source provider or the generic tag-hierarchy provider
 * from the repository's tag hierarchies and calculated nodes.
 */
using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Data;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives.BasketballTeamSource;
using LanvaLix.Editor;
using LanvaLix.Sport;

namespace Pelberia.Editor.ViewModel.Services.Matrix;

public class MatrixPerspectiveProviderFactory : IMatrixPerspectiveProviderFactory
{
    /// <summary>
    /// Both methods compare this by string equality against a sport id, and a match selects the
    /// basketball path.
    /// </summary>
    private const string BasketballSportId = "570aaedc46c5d11de0f8c0bc";

    private readonly ITagHierarchyRepository _tagHierarchyRepository;

    public MatrixPerspectiveProviderFactory(ITagHierarchyRepository tagHierarchyRepository)
    {
        _tagHierarchyRepository = tagHierarchyRepository;
    }

    /// <summary>
    /// Returns true for a Compare edit whose sport matches the basketball id. Returns true for
    /// Edit, Tag or Summary only when the repository returns at least one hierarchy. Returns false
    /// for a null edit and for Compare on any other sport.
    /// </summary>
    public bool GetCanHaveCustomPerspectives(CustomerEditState? edit)
    {
        if ((edit is not null && edit.Data.EditType is EditType.Compare) &&
            edit!.Data.Sport!.Id == BasketballSportId)
            return true;

        if ((edit is not null && (edit.Data.EditType is EditType.Edit or EditType.Tag))
            || (edit is not null && edit.Data.EditType is EditType.Summary))
            return _tagHierarchyRepository.Get().Any();

        return false;
    }

    public IMatrixPerspectivesProvider Create(EditType edit, string sportId, GameRef gameData)
    {
        // Both repository reads run on every call, including one that ends in
        // NotSupportedException. Each provider receives the hierarchies as an array copied from
        // the sequence.
        var tagHierarchy = _tagHierarchyRepository.Get();
        var calculatedNodes = _tagHierarchyRepository.GetCalculatedNodes();

        // Basketball takes the team-source provider for every edit type. Summary defaults to
        // AllvsAll, all others to the hierarchies' own default rows and columns (home vs away).
        if (sportId == BasketballSportId)
        {
            var defaultPerspectiveType = edit == EditType.Summary
                ? GenericTagHierarchyDefaultPerspectiveType.AllvsAll
                : GenericTagHierarchyDefaultPerspectiveType.FromHierarchyDefinition;

            return new MatrixBasketballTeamSourcePerspectiveProvider(
                tagHierarchy.ToArray(),
                calculatedNodes,
                defaultPerspectiveType,
                gameData);
        }

        // Other sports support only Summary, Tag and Edit. Compare throws NotSupportedException.
        if (edit == EditType.Summary || edit == EditType.Tag || edit == EditType.Edit)
            return new GenericTagHierarchyMatrixPerspectivesProvider(
                tagHierarchy.ToArray(),
                calculatedNodes,
                GenericTagHierarchyDefaultPerspectiveType.AllvsAll,
                gameData);

        throw new NotSupportedException();
    }
}
