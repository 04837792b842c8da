/*
 * Sits on the object holding the program-built animation clips, so their clip-end event, named
 * OnProgramAnimationEvent, is received here and forwarded to the registered delegate.
 */
using System;
using UnityEngine;

public class OyajiProgramAnimationEventHandler : MonoBehaviour {

    public delegate void EventHandler();

    private EventHandler eventHandler;

    /// <summary>
    /// Replaces any earlier delegate rather than adding to it.
    /// </summary>
    public void RegisterEventDelegate(EventHandler eventHandler) {
        this.eventHandler = eventHandler;
    }

    private void OnProgramAnimationEvent() {
        eventHandler();
    }

}
