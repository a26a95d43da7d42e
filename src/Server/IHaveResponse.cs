namespace Server
{
    /// <summary>
    ///     A controller that builds its reply: a JSON string in the server's envelope {"response":{...}}.
    /// </summary>
    public interface IHaveResponse
    {
        string createResponse();
    }
}
