/*
 * Checks PlatformHelper on a Linux host: the platform flags, how a pipe name maps to a socket file
 * under /tmp, and whether a pipe counts as open. The open-pipe tests use a fresh name per test so
 * runs never collide with each other or with leftover files. Each of them deletes the path in a
 * finally block.
 */
using System;
using System.IO;
using System.Net.Sockets;
using Xunit;

namespace Unity.Licensing.Platform.Tests
{
    /// <summary>
    /// Platform detection, pipe paths and the open-pipe check of <see cref="PlatformHelper"/>.
    /// </summary>
    public class PlatformHelperTests
    {
        /// <summary>
        /// These assertions hold only on a Linux host, so this test fails anywhere else.
        /// </summary>
        [Fact]
        public void DetectsLinuxAsTheOnlyPlatform()
        {
            Assert.True(PlatformHelper.IsLinux);
            Assert.False(PlatformHelper.IsWindows);
            Assert.False(PlatformHelper.IsOSX);
            Assert.False(PlatformHelper.IsWindows10OrGreater);
            Assert.False(string.IsNullOrEmpty(PlatformHelper.OSVersion));
        }

        [Fact]
        public void PipePathsAreSocketFilesUnderTmp()
        {
            // The client and server paths map one name to the same file: the name plus .sock, in
            // /tmp.
            Assert.Equal("/tmp/abc.sock", PlatformHelper.GetPipeFullPath("abc"));
            Assert.Equal("/tmp/abc.sock", PlatformHelper.GetServerPipePath("abc"));
        }

        /// <summary>
        /// The N format gives 32 hex digits with no hyphens, so the name is a plain file name.
        /// </summary>
        static string UniquePipeName() => "security-test-" + Guid.NewGuid().ToString("N");

        [Fact]
        public void PipeWithNoFileIsNotOpen()
        {
            Assert.False(PlatformHelper.PipeIsAlreadyOpened(UniquePipeName()));
        }

        [Fact]
        public void LeftoverRegularFileIsNotOpenAndIsTruncated()
        {
            var name = UniquePipeName();
            var path = PlatformHelper.GetPipeFullPath(name);
            File.WriteAllText(path, "stale");
            try
            {
                Assert.False(PlatformHelper.PipeIsAlreadyOpened(name));
                // The check recreates the file, leaving it empty.
                Assert.Equal(0, new FileInfo(path).Length);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ListeningUnixSocketIsOpen()
        {
            var name = UniquePipeName();
            var path = PlatformHelper.GetPipeFullPath(name);
            try
            {
                using (var socket = new Socket(AddressFamily.Unix, SocketType.Stream, ProtocolType.Unspecified))
                {
                    // Binding creates the socket file at the path the helper computes, and Listen
                    // makes the socket accept connections.
                    socket.Bind(new UnixDomainSocketEndPoint(path));
                    socket.Listen(1);
                    Assert.True(PlatformHelper.PipeIsAlreadyOpened(name));
                }
            }
            finally
            {
                // Closing a Unix domain socket leaves its file in place, so the file is removed
                // here.
                File.Delete(path);
            }
        }
    }
}
