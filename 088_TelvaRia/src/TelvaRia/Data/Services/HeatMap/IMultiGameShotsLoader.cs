/*
 * Declares an asynchronous multi-game shots load from input settings, reporting status text
 * through a callback.
 */
using Pelberia.HeatMap.Model;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TelvaRia.Data.Services.HeatMap;

public interface IMultiGameShotsLoader
{
    Task<MultiGameShotsLoaderResult> Load(Action<string> status, MultiGameShotsLoaderInputSettings inputSettings, CancellationToken token = default);
}
