/*
 * Compares tag definitions for output. Two match when their sub-tag text agrees and, if the
 * category is editable, their categories share an Id; otherwise the tag Ids must match. The hash
 * picks the category or model Id the same way and mixes in the sub-tag text by multiplying by 397
 * and xor-ing.
 */
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Skia.ViewModels.PropertiesViewModels;
using Pelberia.Client.Skia.Shapes;

namespace Pelberia.Client.Controls.Tagging.ViewModels.ViewModels;

public class TagDefinitionOutputEqualityComparer : IEqualityComparer<TagDefinitionViewModel>
{
    public static TagDefinitionOutputEqualityComparer Instance { get; } = new TagDefinitionOutputEqualityComparer();

    private TagDefinitionOutputEqualityComparer()
    {
    }

    public bool Equals(TagDefinitionViewModel x, TagDefinitionViewModel y)
    {
        if (x.EditableSubTag != y.EditableSubTag)
        {
            return false;
        }

        // The editable flag is taken from y's category only.
        return (y.Category.Model.IsEditable ? x.Category.Model.Id == y.Category.Model.Id : x.Id == y.Id);
    }

    public int GetHashCode(TagDefinitionViewModel obj)
    {
        int numToReturn = 0;
        if (obj.Category.Model.IsEditable)
        {
            numToReturn = obj.Category.Model.Id.GetHashCode();
        }
        else
        {
            numToReturn = obj.Model.Id.GetHashCode();
        }

        if (obj.EditableSubTag != null)
        {
            numToReturn = (numToReturn * 397) ^ obj.EditableSubTag.GetHashCode();
        }

        return numToReturn;
    }
}
