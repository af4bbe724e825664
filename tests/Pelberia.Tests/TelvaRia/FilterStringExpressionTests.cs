/*
 * Checks the clauses DataFilterStringExpression.Build writes: one value gives eq, several give in
 * with a bracketed list, and CompareOptions.Nin gives nin. Or joins clauses in parentheses, skips
 * empty ones, and leaves a lone clause bare, as when Build gets no values.
 */
using TelvaRia.Model.DataFilters.Expressions;

namespace Pelberia.Tests.TelvaRia;

// The basketball filters send their selection to the data server as a filter string.
public class FilterStringExpressionTests
{
    [Fact]
    public void SelectedValuesBecomeOneClauseAndNoneDropsIt()
    {
        Assert.Equal("game eq 3", DataFilterStringExpression.Build("game", 3u));
        Assert.Equal("game in [3,4,9]", DataFilterStringExpression.Build("game", 3u, 4u, 9u));
        Assert.Equal("game nin [3,4]", DataFilterStringExpression.Build("game", CompareOptions.Nin, 3u, 4u));
        Assert.Equal("(team eq 1 or season eq 2)", DataFilterStringExpression.Or(new[] { "team eq 1", "", "season eq 2" }));
        Assert.Equal("team eq 1", DataFilterStringExpression.Or(new[] { "team eq 1", DataFilterStringExpression.Build<uint>("game") }));
    }
}
