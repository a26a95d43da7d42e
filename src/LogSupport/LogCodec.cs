namespace LogSupport
{
    /// <summary>
    /// Turns a log's text into the body that is sent to the logging address.
    /// </summary>
    public abstract class LogCodec
    {
        public abstract string contentType { get; }

        public abstract byte[] encode(string text);
    }
}
