/*
 * Scene component whose public methods each log the injected push notification manager and then
 * trigger one of its notification sends, or clear all pending ones. The manager arrives through
 * field injection, so these methods work only after the container has injected this object.
 */
using UnityEngine;
using Zenject;
using notifications;
public class NotificationTest : MonoBehaviour
{
    /// <summary>
    /// Filled in by the injection container rather than by a constructor, so it stays null until
    /// injection has run.
    /// </summary>
    [Inject]
    private readonly IPushNotificationManager _pushNotificationManager;

    public void clearAllNotifications() {
        Debug.Log("clearAllNotifications | " + _pushNotificationManager);
        _pushNotificationManager.clearNotifications();
    }

    public void oneDayTestNotif() {
        Debug.Log("oneDayTestNotif | " + _pushNotificationManager);
        // The manager prefixes this message with "test:" and schedules it one second out instead
        // of a full day.
        _pushNotificationManager.sendOneDayNotif();
    }

    public void threeDaysTestNotif() {
        Debug.Log("threeDaysTestNotif | " + _pushNotificationManager);
        _pushNotificationManager.sendThreeDaysNotif();
    }

    public void sevenDaysTestNotif() {
        Debug.Log("sevenDaysTestNotif | " + _pushNotificationManager);
        _pushNotificationManager.sendSevenDaysNotif();
    }

    public void dailyBonudTestNotif() {
        Debug.Log("dailyBonudTestNotif | " + _pushNotificationManager);
        _pushNotificationManager.sendDailyBonusAvailable();
    }

    public void friendsHelpGotTestNotif() {
        Debug.Log("friendsHelpGotTestNotif | " + _pushNotificationManager);
        _pushNotificationManager.sendFriendsHelpGot();
    }

    public void productsRestoredTestNotif() {
        Debug.Log("productsRestoredTestNotif | " + _pushNotificationManager);
        _pushNotificationManager.sendProductsRestored();
    }

    public void saleActiveTestNotif() {
        Debug.Log("saleActiveTestNotif | " + _pushNotificationManager);
        _pushNotificationManager.sendSaleStarted();
    }

}
