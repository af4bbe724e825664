/*
 * Builds the query for the combined play types, drive directions and post-ups filter by converting
 * each part and joining the three with And. Play types go through the play-types converter. Drive
 * directions and post-ups share one PlaysAndRootsExpressionConverter, which keeps no per-call
 * state of its own.
 */
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Expressions.Converters;
using TelvaRia.Model.DataFilters.PlayTypes;
using TelvaRia.Model.DataFilters.PlayTypesDriveDirections;

namespace TelvaRia.Model.DataFilters.DerivedFromAfterPass
{
    public sealed class PlayTypesDriveDirectionsExpressionConverter : DataFilterExpressionConverter<PlayTypesDriveDirectionsFilter, DataFilterStringExpression>
    {
        public override DataFilterStringExpression GetExpression(PlayTypesDriveDirectionsFilter filter)
        {
            ModelContract.RequiresArgumentNotNull(filter != null, nameof(filter));

            var playTypesExpressionConverter = new PlayTypesFilterExpressionConverter
            {
                Context = Context
            };

            var playsAndRootsExpressionConverter = new PlaysAndRootsExpressionConverter
            {
                Context = Context
            };

            var playTypesExpression = playTypesExpressionConverter.GetExpression(filter.PlayTypesFilter);
            // An empty drive-directions or post-up selection comes back from that converter as
            // Empty.
            var drivesExpression = playsAndRootsExpressionConverter.GetExpression(filter.DriveDirectionsFilter);
            var postUpsExpression = playsAndRootsExpressionConverter.GetExpression(filter.PostUpsFilter);

            return DataFilterStringExpression.And(playTypesExpression, drivesExpression, postUpsExpression);
        }
    }
}
