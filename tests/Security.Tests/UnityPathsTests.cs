/*
 * Checks the folder, file and name rules of UnityPaths on Linux. Each expected path is rebuilt
 * from the .NET special folders and compared with the library's answer. The user, common and log
 * folders are expected both as properties and as process environment variables. One test changes
 * PlatformHelper.CurrentEnvironment, which is shared static state, and restores the previous value
 * in finally so that later tests see the original.
 */
using System;
using System.IO;
using Unity.Licensing.Platform.FileSystem;
using Xunit;

namespace Unity.Licensing.Platform.Tests
{
    /// <summary>
    /// Folders, configuration files, licence search paths and mutex names of <see cref="UnityPaths"/>.
    /// </summary>
    public class UnityPathsTests
    {
        /// <summary>
        /// On Linux, .NET maps ApplicationData to the XDG config folder (usually ~/.config),
        /// CommonApplicationData to /usr/share and LocalApplicationData to the XDG data folder
        /// (usually ~/.local/share).
        /// </summary>
        static readonly string Config = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        static readonly string Shared = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        static readonly string LocalShare = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        static readonly string UserDirectory = Path.Combine(Config, "unity3d", "Unity");
        static readonly string CommonDirectory = Path.Combine(LocalShare, "unity3d", "Unity");

        [Fact]
        public void LinuxFoldersAreUnderConfigAndLocalShareAndExported()
        {
            Assert.Equal(CommonDirectory, UnityPaths.UnityCommonDirectory);
            Assert.Equal(UserDirectory, UnityPaths.UnityUserDirectory);
            Assert.Equal(UserDirectory, UnityPaths.LogfileDirectory);
            Assert.Equal(Path.Combine(Config, "UnityHub"), UnityPaths.HubUserDirectory);

            // The log variable is expected to hold the same folder as the user variable.
            Assert.Equal(CommonDirectory, Environment.GetEnvironmentVariable("UNITY_COMMON_DIR"));
            Assert.Equal(UserDirectory, Environment.GetEnvironmentVariable("UNITY_USER_DIR"));
            Assert.Equal(UserDirectory, Environment.GetEnvironmentVariable("UNITY_LOGS_DIR"));
        }

        [Fact]
        public void ServicesConfigurationIsSharedAndCachedConfigurationFollowsEnvironment()
        {
            Assert.Equal(Path.Combine(Shared, "unity3d", "config", "services-config.json"), UnityPaths.ServicesConfigurationFile);

            var previous = PlatformHelper.CurrentEnvironment;
            try
            {
                PlatformHelper.CurrentEnvironment = "staging";
                // With the environment set to "staging", the cached file is expected at <user
                // folder>/config/staging.json.
                Assert.Equal(Path.Combine(UserDirectory, "config", "staging.json"), UnityPaths.CachedRemoteServicesConfigurationFile);
            }
            finally
            {
                PlatformHelper.CurrentEnvironment = previous;
            }
        }

        [Fact]
        public void LicensePathsOnLinuxAreUserThenSharedThenCommon()
        {
            // The comparison goes element by element, so order counts: the user folder, then the
            // shared unity3d folder, then the common folder.
            Assert.Equal(new[] { UserDirectory, Path.Combine(Shared, "unity3d"), CommonDirectory }, UnityPaths.LicensePaths);
        }

        [Fact]
        public void MutexPathTrimsAndDotsSeparators()
        {
            // Worked example: "/a/b/" loses its outer slashes and becomes "a/b", its inner slash
            // becomes a dot to give "a.b", and the result is prefixed with Global\.
            Assert.Equal(@"Global\a.b", UnityPaths.GetMutexPath("/a/b/"));
        }

        [Theory]
        [InlineData(null)]
        [InlineData("")]
        public void MutexPathRejectsMissingName(string mutexName)
        {
            // Null and empty input are both expected to throw ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => UnityPaths.GetMutexPath(mutexName));
        }
    }
}
