/*
 * Detects duplicate running copies of the current executable and kills the conflicting processes
 * named in configuration before startup. It records each killed executable's path in the resolver
 * instance, so RestartPreviouslyKilledInstances only restarts anything after
 * AllowThisInstanceToStart has run on that same instance.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;

namespace ZenviraDigitalBridge.Core.Interop {
    public interface IProcessUtility {
        bool IsAnotherInstanceRunning();
    }

    public class ProcessUtility : IProcessUtility {
        public bool IsAnotherInstanceRunning() {
            // The current process is in its own list, so a count above one means another process
            // shares its name.
            return Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName).Length > 1;
        }
    }

    public interface IConflictAppResolver {
        bool AllowThisInstanceToStart();
        void RestartPreviouslyKilledInstances();
    }

    public class ConflictAppResolver : IConflictAppResolver {
        private readonly List<String> killedPaths = new List<String>();

        public bool AllowThisInstanceToStart() {
            foreach (String name in ConfigurationManager.AppSettings["ConflictingApps"].Split(',')) {
                foreach (Process app in Process.GetProcessesByName(name.Trim())) {
                    killedPaths.Add(app.MainModule.FileName);
                    app.Kill();
                    // Refuses startup at the first process that fails to exit within five seconds;
                    // paths recorded so far stay in the list.
                    if (!app.WaitForExit(5000)) {
                        return false;
                    }
                }
            }
            return true;
        }

        public void RestartPreviouslyKilledInstances() {
            foreach (String path in killedPaths) {
                Process.Start(path);
            }
        }
    }
}
