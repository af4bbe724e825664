using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Synergy.Security.IdentityServer.Test")]
[assembly: InternalsVisibleTo("DynamicProxyGenAssembly2")]
