/*
 * Loads and saves LayoutOptions under one fixed settings key and logs each outcome. Failures are
 * logged rather than thrown. Load returns null both when nothing is stored and when reading fails,
 * so callers cannot tell those cases apart.
 */
using System;
using Serilog;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Model.Configuration;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Interfaces;

namespace Pelberia.Editor.ViewModel.ViewModel.Tools;

public class LayoutOptionsRepository : ILayoutOptionsRepository
{
  private readonly ISettings _settings;

  private Serilog.ILogger _logger;
  /// <summary>
  /// The logger is created on first use, with the runtime type as its context.
  /// </summary>
  private Serilog.ILogger Logger => _logger ?? (_logger = Serilog.Log.ForContext(GetType()));

  private static readonly string PersistenceKey = global::Pelberia.Editor.Model.Constants.Storage.ConfigurationLayout;

  public LayoutOptionsRepository(ISettings settings)
  {
    _settings = settings ?? throw new ArgumentNullException(nameof(settings));
  }

  public LayoutOptions LoadLayoutOptions()
  {
    try
    {
      // TryGetValue returning false is the normal "nothing saved yet" case. Only exceptions are
      // logged as errors.
      if (_settings.TryGetValue(PersistenceKey, out LayoutOptions options))
      {
        Logger.Information("Found {Options} for {Key}", options, PersistenceKey);
        return options;
      }

      Logger.Information("No LayoutOptions found for {Key}", PersistenceKey);
    }
    catch (Exception ex)
    {
      Logger.Error(ex, "Cannot load LayoutOptions for {Key}", PersistenceKey);
    }
    return null;
  }

  public void SaveLayoutOptions(LayoutOptions model)
  {
    try
    {
      // A failed save is logged and swallowed, so the caller is not told that the options were not
      // stored.
      _settings.Set(PersistenceKey, model);
      Logger.Information("Saved LayoutOptions for key: {Key}", PersistenceKey);
    }
    catch (Exception ex)
    {
      Logger.Error(ex, "Cannot save LayoutOptions for key: {Key}", PersistenceKey);
    }
  }
}
