/*
 * Holds the robot's folder layout and its status labels. Each folder property rebuilds its path
 * from ApplicationName on every read, so reassigning that field moves every derived path at once.
 */
namespace MelleRex.Persistence
{
    public class Basic
    {
        /// <summary>
        /// This is a static field rather than a const, so it can change at run time, and the folder
        /// getters pick up the new value on their next read.
        /// </summary>
        public static string ApplicationName = "Robot";

        public const bool DEBUG = false;

        internal static string MetaFolder { get { return $@"{System.Environment.GetEnvironmentVariable("ProgramData")}\{"Automation Labs"}\"; } }
        public static string ApplicationFolder { get { return $@"{MetaFolder}\{ApplicationName}\"; } }
        internal static string PublicFolder { get { return $@"C:\{ApplicationName}\"; } }
        internal static string WorkflowFullPath { get { return $@"{ApplicationFolder}\Robot.wflow"; } }

        internal static string ConfigurationFolder { get { return $@"{ApplicationFolder}\Configurations\"; } }
        internal static string BlueprintsFolder { get { return $@"{ApplicationFolder}\Blueprints\"; } }

        internal static string LogsFolder { get { return $@"{PublicFolder}\Logs\"; } }
        internal static string SearchResultFolder { get { return $@"{PublicFolder}\SearchResults\"; } }
        internal static string DoneFolder { get { return $@"{PublicFolder}\Done\"; } }

        public static string DELETED = "DELETED";

        /// <summary>
        /// Queues filters files on these labels: EXTRACTION, INTEGRATION and INTEGRATED each select
        /// one of its views.
        /// </summary>
        public const string ERROR = "ERROR";
        public const string EXTRACTION = "EXTRACTION";
        public const string WAITING = "WAITING";
        public const string INTEGRATION = "INTEGRATION";
        public const string INTEGRATED = "INTEGRATED";
    }
}
