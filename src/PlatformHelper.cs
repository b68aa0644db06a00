/*
 * Answers platform questions at run time from RuntimeInformation and builds pipe paths from them.
 * The Windows 10 check runs once during type initialization and its result is kept in a read-only
 * field, while the OS tests are evaluated again on every access. Pipe names pass through
 * GetPipeFullPath, which both the server-path helper and PipeIsAlreadyOpened reuse, so changing
 * the prefix or suffix changes every pipe path these methods produce.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace Unity.Licensing.Platform
{
    /// <summary>
    /// Helpers to detect Windows, Mac OSX or Linux
    /// </summary>
    public static class PlatformHelper
    {
        /// <summary>
        /// True if operating system is Windows, false otherwise.
        /// </summary>
        public static bool IsWindows => RuntimeInformation.IsOSPlatform(OSPlatform.Windows);

        /// <summary>
        /// True if operating system is Mac, false otherwise.
        /// </summary>
        public static bool IsOSX => RuntimeInformation.IsOSPlatform(OSPlatform.OSX);

        /// <summary>
        /// True if operating system is Linux, false otherwise.
        /// </summary>
        public static bool IsLinux => RuntimeInformation.IsOSPlatform(OSPlatform.Linux);

        /// <summary>
        /// true if Windows version is 10 or greater, false otherwise.
        /// </summary>
        public static readonly bool IsWindows10OrGreater = IsWindows10OrGreaterMethod();

        /// <summary>
        /// True if Windows version is 10 or greater, false otherwise.
        /// </summary>
        /// <returns>True if Windows version is 10 or greater, false otherwise.</returns>
        static bool IsWindows10OrGreaterMethod()
        {
            // Non-Windows systems return before any parsing, so the description checks below only
            // ever see Windows descriptions.
            if (!IsWindows)
                return false;

            // A plain substring test handles the Windows 10 text directly, without going through
            // the regex.
            if (RuntimeInformation.OSDescription.Contains("Microsoft Windows 10"))
                return true;

            // Captures exactly two digits after "Microsoft Windows", so for a description such as
            // "Microsoft Windows 11 ..." the group is "11", while a one-digit version such as
            // "6.1" gives no match at all.
            var match = Regex.Match(RuntimeInformation.OSDescription, @"Microsoft\sWindows\s([0-9]{2})");

            try
            {
                // When the regex did not match, the group text is empty, TryParse fails and
                // control falls through to false; a captured "11" parses and passes the test 10 <=
                // 11.
                if (int.TryParse(match.Groups[1].ToString(), out var version) && 10 <= version)
                    return true;
            }
            catch (Exception e)
            {
                // this shouldn't be blocking
                Console.WriteLine(e);
            }

            return false;
        }

        /// <summary>
        /// Get the os version
        /// </summary>
        public static readonly string OSVersion = RuntimeInformation.OSDescription;

        /// <summary>
        /// Name of the environment currently in use.
        /// </summary>
        public static string CurrentEnvironment { get; set; } = "production";
        
        /// <summary>
        /// Get the prefix of the pipe path
        /// </summary>
        public static string PipePathPrefix => IsWindows ? @"\\.\pipe\" : "/tmp/";

        /// <summary>
        /// Get the suffix of the pipe path
        /// Windows pipe does not physically exist on a file system, it's using a pattern to be recognized
        /// while Unix is physically on a file system, and need an extension to work.
        /// </summary>
        public static string PipePathSuffix => IsWindows ? "" : ".sock";

        /// <summary>
        /// Get the full path of a pipe
        /// </summary>
        /// <param name="pipeName">Pipe name without the path prefix and suffix</param>
        /// <returns>The full pipe path</returns>
        public static string GetPipeFullPath(string pipeName) => PipePathPrefix + pipeName + PipePathSuffix;

        /// <summary>
        /// When creating a server pipe (windows), the path of the actual pipe is given without the prefix path '//./pipe/',
        /// on Unix the path should be the same as the one to connect
        /// </summary>
        /// <param name="pipeName">Pipe name without full path</param>
        /// <returns>The server pipe path</returns>
        public static string GetServerPipePath(string pipeName) => IsWindows ? pipeName : GetPipeFullPath(pipeName);
        
        /// <summary>
        /// Check if the other end of the pipe is open to accept connection.
        /// </summary>
        /// <param name="pipeName">Pipe name without the path prefix and suffix</param>
        /// <returns>True if the pipe is open, false otherwise</returns>
        public static bool PipeIsAlreadyOpened(string pipeName)
        {
            // For example "abc" becomes \\.\pipe\abc on Windows and /tmp/abc.sock elsewhere.
            var pipePath = GetPipeFullPath(pipeName);
            
            // no file the pipe must be closed
            if (!File.Exists(pipePath)) 
                return false;
            
            // windows hold on to the pipe handle, it owns it.
            if (IsWindows) 
                return true;
            
            // clear the file and just create a new one if no one is still listerning.
            try
            {
                // FileMode.Create creates or truncates the file at the pipe path, and the handle
                // is released at once; only IOException is caught, so other exceptions, such as a
                // permission failure, reach the caller.
                File.Open(pipePath, FileMode.Create, FileAccess.Write).Dispose();
            }
            catch(IOException)
            {
                // An IOException from that open is taken to mean the endpoint is still in use.
                return true;
            }
            
            // Reached only when the open succeeded, which leaves an empty file at the path, and
            // the pipe is then reported as closed.
            return false;
        }
    }
}
