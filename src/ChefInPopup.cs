/*
 * Plays a looping chef animation inside a popup: when the nested instance changes, it finds the
 * AnimatorControllerHelper, resets it and starts the configured clip, which defaults to chef_idle.
 */
using Animations;
using UnityEngine;

public class ChefInPopup : NestedPrefab
{
    private AnimatorControllerHelper _animtorController;

    [SerializeField]
    private string _animationName = "chef_idle";

    [SerializeField]
    private int _sortingOrderLevel = 5;

    protected override void instanceUpdated()
    {
        this._animtorController = instance.GetComponentInChildren<AnimatorControllerHelper>();
        this._animtorController.ResetAnimators();
        this.play(true, 0);
    }

    public void play(bool up = true, int playTimes = 0)
    {
        this._animtorController.PlayCurrentAnimator(this._animationName, true);
    }

    public void stop()
    {
        // Stops the current animator through the helper.
        this._animtorController.StopCurrentAnimator(false);
    }
}
