namespace GooglePlayGames
{
    /// <summary>
    /// A holder of values that define the Plugin's version.
    /// </summary>
    public class PluginVersion
    {
        /// <summary>
        ///  The version of the plugin as a number.
        /// </summary>
        public const int VersionInt = 2320;

        /// <summary>
        ///  The version of the plugin as user-visible string.
        /// </summary>
        public const string VersionString = @"0.9.10";

        /// <summary>
        /// The minimum version code of GMS Core this plugin is compatible with.
        /// </summary>
        public const long MinGmsCoreVersionCode = 6111000L;
    }
}
