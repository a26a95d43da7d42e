using LitJson;

namespace Engine.Net
{
    /// <summary>
    ///     Network settings read from a JSON config (config/networkConfiguration.json).
    /// </summary>
    public class NetConfig
    {
        /// <summary>
        /// Seconds between two checks of the connection.
        /// </summary>
        public readonly float connectionCheckInterval;

        public NetConfig(string configName, IResourceLoader loader)
        {
            JsonData config = JsonMapper.ToObject(loader.loadText(configName));
            connectionCheckInterval = float.Parse(config["connectionCheckInterval"].ToString(), System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
