/*
 * Shared status record for an asynchronous operation: progress, a done flag, error text and an
 * untyped result that the runner fills in.
 */
namespace Engine
{
    public class AsyncProcess
    {
        public float progress = 0;
        public bool isDone = false;
        public string error = null;

        public object result = null;
    }
}
