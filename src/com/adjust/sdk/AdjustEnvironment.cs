/*
 * Lists the two environments, Sandbox and Production. Sandbox is 0, so it is the default value.
 */
namespace com.adjust.sdk
{
    public enum AdjustEnvironment
    {
        Sandbox,
        Production
    }
}
