/*
 * String keys that name the hint types. They are static fields rather than constants, so they can
 * be reassigned.
 */
namespace Kitchen
{
    public class HintsTypes
    {
        public static string SERVE_CLIENTS_TYPE = "serveClients";
        public static string TIME_TYPE = "time";
        public static string ESSENTIAL_DISH_TYPE = "essentialDishNeed";
        public static string POSSIBLE_TO_LOSE_TYPE = "possibleToLose";
    }
}
