using System;
using System.Linq;
using System.Threading.Tasks;
using BelvoTo.InternalBackend;
using BelvoTo.Utilities;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using TMPro;
using UnityEngine;

namespace BelvoTo.ContentSystem.Viewers
{
    /// <summary>
    /// One end of a measurement. The end whose setup names the other end (its linked viewer) links to
    /// the measurement between them once that end is in the space: a line from end to end with a label
    /// giving the length (along its axis lock: level for a horizontal lock, the height for a vertical
    /// one) in centimetres or, as the user's settings say, inches, kept up to date as the ends move.
    /// That measurement is what the handle's list entry highlights.
    /// </summary>
    public class MeasurementHandleViewer : ContentViewerBase
    {
        /// <summary>What a handle is linked to: the measurement it takes.</summary>
        public class MeasurementLink
        {
            public GameObject Highlight;
        }

        private MeasurementLink _link;
        private Transform _otherEnd;
        private MeasurementAxisLock _axisLock;
        private LineRenderer _line;
        private TMP_Text _label;

        public void Link(GameObject measuredObject)
        {
            _link = measuredObject != null ? new MeasurementLink { Highlight = measuredObject } : null;
        }

        public MeasurementLink GetLink() => _link;

        public bool HasEstablishedLink() => _link?.Highlight != null;

        public override Task<(bool, SynergyHttpError)> LoadContentAsync()
        {
            var setup = _viewerRoot?.ContentViewerSetup as MeasurementViewerSetup;
            var otherId = setup?.LinkedViewerIds.FirstOrDefault();
            if (!string.IsNullOrEmpty(otherId))
            {
                Enum.TryParse(setup.AxisLock, out _axisLock);
                ContentViewerUniqueIdManager.GetGameObject(otherId, LinkTo);
            }
            return Task.FromResult<(bool, SynergyHttpError)>((true, null));
        }

        private void LinkTo(GameObject otherEnd)
        {
            if (this == null)
            {
                return;
            }
            _otherEnd = otherEnd.transform;
            var measurement = new GameObject("Measurement");
            measurement.transform.SetParent(transform, false);
            _line = measurement.AddComponent<LineRenderer>();
            _line.positionCount = 2;
            var label = new GameObject("Label");
            label.transform.SetParent(measurement.transform, false);
            _label = label.AddComponent<TextMeshPro>();
            Link(measurement);
            Update();
        }

        private void Update()
        {
            if (_otherEnd == null || _line == null)
            {
                return;
            }
            Vector3 from = _viewerRoot != null ? _viewerRoot.transform.position : transform.position;
            Vector3 to = _otherEnd.position;
            _line.SetPosition(0, from);
            _line.SetPosition(1, to);
            _label.transform.position = (from + to) / 2f;

            Vector3 span = to - from;
            float metres = _axisLock switch
            {
                MeasurementAxisLock.HORIZONTAL_IN_WORLD => new Vector3(span.x, 0f, span.z).magnitude,
                MeasurementAxisLock.VERTICAL_IN_WORLD => Mathf.Abs(span.y),
                _ => span.magnitude,
            };
            bool inches = SynergyStateManager.GetSingleton<SynergyBackendUserSettings>(false)?.UsingInches.Value ?? false;
            _label.text = inches
                ? (metres / 0.0254f).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + " in"
                : (metres * 100f).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + " cm";
        }
    }
}
