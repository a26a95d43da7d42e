/*
 * Lists the door types. conventional is 0 and so is the default value.
 */
namespace mapLib
{
    public enum DoorType
    {
        conventional,
        time,
        lostClients,
        essential,
        bonus
    }
}
