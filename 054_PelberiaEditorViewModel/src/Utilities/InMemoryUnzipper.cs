/*
 * Reads a zip archive from disk and turns each entry that passes the optional name filter into an
 * item through the caller's factory. It stops at the first entry that would push the total
 * uncompressed size, one entry's compression ratio or the entry count past its limit. The result
 * flag names the limit that stopped it, and the items built before that point are still returned.
 */
namespace Pelberia.Editor.ViewModel.Utilities
{
   using System;
   using System.Collections.Generic;
   using System.IO;
   using System.IO.Compression;
   using System.Linq;

   using ViewModel.Dialogs.Media;

   /// <summary>
   /// A utility class for operating on zip archives.
   /// </summary>
   public static class InMemoryUnzipper
   {
      public enum UnzipResult
      {
         Ok,
         EntriesCountLimitReached,
         DiskSizeLimitReached,
         CompressionRatioLimitReached
      }

      public static (UnzipResult, IEnumerable<T>) Unzip<T>(string zipFilePath, Func<Stream, string, T> createItem, Func<string, bool>? nameFilter = null, double compressionRatioLimit = double.MaxValue, long diskSizeLimit = 100_000_000_000, int entriesCountLimit = 10_000) where T : FileViewModel
      {
         var result = UnzipResult.Ok;
         var items = new List<T>();
         var accumulatedSize = 0L;
         var entriesCount = 0;

         using var archive = ZipFile.OpenRead(zipFilePath);
         foreach (var entry in archive.Entries.Where(x => nameFilter == null || nameFilter(x.Name)))
         {
            // The stream is disposed at the end of each iteration, so createItem must read
            // everything it needs before it returns, for instance through CopyToMemoryStream.
            using var stream = entry.Open();

            // Sizes come from the archive's reported uncompressed length; the entry that crosses
            // the limit counts toward the total but is not added.
            accumulatedSize += entry.Length;
            if (accumulatedSize > diskSizeLimit)
            {
               result = UnzipResult.DiskSizeLimitReached;
               break;
            }

            // An entry whose uncompressed size exceeds its compressed size by more than the ratio
            // limit stops the unzip.
            if (entry.CompressedLength > 0 && (double)entry.Length / entry.CompressedLength > compressionRatioLimit)
            {
               result = UnzipResult.CompressionRatioLimitReached;
               break;
            }

            // Counting happens only after both size checks pass, so with the default limit of 10
            // 000 the 10 001st accepted entry stops the loop.
            entriesCount++;
            if (entriesCount > entriesCountLimit)
            {
               result = UnzipResult.EntriesCountLimitReached;
               break;
            }

            items.Add(createItem(stream, entry.Name));
         }

         return (result, items);
      }

      public static MemoryStream CopyToMemoryStream(this Stream source)
      {
         var ms = new MemoryStream();

         // After the copy, the returned stream's position is at its end, so a reader must reset
         // Position to 0 first; the source is closed here and must not be used by the caller
         // afterwards.
         source.CopyTo(ms, 1024);
         source.Close();

         return ms;
      }
   }
}
