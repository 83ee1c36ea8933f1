/*
 * Gives a GameObject one click callback. Get reuses the listener already on the object or adds
 * one, and OnPointerClick passes the clicked object to onClick.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 点击监听：EventTriggerListener.Get(go).onClick = ...
/// </summary>
public class EventTriggerListener : EventTrigger
{
    public delegate void VoidDelegate(GameObject go);
    /// <summary>
    /// A single delegate: assigning it replaces the earlier handler, and assigning null makes
    /// clicks do nothing.
    /// </summary>
    public VoidDelegate onClick;

    public static EventTriggerListener Get(GameObject go)
    {
        EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
        if (listener == null)
        {
            listener = go.AddComponent<EventTriggerListener>();
        }
        return listener;
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        if (onClick != null)
        {
            onClick(gameObject);
        }
    }
}
