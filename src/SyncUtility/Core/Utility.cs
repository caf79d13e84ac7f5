/*
 * Reads app settings to set the calling thread's culture, and to create a plugin from the
 * semicolon-separated type names in the Plugins setting.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.Threading;

namespace ZenviraDigitalBridge.Core.Utility {
    public interface ICultureUtility {
        CultureInfo CurrentThreadCulture { get; }
        void SetConfiguredCulture();
    }

    public class CultureUtility : ICultureUtility {
        public CultureInfo CurrentThreadCulture { get { return Thread.CurrentThread.CurrentCulture; } }

        public void SetConfiguredCulture() {
            CultureInfo culture = new CultureInfo(ConfigurationManager.AppSettings["Culture"]);
            Thread.CurrentThread.CurrentCulture = culture;
            // Sets both the formatting culture and the resource-lookup culture, and only for the
            // calling thread.
            Thread.CurrentThread.CurrentUICulture = culture;
        }
    }

    public interface IPluginLoader {
        T LoadSinglePluginInstance<T>(bool optional) where T : class;
    }

    public class PluginLoader : IPluginLoader {
        public T LoadSinglePluginInstance<T>(bool optional) where T : class {
            foreach (String typeName in ConfigurationManager.AppSettings["Plugins"].Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)) {
                // Passing true makes an unresolvable type name throw instead of returning null.
                Type type = Type.GetType(typeName, true);
                if (typeof(T).IsAssignableFrom(type)) {
                    // The first listed type assignable to T wins and is built through its
                    // parameterless constructor; if none matches, optional chooses between
                    // returning null and throwing a configuration error.
                    return (T)Activator.CreateInstance(type);
                }
            }
            if (optional) {
                return null;
            }
            throw new ConfigurationErrorsException(typeof(T) + " plugin missing");
        }
    }
}
