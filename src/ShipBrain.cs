/*
 * Holds the control intents that a subclass fills in for the Ship component on the same object,
 * which Awake finds. It also declares an allegiance check and a speed multiplier that defaults to
 * 1.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.InputSystem;

public abstract class ShipBrain : MonoBehaviour
{
    public abstract bool IsAllied();

    public Ship Host { get; private set; }
    public float DesiredHeading { get; set; }
    public Vector2 DesiredLateral { get; set; } = Vector2.zero;
    public bool DesiredSprint { get; set; }
    public bool DesiredFirePrimary { get; set; }
    public bool DesiredFireSecondary { get; set; }

    protected virtual void Awake()
    {
        Host = GetComponent<Ship>();
    }

    public virtual float GetSpeedMultiplier()
    {
        return 1f;
    }
}
