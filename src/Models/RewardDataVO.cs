using System.Xml;

namespace Models
{
    /// <summary>
    /// An ad or offerwall reward for the chef reward popup: plain amounts, or a reward node of ads.xml.
    /// </summary>
    public class RewardDataVO
    {
        public int money;
        public int gold;
        public bool adReward;
        public bool offerWallReward;
        public XmlNode nodeXml;
    }
}
