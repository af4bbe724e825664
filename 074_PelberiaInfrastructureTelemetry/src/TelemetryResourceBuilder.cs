/*
 * Builds the OpenTelemetry resource from OpenTelemetryOptions: the default resource plus service
 * name, namespace and version, then the deployment environment and service instance id as
 * attributes when they are non-blank.
 */
using System.Collections.Generic;
using OpenTelemetry.Resources;

namespace Pelberia.Infrastructure.Telemetry;


internal static class TelemetryResourceBuilder
{
    /// <summary>
    /// Attribute keys from the OpenTelemetry semantic conventions.
    /// </summary>
    internal const string DeploymentEnvironmentNameAttribute = "deployment.environment.name";
    internal const string ServiceInstanceIdAttribute = "service.instance.id";

    internal static global::OpenTelemetry.Resources.ResourceBuilder Create(OpenTelemetryOptions options)
    {
        var builder = global::OpenTelemetry.Resources.ResourceBuilder.CreateDefault()
            .AddService(
                serviceName: options.ServiceName,
                serviceNamespace: options.ServiceNamespace,
                serviceVersion: options.TelemetryVersion);

        var attributes = new List<KeyValuePair<string, object>>();
        if (!string.IsNullOrWhiteSpace(options.DeploymentEnvironment))
        {
            attributes.Add(new KeyValuePair<string, object>(
                DeploymentEnvironmentNameAttribute,
                options.DeploymentEnvironment));
        }

        if (!string.IsNullOrWhiteSpace(options.ServiceInstanceId))
        {
            attributes.Add(new KeyValuePair<string, object>(
                ServiceInstanceIdAttribute,
                options.ServiceInstanceId));
        }

        // AddAttributes is skipped when neither optional value is set, leaving only the default
        // and service attributes.
        if (attributes.Count > 0)
        {
            _ = builder.AddAttributes(attributes);
        }

        return builder;
    }
}
