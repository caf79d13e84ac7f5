/*
 * Passes startup arguments between instances over the named pipe "SyncUtility". A later instance
 * writes its arguments to the pipe. The first instance handles its own arguments and then serves
 * connections on a background thread, giving each received message to the same protocol handler.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Windows;

namespace ZenviraDigitalBridge.Capsure.Core.Network {
    public interface IAppProtocolHandler {
        void HandleArguments(String[] args);
    }

    public interface IAppProtocolListener {
        void NotifyOtherInstance(StartupEventArgs appArgs);
        void StartListeningForNotifications(StartupEventArgs appArgs);
    }

    public class AppProtocolListener : IAppProtocolListener {
        private readonly IAppProtocolHandler handler;

        public AppProtocolListener(IAppProtocolHandler handler) {
            this.handler = handler;
        }

        public void NotifyOtherInstance(StartupEventArgs appArgs) {
            NamedPipeClientStream pipe = new NamedPipeClientStream("SyncUtility");
            pipe.Connect(5000);
            using (StreamWriter writer = new StreamWriter(pipe)) {
                // Arguments are joined with newlines; disposing the writer flushes and closes the
                // pipe, which lets the listener's ReadToEnd return.
                writer.Write(String.Join("\n", appArgs.Args));
            }
        }

        public void StartListeningForNotifications(StartupEventArgs appArgs) {
            handler.HandleArguments(appArgs.Args);
            new Thread(Listen) { IsBackground = true }.Start();
        }

        private void Listen() {
            while (true) {
                using (NamedPipeServerStream pipe = new NamedPipeServerStream("SyncUtility")) {
                    pipe.WaitForConnection();
                    String message = new StreamReader(pipe).ReadToEnd();
                    // An empty message becomes an empty array rather than one empty string; each
                    // loop pass opens a fresh server pipe for the next connection.
                    handler.HandleArguments(message.Length == 0 ? new String[0] : message.Split('\n'));
                }
            }
        }
    }
}
