/*
 * Numbers guest moods from angry (0) up to happy (5), with None set to -1 below them all.
 * default(GuestState) is angry, not None.
 */
namespace kitchenLib
{
    public enum GuestState
    {
        None = -1,
        angry = 0,
        impatience = 1,
        tension = 2,
        meditative = 3,
        satisfied = 4,
        happy = 5,
    }
}
