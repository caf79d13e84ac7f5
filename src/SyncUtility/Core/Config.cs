/*
 * Resolves each interface through one shared Unity container, registering it on first request as a
 * singleton of the class in the same namespace whose name drops the interface's first letter
 * (ICultureUtility gives CultureUtility).
 */
using System;
using System.Globalization;
using Unity;
using Unity.Resolution;

namespace ZenviraDigitalBridge.Core.Config {
    public static class InjectionContainer {
        private static readonly IUnityContainer Container = new UnityContainer();

        public static T GetInstance<T>() {
            return GetInstanceWith<T, Object>(null);
        }

        public static T GetInstanceWith<T, TArg>(TArg arg) {
            Type type = typeof(T);
            if (!Container.IsRegistered(type)) {
                //IName resolves to a singleton Name beside it
                Container.RegisterSingleton(type, type.Assembly.GetType(type.Namespace + "." + type.Name.Substring(1)));
            }
            // The override hands arg to any constructor parameter of type TArg; GetInstance passes
            // a null Object.
            return Container.Resolve<T>(new DependencyOverride<TArg>(arg));
        }
    }

    public interface IResourceCultureConfigurator {
        void Configure(CultureInfo culture);
    }
}
