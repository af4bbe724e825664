/*
 * Builds a result table from an HTML-encoded XML string.
 */
using CalsaNix;
using System;
using System.Linq.Expressions;
using Serilog;
using Pelberia.VideoExpress.Model.Extensions;
using Pelberia.VideoExpress.Model.Models.Attributes;
using System.Web;
using Pelberia.VideoExpress.Model.Models;

namespace Pelberia.VideoExpress.Model.Mappings
{
    public static class TableParser
    {
        public static MDataTable ParseTableResult(string result)
        {
            if (result == null)
                return null;

            MDataTable mDataTable = null;
            // Entities are decoded first, then only the text after the first "?>" goes to
            // MDataTable. For example, "&lt;?xml version=&quot;1.0&quot;?&gt;&lt;rows/&gt;" gives
            // "<rows/>".
            var decoded = HttpUtility.HtmlDecode(result);
            // xml processing instruction that indicates the xml pattern for columns/rows
            const string columnsMarker = "?>";
            var columnsIndex = decoded.IndexOf(columnsMarker, StringComparison.OrdinalIgnoreCase);
            // Without the marker the result is null, the same as for null input.
            if (columnsIndex != -1)
                mDataTable = new MDataTable(decoded.Substring(columnsIndex + columnsMarker.Length));

            return mDataTable;

        }
    }
}
