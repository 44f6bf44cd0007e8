/*
 * Turns player input into the ship's desired heading, movement, sprint and fire state each frame.
 * Awake looks up the mouse reticle and the named input actions. Update aims with the gamepad's
 * look stick when a gamepad is present, and otherwise aims toward the reticle's point on the play
 * plane.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class ShipBrainPlayer : ShipBrain
{
    private MouseReticle m_Reticle;
    private InputAction m_InputActionMove;
    private InputAction m_InputActionLook;
    private InputAction m_InputActionFire1;
    private InputAction m_InputActionFire2;
    private InputAction m_InputActionSprint;

    protected override void Awake()
    {
        base.Awake();

        m_Reticle = Object.FindAnyObjectByType<MouseReticle>();
        m_InputActionMove = InputSystem.actions.FindAction("Move");
        m_InputActionLook = InputSystem.actions.FindAction("Look");
        m_InputActionFire1 = InputSystem.actions.FindAction("Fire1");
        m_InputActionFire2 = InputSystem.actions.FindAction("Fire2");
        m_InputActionSprint = InputSystem.actions.FindAction("Sprint");
    }

    // Update is called once per frame
    void Update()
    {
        Vector2 look_vector = (Gamepad.current != null)
            ? m_InputActionLook.ReadValue<Vector2>()
            : MathUtilities.ToFlatVec2(m_Reticle.TargetPosition - Host.m_Transform.localPosition);
        // Look vectors shorter than about 0.32 keep the previous heading, so a resting stick or a
        // reticle on top of the ship doesn't snap it to an arbitrary angle.
        if (look_vector.sqrMagnitude > 0.1f)
        {
            DesiredHeading = MathUtilities.CalculateHeading(look_vector);
        }
        DesiredLateral = m_InputActionMove.ReadValue<Vector2>().normalized;
        DesiredSprint = m_InputActionSprint.IsPressed();
        DesiredFirePrimary = m_InputActionFire1.IsPressed();
        DesiredFireSecondary = m_InputActionFire2.IsPressed();
    }

    public override bool IsAllied() { return true; }
}
