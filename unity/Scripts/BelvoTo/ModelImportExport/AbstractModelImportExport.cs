using System;
using System.Threading.Tasks;
using UnityEngine;

namespace BelvoTo.ModelImportExport
{
    /// <summary>What the app asks of its model importer: a model file loaded into the scene, and a scene object written out as a model file.</summary>
    public abstract class AbstractModelImportExport
    {
        public abstract Task<(bool succeeded, GameObject model, Exception exception)> LoadModelAsync(string path, Action<string, float> progress);

        public abstract Task<bool> ExportModelAsync(GameObject model, string path, Action<string, float> progress);
    }
}
