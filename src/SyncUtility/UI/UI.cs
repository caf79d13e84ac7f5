/*
 * Supplies the UI-side services. A protocol handler logs the received arguments as one
 * space-joined line, a Prism bootstrapper runs without creating a shell window, and a tray icon
 * offers an Exit item that shuts down the WPF application.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows;
using System.Windows.Forms;
using log4net;
using Prism.Unity;
using ZenviraDigitalBridge.Capsure.Core.Network;

namespace SyncUtility.UI {
    public interface ISyncProtocolHandler : IAppProtocolHandler {
    }

    public class SyncProtocolHandler : ISyncProtocolHandler {
        /// <summary>
        /// The logger is named after the declaring class, which is found through reflection.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public void HandleArguments(String[] args) {
            Log.Info(String.Join(" ", args));
        }
    }

    public interface IPrismBootstrapper {
        void InitializePrism();
    }

    public class PrismBootstrapper : UnityBootstrapper, IPrismBootstrapper {
        public void InitializePrism() {
            Run();
        }

        protected override DependencyObject CreateShell() {
            return null;
        }
    }

    public interface ISyncTrayLauncher {
        void ShowTray();
    }

    public class SyncTrayLauncher : ISyncTrayLauncher {
        /// <summary>
        /// Held in a field; each ShowTray call replaces it with a new icon.
        /// </summary>
        private NotifyIcon trayIcon;

        public void ShowTray() {
            trayIcon = new NotifyIcon { Icon = SystemIcons.Application, Text = "SyncUtility", Visible = true };
            trayIcon.ContextMenu = new ContextMenu(new[] { new MenuItem("Exit", OnExit) });
        }

        private void OnExit(object sender, EventArgs e) {
            // Exit shuts down the whole WPF application, not just the tray icon.
            System.Windows.Application.Current.Shutdown();
        }
    }
}
