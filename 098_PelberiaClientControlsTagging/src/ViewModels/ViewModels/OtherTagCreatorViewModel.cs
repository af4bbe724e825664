/*
 * Creates a tag under the hierarchy category named OtherKey from typed text. This happens on the
 * command, or once the text has been unchanged for two seconds, via a throttled subject observed
 * on the UI thread. Both paths share one routine. It does nothing for blank text or a missing
 * category. Otherwise it adds the trimmed text as a selected tag, registers it with the tags
 * container and clears the text.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Input;
using ReactiveUI;
using Pelberia;

namespace Pelberia.Client.Controls.Tagging.ViewModels.ViewModels;

public class OtherTagCreatorViewModel : ReactiveObject
{
    public ICommand CreateNewOtherTagCommand { get; }

    private string _newOtherTagText;
    public TagHierarchyContainerViewModel TaggingHierarchy { get; set; }

    public string NewOtherTagText
    {
        get => _newOtherTagText;
        set
        {
            // Only real changes reach the subject, so setting the same text does not restart the
            // throttle.
            if (_newOtherTagText != value)
            {
                _newOtherTagText = value;
                _newOtherTagTextSubject.OnNext(value);
            }
        }
    }

    private readonly ITagDefinitionsContainerViewModel _tagsContainer;

    public OtherTagCreatorViewModel(ITagDefinitionsContainerViewModel tagsContainer,
        TagHierarchyContainerViewModel taggingHierarchy)
    {
        _tagsContainer = tagsContainer;
        TaggingHierarchy = taggingHierarchy;
        CreateNewOtherTagCommand = ReactiveCommand.Create(TryCreateNewOtherTagCommand);
        _newOtherTagTextSubject.Throttle(TimeSpan.FromSeconds(2)).ObserveOnUI()
            .Subscribe(_ => TryCreateNewOtherTagCommand());
    }

    private readonly Subject<string> _newOtherTagTextSubject = new();

    private void TryCreateNewOtherTagCommand()
    {
        if (string.IsNullOrWhiteSpace(NewOtherTagText))
        {
            return;
        }

        var otherTc = TaggingHierarchy.TagCategories.FirstOrDefault(tc => tc.Name == TaggingCanvasHierarchyUpdater.OtherKey);

        if (otherTc == null)
        {
            return;
        }

        var tagNode = otherTc.AddNewEmptyTag();
        tagNode.EditableSubTag = NewOtherTagText.Trim();
        tagNode.IsSelected = true;
        _tagsContainer.AppendNewTag(tagNode);
        // Clearing also pushes null through the subject. When the throttle fires on it, the
        // blank-text check returns early.
        NewOtherTagText = null;
        this.RaisePropertyChanged(nameof(NewOtherTagText));
    }
}
