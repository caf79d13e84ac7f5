/*
 * Checks that the container-resolved culture utility applies the configured culture, and that the
 * plugin loader returns null when an optional plugin has no matching configured type.
 */
using System.Globalization;
using System.Threading;
using Xunit;
using ZenviraDigitalBridge.Core.Config;
using ZenviraDigitalBridge.Core.Utility;

namespace SyncUtility.Tests {
    public class CoreTests {
        [Fact]
        public void SetsConfiguredCultureAndLoadsNoOptionalPlugin() {
            // Starting from the invariant culture makes the en-US check depend on the configured
            // value rather than the machine's culture.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            ICultureUtility cultUtil = InjectionContainer.GetInstance<ICultureUtility>();
            cultUtil.SetConfiguredCulture();
            Assert.Equal("en-US", cultUtil.CurrentThreadCulture.Name);
            Assert.Null(InjectionContainer.GetInstance<IPluginLoader>().LoadSinglePluginInstance<IResourceCultureConfigurator>(true));
        }
    }
}
