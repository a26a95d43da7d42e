/*
 * Push notification contract: an init call, sends tied to game events, scheduled sends and one-,
 * three- and seven-day sends, and a call that clears notifications.
 */
namespace notifications {
    public interface IPushNotificationManager {
        void init();
        void sendDailyBonusAvailable();
        void sendFriendsHelpGot();
        void sendSaleStarted();
        void sendProductsRestored();
        void clearNotifications();
        void sendScheduledNotifications();
        void sendOneDayNotif();
        void sendThreeDaysNotif();
        void sendSevenDaysNotif();
    }
}
