/*
 * Holds the scene references for one door and turns calls into animator flags and object toggles.
 * init hides the cursor and both shining effects and closes the door. playOpen sets the open flag,
 * and an animation frame event labelled open_end then switches to idle. doorClicked lights the
 * hard or normal shine while the pointer is pressed and raises OnDoorClicked on a release that is
 * not a drag.
 */
using mapLib;
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class DoorData : MonoBehaviour
{
    public GameObject shiningEffectObject;

    public GameObject shiningHardEffectObject;

    public Animator idleAnimator;

    public GameObject[] typeIcons;

    public GameObject cursor;

    [SerializeField]
    private string _type;

    private bool isOpened = false;
    private bool _locationDifficul = false;

    public System.Action OnDoorClicked;

    public bool isBonus
    {
        get
        {
            // Only the door_5 type string counts as a bonus door.
            return ("door_5" == this._type);
        }
    }

    public UnityEngine.Transform position
    {
        get { return this.gameObject.transform; }
    }

    public bool locationDifficul
    {
        set
        {
            this._locationDifficul = value;
        }
    }

    public void init()
    {
        if (this.cursor != null)
        {
            this.cursor.SetActive(false);
        }
        if (this.shiningEffectObject != null)
        {
            this.shiningEffectObject.SetActive(false);
        }
        if (this.shiningHardEffectObject != null)
        {
            this.shiningHardEffectObject.SetActive(false);
        }
        this.setClosed();
    }

    /// <summary>
    /// Receives animation frame labels; only open_end marks the door as opened and moves the
    /// animator to idle.
    /// </summary>
    public void OnEnterFrameHandler(string frameLabel)
    {
        if (frameLabel == "open_end")
        {
            this.isOpened = true;
            this.Idle();
        }
    }

    public void doorClicked(bool isDown, PointerEventData eventData, object passedObject)
    {
        // The hard shine is used when it exists and the location is difficult; otherwise the
        // normal shine is used, if present.
        if (this.shiningHardEffectObject != null && this._locationDifficul)
        {
            this.shiningHardEffectObject.SetActive(isDown);
        }
        else if (this.shiningEffectObject != null)
        {
            this.shiningEffectObject.SetActive(isDown);
        }
        // A release that ends a drag does not count as a click, so panning the map over a door
        // does not open it.
        if (!isDown && !eventData.dragging && OnDoorClicked != null)
        {
            OnDoorClicked();
        }
    }

    private void Idle()
    {
        if (this.idleAnimator == null)
        {
            return;
        }
        this.idleAnimator.SetBool("open", false);
        this.idleAnimator.SetBool("idle", true);
    }

    /// <summary>
    /// Activates only the icon whose index equals the enum value: a value of 2 shows typeIcons[2]
    /// and hides all the others.
    /// </summary>
    public void setLevelType(DoorType levelType)
    {
        if (this.typeIcons != null)
        {
            for (int i = 0; i < this.typeIcons.Length; i++)
            {
                this.typeIcons[i].SetActive((int)levelType == i);
            }
        }
    }

    public void setClosed()
    {
        // Without an animator the method returns early, and isOpened is left unchanged as well.
        if (this.idleAnimator == null)
        {
            return;
        }
        this.isOpened = false;
        this.idleAnimator.SetBool("open", false);
        this.idleAnimator.SetBool("idle", false);
    }

    public void playOpen()
    {
        if (this.idleAnimator == null)
        {
            return;
        }
        this.idleAnimator.SetBool("idle", false);
        this.idleAnimator.SetBool("open", true);
    }

    public void showCursor()
    {
        if (this.cursor != null)
        {
            this.cursor.SetActive(true);
        }
    }
}
