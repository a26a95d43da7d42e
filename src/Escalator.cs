/*
 * Wraps an escalator prefab. instanceUpdated finds the animator, the child named shining and the
 * click receiver, passes itself as the click's object, hides the shine and stops the animator. The
 * shine follows the press, and onClickAction runs on release.
 */
using System;
using mapLib;
using UMP;
using utils;
using UnityEngine;
using UnityEngine.EventSystems;

public class Escalator : NestedPrefab
{
    public Action<bool, PointerEventData, object> onClickAction;

    private Animator _animator;

    private GameObject _shining;

    protected override void instanceUpdated()
    {
        this._animator = instance.GetComponentInChildren<Animator>();
        this._shining = instance.transform.FindChildRecursive("shining").gameObject;
        ClickReciever click_reciever = instance.GetComponentInChildren<ClickReciever>();
        click_reciever.objectToPass = this;
        click_reciever.onClick.AddListener(OnClicked);

        this._shining.SetActive(false);
        this.stop();
    }

    private void OnClicked(bool isDown, PointerEventData eventData, object passedObject)
    {
        this._shining.SetActive(isDown);
        if (!isDown)
        {
            // Called without a null check, so onClickAction must be assigned before the first
            // release.
            onClickAction(isDown, eventData, passedObject);
        }
    }

    public void play(bool up)
    {
        this._animator.enabled = true;
        // animDirection is 1 for up and -1 for down, and enabling the animator resumes it from
        // where stop left it.
        this._animator.SetFloat("animDirection", up ? 1 : -1);
    }

    public void stop()
    {
        this._animator.enabled = false;
    }
}
