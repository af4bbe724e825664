/*
 * Supplies two validation rules for the trim points of a playlist item, each a delegate taking the
 * entered value, the data context and a culture. A value that cannot be parsed as a time span is
 * invalid; when the data context is not an ITiming, any parsable value passes. Otherwise timing
 * values are read as milliseconds, and the in and out points are kept within the item's window
 * while leaving Constants.Playback.TrimMinimumDuration between them. The private helpers are used
 * only by OutPoint; InPoint does its own null checks and arithmetic.
 */
namespace Pelberia.Editor.ViewModel.Validation
{
   using System;
   using System.Globalization;

   using Client;
   using Client.Validation;
   using Editor.Model;
   using Editor.Model.Content.Interfaces;

   /// <summary>
   /// Represents a series of reusable validation rules related to a playlist item.
   /// </summary>
   public static class PlaylistValidationRules
   {
      /// <summary>
      /// Each read of this property builds a new delegate; the checks run in order and the first
      /// failure decides the message.
      /// </summary>
      public static Func<object, object, CultureInfo, ValidationResult> InPoint => (inPointValue, dataContext, cultureInfo) =>
                                                                                   {
                                                                                      if (!inPointValue.TryParseTimeSpan(cultureInfo, out var parsedInPointValue))
                                                                                      {
                                                                                         return ValidationResult.Invalid("Invalid value.");
                                                                                      }

                                                                                      if (dataContext is ITiming timing)
                                                                                      {
                                                                                         // The negative check comes before the window checks,
                                                                                         // so a negative in point fails even when the start
                                                                                         // or end time is missing.
                                                                                         if (parsedInPointValue < TimeSpan.FromMilliseconds(0))
                                                                                         {
                                                                                            return ValidationResult.Invalid("Minimum value is 0");
                                                                                         }

                                                                                         // Without both a start and an end time no upper
                                                                                         // bound is computed, so any non-negative value
                                                                                         // passes.
                                                                                         if (timing.StartTime == null)
                                                                                         {
                                                                                            return ValidationResult.Valid;
                                                                                         }

                                                                                         if (timing.EndTime == null)
                                                                                         {
                                                                                            return ValidationResult.Valid;
                                                                                         }

                                                                                         // The in point must leave at least
                                                                                         // TrimMinimumDuration (milliseconds) before the out
                                                                                         // point, or before the window length when no out point is
                                                                                         // set. For example, an out point of 10 000 ms and a
                                                                                         // minimum of 1 000 ms give a maximum in point of 9
                                                                                         // 000 ms.
                                                                                         TimeSpan maximumInPoint = (timing.OutPointTime != null ? TimeSpan.FromMilliseconds(timing.OutPointTime.Value) : TimeSpan.FromMilliseconds(timing.EndTime.Value - timing.StartTime.Value))
                                                                                            .Add(-1d * TimeSpan.FromMilliseconds(Constants.Playback.TrimMinimumDuration));
                                                                                         // The comparison is strict, so an in point equal to
                                                                                         // the maximum passes. If the out point or window is
                                                                                         // shorter than the minimum, the maximum is negative:
                                                                                         // an out point of 500 ms with a 1 000 ms minimum
                                                                                         // gives -500 ms, and every non-negative in point
                                                                                         // then fails.
                                                                                         if (parsedInPointValue > maximumInPoint)
                                                                                         {
                                                                                            // If the renderer yields null, the message ends
                                                                                            // after "Maximum value is " because string
                                                                                            // concatenation treats null as empty.
                                                                                            var maximumValueString = CommonDataRendererHelper.TimeSpanRenderer(maximumInPoint, cultureInfo)?.ToString();
                                                                                            return ValidationResult.Invalid("Maximum value is " + maximumValueString);
                                                                                         }
                                                                                      }

                                                                                      return ValidationResult.Valid;
                                                                                   };

