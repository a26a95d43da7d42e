/*
 * One task row on the win screen. setData fills in the reward, progress, icon and localized title
 * from a Task. It enables the reward button only when the task is finished and its reward has not
 * been taken. Changes to taskId and reward button presses go out through OnChanged, and getSource
 * returns this component when asked for its own type name.
 */
using System;
using Engine;
using Engine.Bindings;
using Engine.Localization;
using Models;
using UnityEngine;
using UnityEngine.UI;

public class WinTaskItemView : MonoBehaviour, ISourceProvider
{
    public Image icon;

    public Text title;

    public Text rewardTF;
    public Text amountTF;

    public Text rewardsAmountTF;
    public GameObject button;
    public GameObject reward_icon;
    public Material DefaultMat;
    public Material GrayscaleMat;

    private Task _task;

    public const string field_taskId = "taskId";
    public static string BUTTON_CLICK = "buttonClick";

    private int _taskId;

    public Action<string, object, object> OnChanged { get; set; }

    public int taskId
    {
        get { return _taskId; }
        set
        {
            // Listeners are notified only when the id changes, with the old and new values.
            if (_taskId != value)
            {
                var oldValue = _taskId;
                _taskId = value;
                WindowModelHelper.safeCall(OnChanged, field_taskId, oldValue, _taskId);
            }
        }
    }

    public void setData(Task task, Sprite sprite, ILocalization localization)
    {
        _task = task;
        var id = _task.id;
        taskId = id;
        var progress = _task.progress;

        rewardsAmountTF.text = 'x' + _task.reward.ToString();
        amountTF.text = progress.ToString() + " / " + _task.need.ToString();

        icon.SetNativeSize();

        // Width is fixed at 40 after the native size is applied, and aspect is preserved for the
        // assigned sprite.
        RectTransformUtils.SetWidth(icon.rectTransform, 40);
        icon.preserveAspect = true;
        icon.sprite = sprite;
        // Example: id 7 and need 20 use the key TASK_7 and replace %NEED_VALUE% with 20.
        title.text = localization["TASK_" + id].Replace("%NEED_VALUE%", task.need.ToString());

        // Example: progress 20 of 20 with the reward not yet received enables the button with
        // DefaultMat; any other case disables it and uses GrayscaleMat.
        var baseFlag = progress >= task.need && !task.isReceivedReward;
        button.transform.GetComponent<Button>().interactable = baseFlag;
        button.GetComponent<Image>().material = baseFlag
            ? DefaultMat
            : GrayscaleMat;
    }

    public void hideButton()
    {
        button.SetActive(false);
    }

    public void taskRewardPicupPressed()
    {
        // Sends BUTTON_CLICK with the task and this GameObject in the old-value and new-value
        // slots.
        WindowModelHelper.safeCall(OnChanged, BUTTON_CLICK, _task, gameObject);
    }

    public object getSource(string name)
    {
        if (name == nameof(WinTaskItemView))
        {
            return this;
        }

        return null;
    }
}
