/*
 * Exposes one settable change callback that takes a string and two object arguments.
 */
namespace ui
{
    using System;

    public interface ITFriends
    {
        Action<string, object, object> OnChanged { get; set; }
    }
}
