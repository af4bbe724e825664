using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using TelvaRia.Core.Services;

namespace TelvaRia.App
{
    public class AppVersion
    {
        // The format of our auto-incrementing build numbers is:
        // <major>.<minor>.<maintenance>-build<count>-<branch?>.<timestamp>
        // for example: 64.2.0-build342-prod.comm002c2e7-20200122165141
        // This regular expression splits out these various portions:
        private static readonly Regex _buildNumberRegex = 
            new Regex(@"^(?<BaseVersion>\d+.\d+.\d+)(-build(?<Build>\d+))?(-(?<ReleaseType>\w+))?(-(?<BuildConfig>\w+))?(-(?<Branch>.+))?(?<Unknown>.*)(-(?<BuildTime>\d+))$");
        
        // Declared after the regular expression: static fields are set in the order written.
        /// <summary>
        /// current AppVersion
        /// </summary>
        public static AppVersion Current { get; } = new AppVersion();

        /// <summary>
        /// Reads the informational version of the program's assembly (the one it starts from, which
        /// the build stamps); throws if the attribute is missing.
        /// </summary>
        private AppVersion() 
            : this(Assembly.GetEntryAssembly().GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion)
        {
        }

        private AppVersion(string versionString)
        {
            VersionString = versionString;
            ParseVersionString();
        }

        /// <summary>
        /// Parses a version string into an <see cref="AppVersion"/>.
        /// </summary>
        public static AppVersion Parse(string versionString)
        {
            return new AppVersion(versionString);
        }
        
        // These properties compile the include version information from the splits above:
        public string BaseVersion { get; private set; }
        public int Build { get; private set; }
        public string ReleaseType { get; private set; }
        public string BuildConfig { get; private set; }
        public string Branch { get; private set; }
        public DateTime BuildTime { get; private set; }
        public string VersionString { get; private set; }

        public override string ToString()
        {
            return VersionString;
        }

        public Version AsVersion()
        {
            return Version.Parse($"{BaseVersion}.{Build}");
        }

        public string ToApplicationName()
        {
            string productName = GetAttribute<AssemblyProductAttribute>().Product;
            // The configuration suffix is added only when the type is not Production and the
            // config is not Release, so either one alone hides it.
            if ((ReleaseType != "Production") && (BuildConfig != "Release"))
            {
                productName += " (" + BuildConfig + ")";
            }
            return productName;
        }

        public string ToVersionTitle()
        {
            return $"{this.ToApplicationName()} {this.AsVersion()}, Build Date: {this.BuildTime}";
        }

        private void ParseVersionString()
        {
            Match match = _buildNumberRegex.Match(VersionString);
            if (!match.Success)
            {
                // On no match only a leading base version is read; every other parsed property
                // keeps its default: null strings, Build 0, BuildTime DateTime.MinValue.
                Match baseMatch = Regex.Match(VersionString, @"^\d+\.\d+\.\d+");
                if (baseMatch.Success)
                {
                    BaseVersion = baseMatch.Value;
                }
                return;
            }

            if (match.Groups["BaseVersion"].Success)
            {
                BaseVersion = match.Groups["BaseVersion"].Value;
            }

            if (match.Groups["Build"].Success && int.TryParse(match.Groups["Build"].Value, out int build))
            {
                Build = build;
            }

            if (match.Groups["ReleaseType"].Success)
            {
                ReleaseType = match.Groups["ReleaseType"].Value;
            }

            if (match.Groups["BuildConfig"].Success)
            {
                BuildConfig = match.Groups["BuildConfig"].Value;
            }

            if (match.Groups["Branch"].Success)
            {
                Branch = match.Groups["Branch"].Value;
            }

            // A 14-digit stamp such as 20200122165141 is read as UTC and then held as local time
            // because AssumeUniversal converts it.
            if (match.Groups["BuildTime"].Success && DateTime.TryParseExact(
                match.Groups["BuildTime"].Value,
                "yyyyMMddHHmmss",
                CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeUniversal,
                out DateTime buildTime))
            {
                BuildTime = buildTime;
            }
        }

        internal static T GetAttribute<T>()
        {
            // Uses the entry assembly, unlike the constructor; First throws if the attribute is
            // absent.
            Assembly assemblyInfo = Assembly.GetEntryAssembly();
            return assemblyInfo.GetCustomAttributes(typeof(T)).OfType<T>().First();
        }
    }
}
