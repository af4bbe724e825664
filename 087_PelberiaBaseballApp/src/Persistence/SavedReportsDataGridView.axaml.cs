using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml;
using Pelberia.Baseball.Core.ViewModels.Persistence;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Common;
using Pelberia.Controls.Converters;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Baseball.App.Persistence;

public sealed partial class SavedReportsDataGridView : UserControl
{
    public SavedReportsDataGridView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }

    /// <summary>
    /// Converter to determine if the blue dot indicator should be visible for a report.
    /// The blue dot indicates that a report is new (not known to the user yet).
    /// </summary>
    /// <remarks>
    /// This converter takes four parameters:
    /// <list type="bullet">
    /// <item><description><paramref name="reportId"/> - The ID of the report to check</description></item>
    /// <item><description><paramref name="name"/> - The name of the report to check</description></item>
    /// <item><description><paramref name="isMyReportTab"/> - Indicates whether the current report is in the "My Report" tab; if so, the blue dot is considered not visible</description></item>
    /// <item><description><paramref name="knownReportsIds"/> - Array of known report IDs to compare against</description></item>
    /// </list>
    /// The indicator is visible if there are no known report IDs or the report's Id is not found
    /// in the <paramref name="knownReportsIds"/> array.
    /// </remarks>
    public static IMultiValueConverter IsBlueDotVisible { get; }
        = new FuncValuesConverter<string, string, bool, string[], bool>((reportId, name, isMyReportTab, knownReportsIds) =>
        {
            // The dot never shows on the My Report tab, whatever the known IDs hold.
            if (isMyReportTab)
            {
                return false;
            }

            // A null or empty list of known IDs means nothing is known yet, so every report gets
            // the dot.
            if (knownReportsIds is not { Any: true })
            {
                return true;
            }

            return !knownReportsIds.Contains(reportId);
        });

    /// <summary>
    /// Returns the full name corresponding to the user reference in the source report data grid object.
    /// </summary>    
    public static IMultiValueConverter UserIdConverter { get; } = new FuncValuesConverter<UserReference, User, IEnumerable<User>, string>(
           (userRef, currentUser, users) =>
           {
               // Without a user reference or a current user Id, the cell stays blank even if the
               // list could resolve the name.
               if (userRef is null || string.IsNullOrEmpty(currentUser?.Id.Id))
               {
                   return string.Empty;
               }
               // Users must hold at most one entry per Id, since SingleOrDefault throws when two
               // match.
               var user = users.SingleOrDefault(f => f.Id == userRef.Id);

               // A user missing from the list falls back to the name stored on the reference, then
               // to an empty string.
               return user is null ? (userRef.Name ?? "") : user.FullUserName;
           });

    public static IMultiValueConverter SharedWithConverter { get; } = new FuncValuesConverter<List<AppStoragePermission>, string, User, object?, string>(
           (permissions, reportOwner, currentUser, _) =>
           {
               if (permissions is null)
               {
                   return string.Empty;
               }

               // Only exactly one permission takes the singular label; three give "3 Users" plus
               // the suffix.
               bool isSingleUser = permissions.Count() == 1;
               var userId = currentUser?.Id;

               if (userId?.Id is { } id && id == reportOwner) // If the current user is the owner of the report, display also number of people it is shared with
               {
                   // The owner sees the only-me label rather than a blank cell when nothing is
                   // shared.
                   if (permissions is not { Any: true })
                   {
                       return global::Pelberia.Baseball.Resources.Core.Master.OnlyMe;
                   }
                   return $"{permissions.Count()} {(isSingleUser ? global::Pelberia.Baseball.Resources.Core.Master.User : global::Pelberia.Baseball.Resources.Core.Master.Users)} {(global::Pelberia.Baseball.Resources.Core.Master.SharedByMe)}";
               }

               // For a report owned by someone else, no permissions leaves the cell blank.
               if (permissions is not { Any: true })
               {
                   return string.Empty;
               }

               return $"{permissions.Count()} {(isSingleUser ? global::Pelberia.Baseball.Resources.Core.Master.User : global::Pelberia.Baseball.Resources.Core.Master.Users)} {(global::Pelberia.Baseball.Resources.Core.Master.SharedWithMe)}";
           });


    /// <summary>
    /// Returns the corresponding column width (zero or not) for a specified boolean value.
    /// </summary>
    public static IValueConverter BoolToModifiedByColumnWidthConverter { get; }
        = new FuncValueConverter<bool, GridLength>(
            b => b ? new GridLength(0, GridUnitType.Pixel) : new GridLength(1, GridUnitType.Star));
}