      /// <summary>
      /// Checks run in this order: parse, non-negative, window present, not above the window
      /// duration, not below the in point plus the minimum; the first failing check returns its
      /// message.
      /// </summary>
      public static Func<object, object, CultureInfo, ValidationResult> OutPoint => (outPointValue, dataContext, cultureInfo) =>
                                                                                    {
                                                                                       if (!outPointValue.TryParseTimeSpan(cultureInfo, out var parsedOutPointValue))
                                                                                       {
                                                                                          return ValidationResult.Invalid("Invalid value.");
                                                                                       }

                                                                                       if (dataContext is ITiming timing)
                                                                                       {
                                                                                          if (parsedOutPointValue < TimeSpan.Zero)
                                                                                          {
                                                                                             return ValidationResult.Invalid("Minimum value is 0");
                                                                                          }

                                                                                          // With a missing start or end time the out point has
                                                                                          // no bound other than the zero floor.
                                                                                          if (!TryGetTimingWindow(timing, out var startTime, out var endTime))
                                                                                          {
                                                                                             return ValidationResult.Valid;
                                                                                          }

                                                                                          // For a start of 2 000 ms and an end of 12 000 ms
                                                                                          // the duration is 10 000 ms, so 10 500 ms fails here
                                                                                          // while exactly 10 000 ms passes.
                                                                                          var duration = endTime - startTime;
                                                                                          if (IsAboveDuration(parsedOutPointValue, duration))
                                                                                          {
                                                                                             // Unlike the other messages, this maximum is
                                                                                             // rendered from the duration's milliseconds by
                                                                                             // RoundedDurationRenderer rather than by
                                                                                             // TimeSpanRenderer.
                                                                                             var maximumDuration = CommonDataRendererHelper.RoundedDurationRenderer(duration.TotalMilliseconds, cultureInfo);
                                                                                             return ValidationResult.Invalid("Maximum value is " + maximumDuration);
                                                                                          }

                                                                                          // With an in point of 3 000 ms and a 1 000 ms
                                                                                          // minimum, the smallest accepted out point is 4 000
                                                                                          // ms; an out point of 3 500 ms fails and the message
                                                                                          // shows the rendered 4 000 ms. Because the duration
                                                                                          // check comes first, a value that fails both reports
                                                                                          // the maximum.
                                                                                          var minimumOutPoint = GetMinimumOutPoint(timing);
                                                                                          if (parsedOutPointValue < minimumOutPoint)
                                                                                          {
                                                                                             var minimumValueString = CommonDataRendererHelper.TimeSpanRenderer(minimumOutPoint, cultureInfo)?.ToString();
                                                                                             return ValidationResult.Invalid("Minimum value is " + minimumValueString);
                                                                                          }
                                                                                       }

                                                                                       return ValidationResult.Valid;
                                                                                    };

      /// <summary>
      /// Compares total milliseconds as doubles; a value equal to the duration is not above it.
      /// </summary>
      private static bool IsAboveDuration(TimeSpan parsedOutPointValue, TimeSpan duration)
      {
         return parsedOutPointValue.TotalMilliseconds > duration.TotalMilliseconds;
      }

      private static TimeSpan GetMinimumOutPoint(ITiming timing)
      {
         // An unset in point counts as zero, so the minimum out point is then TrimMinimumDuration
         // itself.
         var inPoint = timing.InPointTime.HasValue ? TimeSpan.FromMilliseconds(timing.InPointTime.Value) : TimeSpan.Zero;
         return inPoint.Add(TimeSpan.FromMilliseconds(Constants.Playback.TrimMinimumDuration));
      }

      private static bool TryGetTimingWindow(ITiming timing, out TimeSpan startTime, out TimeSpan endTime)
      {
         // Both ends must be set; the out parameters are still assigned zero because C# requires
         // every out parameter to be set before the method returns.
         if (timing.StartTime == null || timing.EndTime == null)
         {
            startTime = TimeSpan.Zero;
            endTime = TimeSpan.Zero;
            return false;
         }

         // Stored times are millisecond counts, and OutPoint uses their difference, EndTime minus
         // StartTime, as the allowed duration.
         startTime = TimeSpan.FromMilliseconds(timing.StartTime.Value);
         endTime = TimeSpan.FromMilliseconds(timing.EndTime.Value);
         return true;
      }
   }
}
