/*
 * Short example of the Security library: prints what each of its public calls answers on the
 * machine it runs on, for the pipe name and mutex name given on the command line.
 */
using System;
using Unity.Licensing.Platform.FileSystem;

namespace Unity.Licensing.Platform.Example
{
    /// <summary>
    /// Console entry point of the example.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Prints one labelled line per library call.
        /// </summary>
        /// <param name="args">&lt;pipe-name&gt; &lt;mutex-name&gt; [environment]</param>
        /// <returns>0 on success, 1 when the library rejects an argument, 2 on wrong usage</returns>
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: Example <pipe-name> <mutex-name> [environment]");
                return 2;
            }

            try
            {
                if (args.Length > 2)
                    PlatformHelper.CurrentEnvironment = args[2];

                Console.WriteLine($"IsWindows: {PlatformHelper.IsWindows}");
                Console.WriteLine($"IsOSX: {PlatformHelper.IsOSX}");
                Console.WriteLine($"IsLinux: {PlatformHelper.IsLinux}");
                Console.WriteLine($"IsWindows10OrGreater: {PlatformHelper.IsWindows10OrGreater}");
                Console.WriteLine($"OSVersion: {PlatformHelper.OSVersion}");
                Console.WriteLine($"PipeFullPath: {PlatformHelper.GetPipeFullPath(args[0])}");
                Console.WriteLine($"ServerPipePath: {PlatformHelper.GetServerPipePath(args[0])}");
                Console.WriteLine($"PipeIsAlreadyOpened: {PlatformHelper.PipeIsAlreadyOpened(args[0])}");
                Console.WriteLine($"UnityCommonDirectory: {UnityPaths.UnityCommonDirectory}");
                Console.WriteLine($"UnityUserDirectory: {UnityPaths.UnityUserDirectory}");
                Console.WriteLine($"LogfileDirectory: {UnityPaths.LogfileDirectory}");
                Console.WriteLine($"HubUserDirectory: {UnityPaths.HubUserDirectory}");
                Console.WriteLine($"UNITY_USER_DIR: {Environment.GetEnvironmentVariable("UNITY_USER_DIR")}");
                Console.WriteLine($"ServicesConfigurationFile: {UnityPaths.ServicesConfigurationFile}");
                Console.WriteLine($"CachedRemoteServicesConfigurationFile: {UnityPaths.CachedRemoteServicesConfigurationFile}");
                foreach (var licensePath in UnityPaths.LicensePaths)
                    Console.WriteLine($"LicensePath: {licensePath}");
                Console.WriteLine($"MutexPath: {UnityPaths.GetMutexPath(args[1])}");
                return 0;
            }
            catch (ArgumentException e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
        }
    }
}
