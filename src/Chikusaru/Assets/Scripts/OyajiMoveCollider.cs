/*
 * Forwards each trigger entry to the registered handlers, passing the other collider.
 */
using UnityEngine;

public class OyajiMoveCollider : MonoBehaviour {

  public delegate void EventHandler(Collider other);
  private EventHandler eventHandler;
  public void RegisterEventHandler(EventHandler eventHandler) {
    this.eventHandler += eventHandler;
  }

  void OnTriggerEnter(Collider other) {
    eventHandler(other);
  }
}
