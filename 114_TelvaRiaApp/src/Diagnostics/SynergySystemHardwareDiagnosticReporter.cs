/*
 * Turns the computers held in storage into a stream of notification lists about their hardware
 * connections. Diagnostics merges three sources. The first is a reset that emits an empty list
 * when the CheckHardwareConnections option changes. The second is a check that runs three seconds
 * after the filtered device set or its statuses stop changing. The third is a periodic re-check
 * timed by RefreshInterval. Both check branches drop Scorebug and PlayByPlay devices, call
 * PingDevices(5000), evaluate the results and fold the resulting notification items into a list. A
 * last step keeps, for each device type, only the items in that type's highest category, and
 * relabels lower ones as warnings.
 */
namespace TelvaRia.App.Diagnostics;

using TelvaRia.Core;
using Pelberia.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;

/// <summary>
/// Exposes RefreshInterval so it can be changed from outside. The periodic branch reads it again
/// each time its device collection emits and builds a new timer from it. A change therefore takes
/// effect at the next such emission, when Switch drops the old timer. Because Switch also restarts
/// the timer on every collection change, a periodic check always comes a full interval after the
/// latest change.
/// </summary>
public interface ISystemHardwareDiagnosticReporter : ISynergyDiagnosticReporter
{
    public RefreshIntervalType RefreshInterval { get; set; } 
}

/// <summary>
/// Diagnostics is an expression-bodied property, so each read builds a new pipeline, and nothing
/// runs until a subscriber attaches. In both check branches the fast branch throttles on the
/// ObserveOn scheduler and the periodic timer ticks on SubscribeOn. The ping and evaluation steps
/// are invoked after ObserveOn.
/// </summary>
public class SynergySystemHardwareDiagnosticReporter(ISynergyApplication application, IScheduler? subscribeOn, IScheduler? observeOn) : SynergyDiagnosticReporter(subscribeOn, observeOn), ISystemHardwareDiagnosticReporter
{
    /// <summary>
    /// Read when the Diagnostics pipeline is built. The slow refresh period below is 5 × the enum's
    /// integer value, in minutes.
    /// </summary>
    public RefreshIntervalType RefreshInterval { get; set; } = RefreshIntervalType.FiveMinutes;
    /// <summary>
    /// Read from the system options on every access with no caching, so it always follows the
    /// option's current value.
    /// </summary>
    public override bool IsReporting => application.System.Options.CheckHardwareConnections;
    /// <summary>
    /// Set to 1, well below the 99 that AppUpdateIndicator uses.
    /// </summary>
    public override int SortOrder => 1;

