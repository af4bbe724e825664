/*
 * Dialog that asks the user to pick a sport for the session. It lists the given sports sorted by
 * name and preselects the stored default sport, or the first listed sport if there is none. On
 * accept it stores the choice and signals that loading is complete. Escape and system close are
 * turned off. Closing is allowed only while the user context holds a default sport.
 */
using Pelberia.Data;
using Pelberia.Editor.Services.Security;
using Pelberia.Editor.ViewModel.Brokers;
using LanvaLix.Sport;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.Dialogs
{
  public class SelectSportDialogViewModel : DialogViewModel
  {
    private readonly IUserContextManager _userContextManager;

    private ObservableAsPropertyHelper<bool> _isCloseable;

    public override string Title => "Specify sport for this session";

    public IList<Sport> Sports { get; }

    public Sport? SelectedSport { get; set; }

    public bool IsCloseable => _isCloseable.Value;

    public SelectSportDialogViewModel(
      IEnumerable<Sport> sports,
      InfrastructureBroker infrastructureBroker,
      AppBroker appBroker,
      ContextBroker contextBroker,
      IUserContextManager userContextManager) : base(infrastructureBroker, appBroker)
    {
      _userContextManager = userContextManager ?? throw new ArgumentNullException(nameof(userContextManager));

      Sports = new List<Sport>(sports.OrderBy(sport => sport.Name));

      var previousDefaultSport = userContextManager.GetDefaultSport() ?? Sports.FirstOrDefault();
      // Matching by Id makes the selection an item from Sports itself; if no listed sport matches,
      // SelectedSport is null.
      SelectedSport = Sports.FirstOrDefault(sport => sport.Id == previousDefaultSport?.Id);

      // IsCloseable follows the current default sport of the user context, turning true once it is
      // non-null, and the subscription is released with the dialog's Disposables.
      _isCloseable = contextBroker.UserContext.WhenAnyValue(x => x.Current.DefaultSport)
        .Select(sport => sport != null)
        .ToProperty(this, x => x.IsCloseable)
        .DisposeWith(Disposables);
    }

    public override bool IsCloseableByEscape => false;
    public override bool IsCloseableBySystem => false;

    protected override bool CanClose()
    {
      return IsCloseable;
    }

    public override void Accept()
    {
      // The choice is stored first, then loading is reported complete, and only then does the base
      // dialog accept.
      _userContextManager.UpdateDefaultSport(SelectedSport);
      _userContextManager.NotifyLoadComplete();
      base.Accept();
    }
  }
}
