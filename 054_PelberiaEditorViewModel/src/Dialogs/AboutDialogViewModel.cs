using System;
using System.Reflection;
using System.Text;
using System.Windows.Input;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Services.Interfaces;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Extensions;

namespace Pelberia.Editor.ViewModel.Dialogs
{
    public class AboutDialogViewModel : DialogViewModel
    {
        #region Fields

        private readonly IAppConfigurationService _appConfigService;
        private readonly IApplication _application;
        private readonly IScopeAccessProvider _scopeAccess;
        #endregion

        #region Properties

        /// <summary>
        /// Falls back to an empty string when the assembly does not carry exactly one product
        /// attribute.
        /// </summary>
        public static string EditorName => GetFirstAttributeOrDefault<AssemblyProductAttribute>()?.Product ?? string.Empty;

        /// <summary>
        /// Starts from the version constant and passes the architecture text to IfNotEmpty, whose
        /// callback appends it in parentheses, e.g. "X (Y)".
        /// </summary>
        public string Version => new StringBuilder(global::Pelberia.Editor.Model.Constants.Application.Version)
            .IfNotEmpty(_application.SystemInfo.RuntimeArchitectureInformation, (sb, arch) => sb.Append($" ({arch})"))
            .ToString();

        public override string Title => $"About {_scopeAccess.GetSubscriptionName()}";
        public static string Copyright => GetFirstAttributeOrDefault<AssemblyCopyrightAttribute>()?.Copyright ?? string.Empty;

        public static string Telephone => "1-800-555-0100";
        public static string Email => "support@vendor.example";
        public string Environment => _appConfigService.Environment;
        /// <summary>
        /// Prefixes Email with the mailto scheme so NavigateToUri opens a mail client rather than a
        /// web page.
        /// </summary>
        private static string MailTo => "mailto:" + Email;
        public static string Chat => "https://apps.vendor.example/basketball/";
        public bool IsChatVisible => _scopeAccess.Basketball;

        public ICommand MailToCommand { get; }
        public ICommand GoToCommand { get; }
        #endregion

        public AboutDialogViewModel(InfrastructureBroker infrastructureBroker, AppBroker appBroker, ContextBroker contextBroker, IAppConfigurationService appConfigService)
            : base(infrastructureBroker, appBroker)
        {
            _appConfigService = appConfigService;
            _application = appBroker.Application;
            _scopeAccess = contextBroker.ScopeAccess;
            // Both commands are created once here and capture _application, so they must be built
            // after that field is assigned.
            MailToCommand = infrastructureBroker.MvvmManager.CreateCommand(() =>
                _application.NavigateToUri(MailTo));

            GoToCommand = infrastructureBroker.MvvmManager.CreateCommand(() =>
                _application.NavigateToUri(Chat));
        }

        #region Methods

        private static T GetFirstAttributeOrDefault<T>() where T : class
        {
            var attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(T), false);
            // Zero or several matching attributes both yield null, which the static properties
            // turn into an empty string.
            return attributes.Length != 1 ? default : attributes[0] as T;
        }
        #endregion
    }
}
