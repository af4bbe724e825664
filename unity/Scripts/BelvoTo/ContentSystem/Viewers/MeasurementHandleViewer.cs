using System.Threading.Tasks;
using BelvoTo.InternalBackend;
using UnityEngine;

namespace BelvoTo.ContentSystem.Viewers
{
    /// <summary>
    /// The handle of a measurement: it has no file content of its own, and once linked to the
    /// object it measures, that object is what the handle's list entry highlights.
    /// </summary>
    public class MeasurementHandleViewer : ContentViewerBase
    {
        /// <summary>What a handle is linked to: the object the measurement is taken on.</summary>
        public class MeasurementLink
        {
            public GameObject Highlight;
        }

        private MeasurementLink _link;

        public void Link(GameObject measuredObject)
        {
            _link = measuredObject != null ? new MeasurementLink { Highlight = measuredObject } : null;
        }

        public MeasurementLink GetLink() => _link;

        public bool HasEstablishedLink() => _link?.Highlight != null;

        public override Task<(bool, SynergyHttpError)> LoadContentAsync()
        {
            return Task.FromResult<(bool, SynergyHttpError)>((true, null));
        }
    }
}