    /// <summary>
    /// The first source emits an empty list whenever the CheckHardwareConnections option changes,
    /// so the display resets at once. The second source re-evaluates devices shortly after any
    /// change.
    /// </summary>
    public override IObservable<IString?> Diagnostics => Observable.Merge(application.System.Options.WhenAnyValue(x => x.CheckHardwareConnections)
                                                                                   .Select(x => (IList: new Notification.List(), hasError: false)),
                                                                           application.Storage.Computers
                                                                                       .Connect()
                                                                                       .AsObservableCache()
                                                                                       .Connect()
                                                                                       .Transform(x => x.Map())
                                                                                       .AutoRefresh(x => x.CheckHardwareConnections)
                                                                                       .Filter(x => x.CheckHardwareConnections)
                                                                                       .AutoRefresh(x => x.HardwareStatus)
                                                                                       .ToCollection()
                                                                                       .Throttle(TimeSpan.FromSeconds(3), ObserveOn)
                                                                                       .ObserveOn(ObserveOn)
                                                                                       .Select(devices => devices.Where(x => x is not Scorebug && x is not PlayByPlay)
                                                                                                                 .PingDevices(5000)
                                                                                                                 .EvaluateHardwareConnections()
                                                                                                                 .ToNotificationDetails(application))
                                                                                       .TransformMany(x => x)
                                                                                       .DistinctUntilChanged()
                                                                                       .Scan((IList: new Notification.List(), hasError: false), (accumulator, errorItem) =>
                                                                                       {
                                                                                           // Any category above Information, by enum value,
                                                                                           // sets hasError and flags the item. That flag later
                                                                                           // keeps the item from being relabelled as a warning.
                                                                                           if (errorItem.Category > NotificationCategory.Information)
                                                                                           {
                                                                                               accumulator.hasError = true;
                                                                                               errorItem.ErrorNotifier = true;
                                                                                           }

                                                                                           // Records are flagged whatever their category, so an
                                                                                           // Information-level record keeps its own category in
                                                                                           // the final step.
                                                                                           if (errorItem.IsRecord)
                                                                                               errorItem.ErrorNotifier = true;

                                                                                           // Items whose status code contains "checking" in any
                                                                                           // letter case are left out of the list, so
                                                                                           // in-progress checks never appear. They have still
                                                                                           // been flagged and counted towards hasError above.
                                                                                           if (!errorItem.StatusCode.ToLower().Contains("checking"))
                                                                                               accumulator.IList.Add(errorItem);

                                                                                           // The accumulator is a value tuple, so the changed
                                                                                           // copy must be returned to carry hasError forward.
                                                                                           // The list inside it is one object, created with the
                                                                                           // seed when the pipeline is built, and shared by
                                                                                           // every step of this branch.
                                                                                           return accumulator;
                                                                                       })
                                                                                       .Merge(application.Storage.Computers
                                                                                               .Connect()
                                                                                               .AsObservableCache()
                                                                                               .Connect()
                                                                                               .Transform(x => x.Map())
                                                                                               .AutoRefresh(x => x.CheckHardwareConnections)
                                                                                               .Filter(x => x.CheckHardwareConnections)
                                                                                               .AutoRefresh(x => x.HardwareStatus)
                                                                                               .ToCollection()
                                                                                               .Select(devices => Observable.Timer(TimeSpan.FromMinutes(5 * (int)RefreshInterval), TimeSpan.FromMinutes(5 * (int)RefreshInterval), SubscribeOn).Select(_ => devices)).Switch()
                                                                                               .ObserveOn(ObserveOn)
                                                                                               .Select(devices => devices.Where(x => x is not Scorebug && x is not PlayByPlay)
                                                                                                                         .PingDevices(5000)
                                                                                                                         .EvaluateHardwareConnections()
                                                                                                                         .ToNotificationDetails(application))
                                                                                               .TransformMany(x => x)
                                                                                               .DistinctUntilChanged()
                                                                                               .Scan((IList: new Notification.List(), hasError: false), (accumulator, errorItem) =>
                                                                                               {
                                                                                                   // Same rules as the fast branch. This branch
                                                                                                   // re-pings on the slower RefreshInterval timer,
                                                                                                   // so devices get re-checked even when nothing has
                                                                                                   // changed.
                                                                                                   if (errorItem.Category > NotificationCategory.Information)
                                                                                                   {
                                                                                                       accumulator.hasError = true;
                                                                                                       errorItem.ErrorNotifier = true;
                                                                                                   }

                                                                                                   if (errorItem.IsRecord)
                                                                                                       errorItem.ErrorNotifier = true;

                                                                                                   if (!errorItem.StatusCode.ToLower().Contains("checking"))
                                                                                                       accumulator.IList.Add(errorItem);

                                                                                                   // Each branch has its own seed list. After the
                                                                                                   // merge, the final step therefore sees whichever
                                                                                                   // branch emitted last, never a union of the two
                                                                                                   // lists.
                                                                                                   return accumulator;
                                                                                               }))).Select(x => x.IList).LogErrors()
                                                                                               .Select(detailList =>
                                                                                               {
                                                                                                   // A new list is built for each emission. Its items
                                                                                                   // are the same objects as in the accumulated list,
                                                                                                   // so the category and message changes made below
                                                                                                   // stay on them.
                                                                                                   var items = new Notification.List();
                                                                                                   foreach (Notification? item in detailList)
                                                                                                   {
                                                                                                       // Items below Error take this branch and may be
                                                                                                       // relabelled. Error and above go to the else branch,
                                                                                                       // which keeps categories and only rewrites one
                                                                                                       // message.
                                                                                                       if (item.Category < NotificationCategory.Error)
                                                                                                       {
                                                                                                           // Items with a DeviceType of zero or less are
                                                                                                           // dropped in both branches.
                                                                                                           if (item.DeviceType > 0)
                                                                                                           {
                                                                                                               // Finds the highest category among all items sharing
                                                                                                               // this item's device type, and is recomputed for
                                                                                                               // each item. For example, if one type has items at
                                                                                                               // Information and at Error, the result is Error, so
                                                                                                               // that type's Information item is not kept.
                                                                                                               NotificationCategory? category = detailList.Where(y => y.DeviceType == item.DeviceType)
                                                                                                                                                          .GroupBy(y => y.Category)
                                                                                                                                                          .OrderByDescending(y => y.Key)
                                                                                                                                                          .Select(y => y.Key)
                                                                                                                                                          .FirstOrDefault();

                                                                                                               // Only items at their type's highest category
                                                                                                               // survive. If several items of a type share that
                                                                                                               // category, all of them are kept.
                                                                                                               if (item.Category == category || (category == null && item.DeviceType == 84))
                                                                                                               {
                                                                                                                   // Unflagged survivors, meaning those at or below
                                                                                                                   // Information that are not records, are shown as
                                                                                                                   // Warning.
                                                                                                                   if (!item.ErrorNotifier)
                                                                                                                       item.Category = NotificationCategory.Warning;

                                                                                                                   // Survivors are added in input order; relabelling
                                                                                                                   // does not move them.
                                                                                                                   items.Add(item);
                                                                                                               }
                                                                                                           }
                                                                                                       }
                                                                                                       else
                                                                                                       {
                                                                                                           if (item.DeviceType > 0)
                                                                                                           {
                                                                                                               NotificationCategory? category = detailList.Where(y => y.DeviceType == item.DeviceType)
                                                                                                                                                          .GroupBy(y => y.Category)
                                                                                                                                                          .OrderByDescending(y => y.Key)
                                                                                                                                                          .Select(y => y.Key)
                                                                                                                                                          .FirstOrDefault();

                                                                                                               // An Error-or-above item is kept only when no item
                                                                                                               // of its device type has a higher category.
                                                                                                               if (item.Category == category)
                                                                                                               {
                                                                                                                   // For device type 84 the message is replaced by the
                                                                                                                   // localized text resolved from the
                                                                                                                   // Notifications_RecordingSystemIsDown key.
                                                                                                                   if (item.DeviceType == 84)
                                                                                                                       item.Message = LanguageProvider.Resolve("Notifications_RecordingSystemIsDown");

                                                                                                                   // Unlike the lower branch, items kept here keep
                                                                                                                   // their own category.
                                                                                                                   items.Add(item);
                                                                                                               }
                                                                                                           }
                                                                                                       }
                                                                                                   }

                                                                                                   // An empty input, including the list emitted by the
                                                                                                   // reset source, yields an empty result.
                                                                                                   return items;
                                                                                               });
}
