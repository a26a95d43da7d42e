using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
///     Reports presses on its object: onClick gets true when the pointer goes down, false when it
///     comes up, with the pointer's data and objectToPass.
/// </summary>
public class ClickReciever : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    [Serializable]
    public class ClickEvent : UnityEvent<bool, PointerEventData, object>
    {
    }

    public ClickEvent onClick = new ClickEvent();

    public object objectToPass;

    public void OnPointerDown(PointerEventData eventData)
    {
        onClick.Invoke(true, eventData, objectToPass);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        onClick.Invoke(false, eventData, objectToPass);
    }
}
