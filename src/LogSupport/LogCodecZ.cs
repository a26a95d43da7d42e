using System.IO;
using System.IO.Compression;
using System.Text;

namespace LogSupport
{
    /// <summary>
    /// Sends the log as zlib-compressed UTF-8 text (RFC 1950), to keep uploads small on mobile.
    /// </summary>
    public class LogCodecZ : LogCodec
    {
        public override string contentType
        {
            get { return "application/zlib"; }
        }

        public override byte[] encode(string text)
        {
            var output = new MemoryStream();
            using (var zlib = new ZLibStream(output, CompressionLevel.Optimal))
            {
                var bytes = Encoding.UTF8.GetBytes(text);
                zlib.Write(bytes, 0, bytes.Length);
            }
            return output.ToArray();
        }
    }
}
