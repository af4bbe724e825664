using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using BelvoTo.InternalBackend;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Logging;
using Pelberia.Servers;
using UnityEngine;

namespace Pelberia.UnityScripts.Tests
{
    /// <summary>
    /// The XR app's backend stand-in (with the identity stand-in its sign-in goes through, and its speech service), started
    /// in-process on a free port of this machine over the stand-in's data, once for the tests; the
    /// app's backend setting points at it.
    /// </summary>
    public sealed class XrBackend
    {
        private static readonly Lazy<XrBackend> Shared = new Lazy<XrBackend>(() => new XrBackend());

        public Store Store { get; }
        public string Url { get; }

        public static XrBackend Start()
        {
            var backend = Shared.Value;
            PlayerPrefs.SetString(BackendEnvironmentSetup.BackendUrlPref, backend.Url);
            Application.logMessageReceived -= KeepError;
            Application.logMessageReceived += KeepError;
            return backend;
        }

        private static readonly List<string> Errors = new List<string>();

        /// <summary>Where the space lists and the sign-in stand, and the app's last errors: what a wait that ran out says.</summary>
        internal static string Diagnosis()
        {
            var lists = Synergy.StateManager.SynergyStateManager.GetSingleton<Synergy.SynergyAppState.SpaceListState>(expectedToExist: false);
            var user = Synergy.StateManager.SynergyStateManager.GetSingleton<Synergy.SynergyAppState.SynergyUserState>(expectedToExist: false);
            lock (Errors)
            {
                return $"spaces {lists?.SpaceAvailable.Value}, rooms {lists?.RoomAvailable.Value}, login {user?.UserLoginState.Value}, connection {user?.ConnectionState.Value}; " +
                    string.Join(" | ", Errors.Skip(System.Math.Max(0, Errors.Count - 4)));
            }
        }

        private static void KeepError(string condition, string stackTrace, LogType type)
        {
            if (type == LogType.Error || type == LogType.Exception)
            {
                lock (Errors) Errors.Add(condition.Length > 200 ? condition.Substring(0, 200) : condition);
            }
        }

        private XrBackend()
        {
            var builder = WebApplication.CreateBuilder();
            builder.WebHost.UseUrls("http://127.0.0.1:0");
            builder.Logging.ClearProviders();
            var app = builder.Build();
            Store = Store.Load(Path.Combine(AppContext.BaseDirectory, "Data"));
            Identity.Map(app, Store);
            XrBackendRoutes.Map(app, Store);
            XrSpeechRoutes.Map(app, Store);
            app.StartAsync().GetAwaiter().GetResult();
            Url = app.Urls.First();
        }
    }
}
