using GARLAVEX.Platform;

namespace GARLAVEX.AppConnectors.RMS12 {
    /// <summary>
    /// Tender settings of the connector, read from the machine settings in the registry.
    /// </summary>
    public class TenderConfig {
        private const string regPathGARLAVEXRoot = @"SOFTWARE\BeldaVex";
        private const string regSettingsPath = "Settings";

        /// <summary>
        /// Description of the store tender that settles paid web orders; empty when not set.
        /// </summary>
        public static string WebTender {
            get { return Registry.GetStringKey(regPathGARLAVEXRoot, regSettingsPath, "WebTender", ""); }
        }
    }
}
