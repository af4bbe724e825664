/*
 * Builds CSV text in memory: a header row, then one record per item with its values in enumeration
 * order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using CsvHelper;

namespace Pelberia.Editor.Services.Content.Export
{
    public static class CsvFormatter
    {
        public static async Task<string> Format(IEnumerable<string> headers, IEnumerable<IEnumerable<object>> items,  CultureInfo cultureInfo)
        {
            await using var writer = new StringWriter();
            // Passing false keeps the StringWriter open when the CsvWriter is disposed.
            await using var csv = new CsvWriter(writer, cultureInfo, false);
            
            foreach (var h in headers)
                csv.WriteField(h);
                
            await csv.NextRecordAsync();

            foreach (var item in items)
            {
                foreach (var property in item)
                    csv.WriteField(property);

                await csv.NextRecordAsync();
            }

            // Flushing first ensures buffered fields are in the text. With no items, the result is
            // the header row alone.
            await csv.FlushAsync();
                
            return writer.ToString();
        }
    }
}
