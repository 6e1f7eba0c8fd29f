/*
 * Checks that constructing App throws because the type initializer of
 * Connections.EmbeddedDataReader fails, and that the language, flow direction, settings,
 * localized-strings resource and lifetime object were already in place before that point.
 */
using System;
using Connections;
using Microsoft.Phone.Shell;
using ShareFolder;
using Xunit;

namespace ShareFolder.Tests
{
    public class StartTests
    {
        [Fact]
        public void Start_SetsTheLanguage_LoadsTheSettings_ThenStopsAtTheLicenceCheck()
        {
            var error = Assert.Throws<TypeInitializationException>(() => new App());

            // The later assertions read static state, so they pass only if App sets it up before
            // the failing type is first touched.
            Assert.Equal("Connections.EmbeddedDataReader", error.TypeName);
            Assert.Equal("en-US", App.RootFrame.Language.IetfLanguageTag);
            Assert.Equal(System.Windows.FlowDirection.LeftToRight, App.RootFrame.FlowDirection);
            Assert.Equal(6, App.Settings.ProviderSettings.Count);
            Assert.IsType<ResourceProvider>(System.Windows.Application.Current.Resources["LocalizedStrings"]);
            Assert.Same(PhoneApplicationService.Current, System.Windows.Application.Current.ApplicationLifetimeObjects[0]);
        }
    }
}
