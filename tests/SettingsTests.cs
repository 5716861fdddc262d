/*
 * Checks that Settings.Get converts stored text to the requested type and that Reload discards
 * values set but not saved.
 */
using ValleTor.PCGauger.Config;
using Xunit;

namespace ValleTor.PCGauger.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void GetConvertsTheStoredTextAndReloadDropsUnsavedChanges()
        {
            Settings.Reload();
            Assert.Equal(115200, Settings.Get<int>("BaudRate"));

            Settings.Set("BaudRate", "fast");
            // "fast" does not convert to int, so Get yields 0 instead of throwing.
            Assert.Equal(0, Settings.Get<int>("BaudRate"));

            Settings.Reload();
            Assert.Equal("115200", Settings.Get("BaudRate"));
        }
    }
}
