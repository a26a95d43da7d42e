using System.Text;

namespace LogSupport
{
    /// <summary>
    /// Sends the log as plain UTF-8 text.
    /// </summary>
    public class LogCodecText : LogCodec
    {
        public override string contentType
        {
            get { return "text/plain; charset=utf-8"; }
        }

        public override byte[] encode(string text)
        {
            return Encoding.UTF8.GetBytes(text);
        }
    }
}
