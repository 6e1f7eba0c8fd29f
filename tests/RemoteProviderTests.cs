/*
 * Checks RemoteProvider against a live server: a login with the right account lists the test share
 * among its volumes, a wrong password fails with the server's own status name and leaves the
 * provider logged out, and discovery raises ServerFound with the server's name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Connections;
using Xunit;

namespace ShareFolder.Tests
{
    /// <summary>
    /// Runs against the Samba server that .ci/samba.sh starts; its address, account, share and
    /// NetBIOS name come from SMB_HOST, SMB_USER, SMB_PASSWORD, SMB_SHARE and SMB_SERVER_NAME.
    /// </summary>
    public class RemoteProviderTests
    {
        private static string Env(string name)
        {
            return Environment.GetEnvironmentVariable(name);
        }

        [Fact]
        public async Task Connect_ListsTheServersShares()
        {
            var provider = new RemoteProvider();

            await provider.ConnectAsync(Env("SMB_HOST"), Env("SMB_USER"), Env("SMB_PASSWORD"));
            var shares = await provider.GetVolumesAsync();

            Assert.Contains(Env("SMB_SHARE"), shares);
        }

        [Fact]
        public async Task Connect_WithAWrongPassword_FailsWithTheServersError()
        {
            var provider = new RemoteProvider();

            var error = await Assert.ThrowsAnyAsync<Exception>(() => provider.ConnectAsync(Env("SMB_HOST"), Env("SMB_USER"), "wrong"));

            Assert.Equal("STATUS_LOGON_FAILURE", error.Message);
            Assert.False(provider.IsLoggedIn);
        }

        [Fact]
        public async Task Discovery_FindsTheServersName()
        {
            // DiscoveryAddress is static, so it is set before the provider is made and stays set
            // for later tests in the same run.
            RemoteProvider.DiscoveryAddress = Env("SMB_HOST");
            var provider = new RemoteProvider();
            var names = new List<string>();
            // The handler locks the list so that calls on several threads at once cannot corrupt
            // it.
            provider.ServerFound += (sender, e) => { lock (names) names.Add(e.ServerName); };

            await provider.DiscoverServersAsync();

            Assert.Contains(Env("SMB_SERVER_NAME"), names);
        }
    }
}
