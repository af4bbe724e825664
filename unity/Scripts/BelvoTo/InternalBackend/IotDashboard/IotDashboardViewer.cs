using System.Collections.Generic;
using System.Threading.Tasks;
using BelvoTo.ContentSystem.Viewers;
using UnityEngine;

namespace BelvoTo.InternalBackend.IotDashboard
{
    /// <summary>How an IoT dashboard arranges its data points.</summary>
    public enum Layout
    {
        /// <summary>One data point large, the others listed beside it.</summary>
        Layout1,
        /// <summary>All data points side by side.</summary>
        Layout2,
    }

    /// <summary>
    /// A dashboard of an IoT device's data points in the space: each point is a tile under the
    /// viewer, arranged by the layout.
    /// </summary>
    public class IotDashboardViewer : ContentViewerBase
    {
        [SerializeField] private Transform _tileParent;
        [SerializeField] private float _tileSpacing = 0.25f;

        private readonly List<Transform> _tiles = new List<Transform>();
        private Layout _layout = Layout.Layout1;

        public int DataPointCount => _tiles.Count;

        public Layout Layout
        {
            get => _layout;
            set
            {
                _layout = value;
                Arrange();
            }
        }

        public override Task<(bool, SynergyHttpError)> LoadContentAsync()
        {
            _tiles.Clear();
            var parent = _tileParent != null ? _tileParent : transform;
            foreach (Transform tile in parent)
            {
                _tiles.Add(tile);
            }
            Arrange();
            return Task.FromResult<(bool, SynergyHttpError)>((true, null));
        }

        private void Arrange()
        {
            for (int i = 0; i < _tiles.Count; i++)
            {
                if (_layout == Layout.Layout2)
                {
                    _tiles[i].localPosition = new Vector3((i - (_tiles.Count - 1) * 0.5f) * _tileSpacing, 0f, 0f);
                    _tiles[i].localScale = Vector3.one;
                }
                else
                {
                    _tiles[i].localPosition = i == 0 ? Vector3.zero : new Vector3(_tileSpacing * 1.5f, (i - 1) * -_tileSpacing * 0.5f, 0f);
                    _tiles[i].localScale = i == 0 ? Vector3.one * 2f : Vector3.one * 0.5f;
                }
            }
        }
    }
}
