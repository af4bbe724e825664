/*
 * Builds sort paths under a row's Order object, and a grid filter that hides rows below a
 * possession threshold.
 */
namespace TelvaRia.Core.ViewModels.DataPanel;

public static class ReportsCollectionViewHelper
{
    public static string GetReportsOrderFieldFullName(string orderFieldName)
    {
        return $"Order.{orderFieldName}";
    }

    public static Func<object, bool> GetReportsFilteringPredicate(int minPossessions)
    {
        return (object item) =>
               {
                   IReportRow rootViewModel = (IReportRow) item;
                   IReportRow root = rootViewModel.ParentRow ?? rootViewModel;

                   // Direct children are judged by their parent's possessions and deeper rows
                   // always pass. With min 10, a root with 8 possessions and its children are
                   // hidden.
                   return root is Games.EmptyReportLineViewModel ||
                          root.ParentRow != null ||
                          !(root.Model.Possessions < minPossessions);
               };
    }
}
