/*
 * Resolves folder and file locations for the current platform once, when the type is first used,
 * because the static constructor runs Initialize. Initialize writes Windows defaults first and
 * then overwrites them for macOS or Linux, and the three directory setters copy each value into a
 * process environment variable. Configuration and license locations are derived from those
 * directories. The services configuration path is fixed during Initialize, whereas the cached
 * remote configuration path and the license search list are rebuilt on every read, so they follow
 * later changes to the directories or to the current environment name.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Unity.Licensing.Platform.FileSystem
{
    /// <summary>
    /// Everything related to paths usage
    /// </summary>
    public static class UnityPaths
    {
        /// <summary>
        /// Name of the folder where Unity items are stored
        /// </summary>
        public const string HubConfigFolderName = "UnityHub";
        
        /// <summary>
        /// Path to the common folder
        /// </summary>
        static string m_CommonDirectory;
        
        /// <summary>
        /// Path to the user folder
        /// </summary>
        static string m_UserDirectory;
        /// <summary>
        /// Path to the logfile folder
        /// </summary>
        static string m_LogfileDirectory;

        static UnityPaths()
        {
            // Running Initialize here means every property already holds a path, and the matching
            // environment variables are already set, before any member is read.
            Initialize();
        }

        /// <summary>
        /// Common path on the hard drive
        /// </summary>
        public static string UnityCommonDirectory
        {
            get => m_CommonDirectory;
            internal set
            {
                m_CommonDirectory = value;
                // Copies the value into the process environment, which child processes started
                // afterwards inherit; the user and log directory setters do the same under their
                // own variable names.
                Environment.SetEnvironmentVariable("UNITY_COMMON_DIR", m_CommonDirectory);
            }
        }

        /// <summary>
        /// Path to the user hard drive
        /// </summary>
        public static string UnityUserDirectory 
        {
            get => m_UserDirectory;
            internal set
            {
                m_UserDirectory = value;
                Environment.SetEnvironmentVariable("UNITY_USER_DIR", m_UserDirectory);
            }
        }
        
        /// <summary>
        /// Path to Unity logfile folder
        /// </summary>
        public static string LogfileDirectory 
        {
            get => m_LogfileDirectory;
            internal set
            {
                m_LogfileDirectory = value;
                Environment.SetEnvironmentVariable("UNITY_LOGS_DIR", m_LogfileDirectory);
            }
        }

        /// <summary>
        /// Path to the service configuration file
        /// </summary>
        public static string ServicesConfigurationFile { get; internal set; }
        
        /// <summary>
        /// Path to the cached remote service configuration file for the current environment.
        /// </summary>
        public static string CachedRemoteServicesConfigurationFile => Path.Combine(UnityUserDirectory, "config", $"{PlatformHelper.CurrentEnvironment}.json");
        
        /// <summary>
        /// Path to the Hub user app configuration
        /// </summary>
        public static string HubUserDirectory { get; internal set; }
        
        /// <summary>
        /// All the possible path where a license can be located.
        /// </summary>
        public static IEnumerable<string> LicensePaths
        {
            get
            {
                // A new list is built on each read, in search order: the user directory, then on
                // Linux only the shared unity3d folder under CommonApplicationData, then the
                // common directory. That gives three entries on Linux and two on other platforms.
                var licensePathBase = new List<string>() { UnityUserDirectory };
                
                // There's no path per project or per major Unity version on Linux
                if (PlatformHelper.IsLinux)
                    licensePathBase.Add(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "unity3d"));
                
                licensePathBase.Add(UnityCommonDirectory);

                return licensePathBase;  
            }
        }
        
        /// <summary>
        /// Setup Unity paths based on platform
        /// </summary>
        internal static void Initialize()
        {
            // Win default
            UnityCommonDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Unity");
            UnityUserDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Unity");
            // This copies the user directory as it stands at this point and does not follow it
            // later, so the Linux branch has to assign LogfileDirectory again after replacing
            // UnityUserDirectory.
            LogfileDirectory = UnityUserDirectory;
            HubUserDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), HubConfigFolderName);

            // Windows keeps the defaults set above. macOS and Linux overwrite all four values, and
            // any other platform keeps the Windows-style paths.
            if (PlatformHelper.IsOSX)
            {
                HubUserDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Library", "Application Support", HubConfigFolderName);
                UnityCommonDirectory = Path.Combine("/", "Library", "Application Support", "Unity");
                UnityUserDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Library", "Unity");
                LogfileDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Library", "Logs", "Unity");
            }
            else if (PlatformHelper.IsLinux)
            {
                // SpecialFolderOption.Create asks .NET to create the base folder when it does not
                // exist yet, before the Unity subfolders are appended to it.
                HubUserDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), HubConfigFolderName);
                UnityCommonDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "unity3d", "Unity");
                UnityUserDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "unity3d", "Unity");
                LogfileDirectory = UnityUserDirectory;
            }
            
            // This is set after the platform branches so that it uses the final common directory.
            // On Windows, for example, it resolves to config/services-config.json inside the Unity
            // folder under CommonApplicationData.
            ServicesConfigurationFile   = Path.Combine(UnityCommonDirectory, "config", "services-config.json");
            
            // Needs to be independent of XDG_DATA_HOME since this is a folder for unity3d data that holds the services-config
            if (PlatformHelper.IsLinux)
                ServicesConfigurationFile   = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "unity3d", "config", "services-config.json");
        }

        /// <summary>
        /// Builds the global mutex path from a mutex name, with directory separators
        /// trimmed from the ends and replaced by dots elsewhere.
        /// </summary>
        public static string GetMutexPath(string mutexName)
        {
            // A null name and an empty name both raise ArgumentNullException.
            if (string.IsNullOrEmpty(mutexName))
                throw new ArgumentNullException(nameof(mutexName));

            // Example with '/' as the separator: "/a/b/" trims to "a/b" and becomes "a.b". A name
            // made only of separators is left as an empty string.
            string name = mutexName.Trim(Path.DirectorySeparatorChar).Replace(Path.DirectorySeparatorChar, '.');
            
            // For that example the result is Global\a.b.
            return @"Global\" + name;
        }
    }
}
