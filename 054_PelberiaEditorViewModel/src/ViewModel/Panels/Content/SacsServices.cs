/*
 * Groups the repository, authentication and refresh-token checker services into one object, so
 * they can be passed as a single dependency.
 */
using System;
using Pelberia.Client;
using Pelberia.Data;
using Pelberia.Editor.Infrastructure.Bralavan;
using Pelberia.Editor.ViewModel.Services;
using Pelberia.Editor.ViewModel.Services.Sacs;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Content;

public class SacsServices
{
    public ISacsRepository SacsRepository { get; }
    public IBralavanAuthentication BralavanAuthentication { get; }
    public IExternalRefreshTokenCheckerService ExternalRefreshTokenCheckerService { get; }

    /// <summary>
    /// Each argument is checked at construction and throws ArgumentNullException if missing. Every
    /// exposed service is therefore non-null for the life of the instance.
    /// </summary>
    public SacsServices(ISacsRepository sacsRepository,IBralavanAuthentication bralavanAuthentication, IExternalRefreshTokenCheckerService externalRefreshTokenCheckerService)
    {
        SacsRepository = sacsRepository ?? throw new ArgumentNullException(nameof(sacsRepository));
        BralavanAuthentication = bralavanAuthentication ?? throw new ArgumentNullException(nameof(bralavanAuthentication));
        ExternalRefreshTokenCheckerService = externalRefreshTokenCheckerService ?? throw new ArgumentNullException(nameof(externalRefreshTokenCheckerService));
    }
}
