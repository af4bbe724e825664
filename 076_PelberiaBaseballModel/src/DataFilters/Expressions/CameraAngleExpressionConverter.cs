/*
 * Turns a camera-angle filter into a string expression over the selected angles, each cast to its
 * integer value. In Or mode an event matches if any selected angle appears either inside a
 * "videotracks" sub-match or on the event's own "videocameraangle" field. In And mode with several
 * angles, every angle must be found inside "videotracks", each checked by a separate match.
 */
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;

namespace Pelberia.Baseball.Model.DataFilters.Expressions;

public sealed class CameraAngleExpressionConverter : IDataFilterExpressionConverter<CameraAngleFilter, DataFilterStringExpression>
{
    public DataFilterStringExpression GetExpression(CameraAngleFilter filter, FilterExpressionContext context = FilterExpressionContext.Default)
    {
        ModelContract.RequiresArgumentNotNull(filter != null, nameof(filter));

        var selectedAngles = filter.AllFacets
            .Cast<ISelectableModel<VideoCameraAngle>>()
            .Where(facet => facet.IsSelected)
            .Select(facet => (int)facet.Model)
            .ToArray();
        // With no angle selected, the empty string is returned as the expression rather than null.
        if (!selectedAngles.Any())
        {
            return "";
        }

        switch (filter.FilterMode)
        {
            case CameraAngleFilter.CameraAngleFilterMode.Or:
                // The filter expression is semantically equivalent between "live at bat event" and "videotracks" query objects.
                return DataFilterStringExpression.Or(
                    DataFilterStringExpression.Match("videotracks",  DataFilterStringExpression.Build("videocameraangle", selectedAngles)),
                    DataFilterStringExpression.Build("videocameraangle", selectedAngles));
            case CameraAngleFilter.CameraAngleFilterMode.And:
                // A single angle needs no per-angle conjunction, so it produces the same
                // expression as Or mode and still checks the event's own angle field.
                if (selectedAngles.Length == 1)
                {
                    return DataFilterStringExpression.Or(
                        DataFilterStringExpression.Match("videotracks",  DataFilterStringExpression.Build("videocameraangle", selectedAngles)),
                        DataFilterStringExpression.Build("videocameraangle", selectedAngles));
                }

                // Example: angles {1, 3} give Match(videotracks, angle 1) AND Match(videotracks,
                // angle 3), so both angles must be present among the video tracks.
                return DataFilterStringExpression.And(selectedAngles.Select(angle =>
                    DataFilterStringExpression.Match("videotracks",  DataFilterStringExpression.Build("videocameraangle", angle))));
            default:
                throw new InvalidOperationException($"Provided filter mode is not supported - {filter.FilterMode}.");
        }
    }
}
