/*
 * Starts the sync utility as a single-instance WPF tray application and handles its startup,
 * failure and exit. Main builds the App and runs it, which raises OnStartup; StartApp then either
 * hands the launch arguments to an already running instance and shuts down, or checks for
 * conflicting apps, sets the culture, initialises Prism, listens for later launches and shows the
 * tray. Any startup exception, or one the dispatcher does not handle, is logged, shown in a
 * message box and ends the application. On exit, the conflict resolver is asked to restart
 * previously killed instances.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using log4net;
using ZenviraDigitalBridge.Core.Config;
using ZenviraDigitalBridge.Core.Interop;
using ZenviraDigitalBridge.Core.Utility;
using ZenviraDigitalBridge.Capsure.Core.Network;
using SyncUtility.UI;
using ZenviraDigitalBridge.Properties;
using System.Windows;
using System.Windows.Threading;

namespace SyncUtility {
    public class App : Application {
        /// <summary>
        /// Log levels are read once when the type initialises, so later changes to the logging
        /// configuration do not affect these checks.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly bool IsLogErrorEnabled = Log.IsErrorEnabled;
        private static readonly bool IsLogInfoEnabled = Log.IsInfoEnabled;

        protected override void OnStartup(StartupEventArgs appArgs) {
            if (IsLogInfoEnabled) {
                Log.Info("Starting application ...");
            }
            // Registered before StartApp so that dispatcher exceptions raised after startup go
            // through the same handler.
            DispatcherUnhandledException += OnDispatcherUnhandledException;
            StartApp(appArgs);
        }

        private static void StartApp(StartupEventArgs appArgs) {
            //Check for running instances
            IProcessUtility processUtil = InjectionContainer.GetInstance<IProcessUtility>();

            ISyncProtocolHandler protocolHandler = InjectionContainer.GetInstance<ISyncProtocolHandler>();
            // Built before the instance check because both branches need it, one to notify the
            // running instance and one to listen for new launches.
            IAppProtocolListener protocolListener = InjectionContainer.GetInstanceWith<IAppProtocolListener, IAppProtocolHandler>(protocolHandler);

            if (processUtil.IsAnotherInstanceRunning()) {
                protocolListener.NotifyOtherInstance(appArgs);
                //Leave application
                Current.Shutdown();
                // Returning here skips the exit log at the end of StartApp.
                return;
            } else {
                try {
                    IConflictAppResolver ar = InjectionContainer.GetInstance<IConflictAppResolver>();
                    if (!ar.AllowThisInstanceToStart()) {
                        //Could not resolve resource conflict, abort
                        if (IsLogInfoEnabled) {
                            Log.Info("Not starting this application because a conflicting app was detected.");
                        }
                        Current.Shutdown();
                        return;
                    }

                    // Runs before Prism and the tray are set up, so both are created after the
                    // configured culture is in place.
                    SetMainThreadCulture();

                    InitPrism();

                    //Start listening for new process attempts to notify an already running instance
                    protocolListener.StartListeningForNotifications(appArgs);

                    //Shows SyncUtility services as tray icon
                    ISyncTrayLauncher sysTrayLauncher = InjectionContainer.GetInstance<ISyncTrayLauncher>();
                    sysTrayLauncher.ShowTray();

                } catch (Exception exc) {
                    HandleApplicationException(exc);
                }
            }
            // Logged when StartApp returns, which on the success path is after the tray is shown
            // while the dispatcher keeps running.
            if (IsLogInfoEnabled) {
                Log.Info("Exiting application ...");
            }
        }

        private static void SetMainThreadCulture() {
            //Culture utility must have already been injected and configured
            ICultureUtility cultUtil = InjectionContainer.GetInstance<ICultureUtility>();
            //Sets configured culture from Sync Utility configuration
            cultUtil.SetConfiguredCulture();

            IPluginLoader pluginLoader = InjectionContainer.GetInstance<IPluginLoader>();
            // A null result means no culture plugin was found, and resource configuration is
            // skipped.
            IResourceCultureConfigurator culturePlugin = pluginLoader.LoadSinglePluginInstance<IResourceCultureConfigurator>(true);
            if (culturePlugin != null) {
                //Configures resources of the application to match Main Thread Culture
                culturePlugin.Configure(cultUtil.CurrentThreadCulture);
            }
        }

        private static void InitPrism() {
            IPrismBootstrapper bootstrapper = InjectionContainer.GetInstance<IPrismBootstrapper>();
            bootstrapper.InitializePrism();
        }

        private static void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e) {
            HandleApplicationException(e.Exception);
            // Marking the exception handled stops WPF's default crash, and
            // HandleApplicationException requests the shutdown instead.
            e.Handled = true;
        }

        private static void HandleApplicationException(Exception exc) {
            if (IsLogErrorEnabled) {
                Log.ErrorFormat("Unhandled app exception:{0}{1}", Environment.NewLine, exc);
            }
            // The resource string is used as a format string with the exception message as
            // argument {0}.
            String msg = String.Format(ZenviraDigitalBridge.Properties.Resources.App_BasicErrorMessage, exc.Message);
            MessageBox.Show(msg, ZenviraDigitalBridge.Properties.Resources.SplashDialog_Error, MessageBoxButton.OK, MessageBoxImage.Error);
            if (IsLogErrorEnabled) {
                Log.Error("Shutting down application ...");
            }
            // Current is checked because this method is also called from StartApp.
            if(Current != null) {
                Current.Shutdown();
            }
        }

        /// <summary>
        /// Runs on every shutdown, including the early exits for a running instance or a conflict,
        /// so the restart request also happens when this instance never started.
        /// </summary>
        protected override void OnExit(ExitEventArgs e) {
            IConflictAppResolver ar = InjectionContainer.GetInstance<IConflictAppResolver>();
            ar.RestartPreviouslyKilledInstances();
        }

        [DebuggerNonUserCode]
        [STAThread]
        public static void Main() {
            App app = new App();
            app.Run();
        }
    }
}
