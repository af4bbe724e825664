/*
 * Looks up the native executable through the entry application's deps.json and
 * runtimeconfig.dev.json. It takes the first package in the framework's targets that passes the
 * package filter, then that package's first runtimeTargets entry that passes the file filter. It
 * joins the package name and relative path under each additional probing path and returns the full
 * path of the first existing file. A missing file or key lands in the catch, which logs a warning
 * and returns null.
 */
using System;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;

namespace Pelberia.Vid.Sdk.Util
{
    public static class NetcoreFinder
    {
        public static string FindEmbeddedExecutable(string executableBaseName)
        {
            // The package name must contain both given substrings, and the file must end with the
            // executable name plus the platform extension.
            return FindNativePath(
                x => x.Contains("Pelberia.Vid.Sdk") && x.Contains("Runtime"),
                x => x.EndsWith(executableBaseName + OperatingSystem.BinaryExtension())
            );
        }

        public static string FindNativePath(Func<string, bool> package, Func<string, bool> file)
        {
            try
            {
                var root_assembly = Assembly.GetEntryAssembly();
                var root_name = root_assembly.GetName();
                var root_version = root_name.Version;
                var root = new FileInfo(root_assembly.Location).DirectoryName;
                Log.Verbose("root = " + root);

                var app = $"{root_name.Name}/{root_version.Major}.{root_version.Minor}.{root_version.Revision}";
                Log.Verbose("app = " + app);

                var deps = JsonConvert.DeserializeObject(File.ReadAllText(Path.Combine(root, $"{root_name.Name}.deps.json"))) as JObject;
                // runtimeTarget.name selects which framework section of targets is searched.
                var framework = deps["runtimeTarget"].Value<string>("name");
                Log.Verbose("framework = " + framework);

                var targets = deps["targets"][framework];
                var packageName = "";
                // If no package matches, packageName stays empty and the lookup below fails into
                // the catch.
                foreach (JProperty p in targets)
                {
                    if (package(p.Name))
                    {
                        packageName = p.Name;
                        break;
                    }
                }
                Log.Verbose("packageName = " + packageName);

                var runtimeTargets = deps["targets"][framework][packageName]["runtimeTargets"];
                var runtimePath = "";
                foreach (JProperty p in runtimeTargets)
                {
                    if (file(p.Name))
                    {
                        runtimePath = p.Name;
                        break;
                    }
                }
                Log.Verbose("runtimePath = " + runtimePath);

                var runtimeconfig = JsonConvert.DeserializeObject(File.ReadAllText(Path.Combine(root, $"{root_name.Name}.runtimeconfig.dev.json"))) as JObject;
                var probePaths = (JArray)runtimeconfig["runtimeOptions"]["additionalProbingPaths"];
                foreach (var probePath in probePaths)
                {
                    var probe = (string)probePath;
                    // Probing paths containing ".dotnet" are skipped.
                    if (probe.Contains(".dotnet")) { continue; }

                    var path = Path.Combine(probe, packageName, runtimePath);
                    if (File.Exists(path))
                    {
                        return new FileInfo(path).FullName;
                    }
                }

                return null;
            }
            catch (Exception e)
            {
                Log.Warning("Warning: " + e.Message, e);

                return null;
            }
        }
    }
}
