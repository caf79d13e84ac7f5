// Stand-in for Prism's UnityBootstrapper: NuGet does not serve Prism here.
using System.Windows;

namespace Prism.Unity {
    public abstract class UnityBootstrapper {
        /// <summary>
        /// Only calls CreateShell; Prism's Run also sets up the container and modules.
        /// </summary>
        public void Run() {
            CreateShell();
        }

        protected abstract DependencyObject CreateShell();
    }
}
