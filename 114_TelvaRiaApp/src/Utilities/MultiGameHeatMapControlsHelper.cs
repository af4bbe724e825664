/*
 * Reads and writes display state of the multigame heat map found under a visual root: the
 * control's show type, the view model's view type, the legend's selected zone definition, and the
 * zoom. Each Preserve method reads the current value immediately and returns an IDisposable whose
 * Dispose writes that value back. A caller can therefore change the state temporarily inside a
 * using block and have it restored afterwards.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.VisualTree;
using TelvaRia.Controls.HeatMap;
using TelvaRia.Core.ViewModels;
using TelvaRia.Core.ViewModels.HeatMap;
using TelvaRia.Model.HeatMap.Contracts;
using Pelberia.Controls;

namespace TelvaRia.App.Utilities
{
    public static class MultiGameHeatMapControlsHelper
    {
        public static MultiGameShowType GetMultiGameShowType(Visual visualRoot)
        {
            var multiGameHeatMap = VisualTreeHelper.FindVisualNodeOrThrow<MultiGameHeatMapControl>(visualRoot);
            return multiGameHeatMap.ShowType;
        }

        /// <summary>
        /// Assumes the root's DataContext is a MultigameViewModel whose MGViewModel is an
        /// MGViewModel. Any other type throws InvalidCastException, and a null DataContext throws
        /// NullReferenceException on the property access.
        /// </summary>
        public static MGViewType GetMultiGameViewType(Visual visualRoot)
        {
            var vm = (MultigameViewModel)visualRoot.DataContext!;
            return ((MGViewModel)vm.MGViewModel).ViewType;
        }

        public static void SetMultiGameShowType(Visual visualRoot, MultiGameShowType showType)
        {
            var multiGameHeatMap = VisualTreeHelper.FindVisualNodeOrThrow<MultiGameHeatMapControl>(visualRoot);
            multiGameHeatMap.ShowType = showType;
            // UpdateLayout runs a layout pass straight away, so the new show type is measured and
            // arranged before the caller continues.
            multiGameHeatMap.UpdateLayout();
        }

        public static void SetMultiGameViewType(Visual visualRoot, MGViewType viewType)
        {
            var mgViewModel = (MultigameViewModel)visualRoot.DataContext!;
            ((MGViewModel)mgViewModel.MGViewModel).ViewType = viewType;
        }

        public static string GetSelectedZoneDefinitionName(Visual visualRoot)
        {
            var zoneName = VisualTreeHelper.FindVisualNodeOrThrow<LegendLayer>(visualRoot, "LegendLayer");
            return zoneName.GetSelectedZoneDefinitionNameOrDefault();
        }

        public static void SetSelectedZoneDefinition(Visual visualRoot, string zonesDefinitionName)
        {
            var legendLayer = VisualTreeHelper.FindVisualNodeOrThrow<LegendLayer>(visualRoot, "LegendLayer");
            legendLayer.SetSelectedZoneDefinition(zonesDefinitionName);
            legendLayer.UpdateLayout();
        }

        public static void ResetHeatMapZoom(Visual visualRoot)
        {
            var zoomBorder = VisualTreeHelper.FindVisualNode<ZoomBorder>(visualRoot, "zoom");
            zoomBorder.Reset();
            zoomBorder.UpdateLayout();
        }

        /// <summary>
        /// For example, if the show type is captured as A and later switched to B, disposing the
        /// result sets it back to A. Disposable.Create runs the restore action at most once, even
        /// if Dispose is called again.
        /// </summary>
        public static IDisposable PreserveMultiGameShowType(Visual visualRoot)
        {
            var currentShowType = GetMultiGameShowType(visualRoot);
            return System.Reactive.Disposables.Disposable
                .Create(() => SetMultiGameShowType(visualRoot, currentShowType));
        }

        public static IDisposable PreserveSelectedZoneDefinition(Visual visualRoot)
        {
            var currentZoneName = GetSelectedZoneDefinitionName(visualRoot);
            return System.Reactive.Disposables.Disposable
                .Create(() => SetSelectedZoneDefinition(visualRoot, currentZoneName));
        }

        public static IDisposable PreserveMultiGameViewType(Visual visualRoot)
        {
            var currentViewType = GetMultiGameViewType(visualRoot);
            return System.Reactive.Disposables.Disposable
                .Create(() => SetMultiGameViewType(visualRoot, currentViewType));
        }
    }
}
