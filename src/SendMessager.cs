/*
 * Forwards every trigger and collision enter, stay and exit on its own object to target by calling
 * the named method there through SendMessage, with the event's name as the string argument. One
 * receiving method thus sees all six kinds and can tell them apart.
 */
using UnityEngine;

/// <summary>
/// Forwards its object's trigger and collision events to target as method(event name).
/// </summary>
public class SendMessager : MonoBehaviour
{
    public enum TypeEvent
    {
        OnTriggerEnter,
        OnTriggerStay,
        OnTriggerExit,
        OnCollisionEnter,
        OnCollisionStay,
        OnCollisionExit
    }

    public GameObject target;
    public string method;

    void OnTriggerEnter(Collider _other) { Send(TypeEvent.OnTriggerEnter); }
    void OnTriggerStay(Collider _other) { Send(TypeEvent.OnTriggerStay); }
    void OnTriggerExit(Collider _other) { Send(TypeEvent.OnTriggerExit); }
    void OnCollisionEnter(Collision _collision) { Send(TypeEvent.OnCollisionEnter); }
    void OnCollisionStay(Collision _collision) { Send(TypeEvent.OnCollisionStay); }
    void OnCollisionExit(Collision _collision) { Send(TypeEvent.OnCollisionExit); }

    private void Send(TypeEvent _event)
    {
        if (target)
        {
            // With no target nothing is sent. Unity's SendMessage, by default, logs an error when
            // no script on target has the method.
            target.SendMessage(method, _event.ToString());
        }
    }
}
