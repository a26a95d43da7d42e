namespace utils
{
    /// <summary>
    /// Where the offer windows take their art from: the statistics server that Game sets from the
    /// flash var STAT_URL. offerAssets is that address, handed to the offer window with its data.
    /// </summary>
    public class OfferLoader
    {
        private string _serverUrl;

        public void setServerUrl(string url)
        {
            _serverUrl = url;
        }

        public string offerAssets
        {
            get { return _serverUrl; }
        }
    }
}
