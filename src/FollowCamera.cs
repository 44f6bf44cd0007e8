/*
 * Smoothly follows the player ship and leans the view toward the mouse reticle. Start caches the
 * ship found through SessionManager and snaps the camera onto it. Each Update builds a desired
 * point from the ship position plus an offset toward the reticle, then eases the camera toward
 * that point.
 */
using UnityEngine;

public class FollowCamera : MonoBehaviour
{
    public float m_FollowSpeed = 8.0f;
    public float m_PanningMaxDistance = 20.0f;
    public float m_PanningDeltaX = 4.0f;
    public float m_PanningDeltaY = 4.0f;

    private Transform m_Target;
    private Transform m_Transform;
    private MouseReticle m_MouseReticle;

    private void Start()
    {
        m_Target = FindAnyObjectByType<SessionManager>().PlayerShip.m_Transform;
        m_MouseReticle = FindAnyObjectByType<MouseReticle>();
        m_Transform = GetComponent<Transform>();
        m_Transform.localPosition = m_Target.position;
    }

    private void Update()
    {
        Vector3 targetPos = m_Target.position;

        # region Reticle-based panning
        if (m_MouseReticle != null)
        {
            var delta = m_MouseReticle.TargetPosition - targetPos;
            var deltaMag = delta.magnitude;
            // Skips panning when the reticle is nearly on the ship, which also avoids dividing by
            // a near-zero length.
            if (deltaMag > 0.01f)
            {
                var deltaNorm = delta / deltaMag;
                // The pan strength grows linearly with reticle distance and stops growing at
                // m_PanningMaxDistance; for example, distance 10 with max 20 gives 0.5.
                var panningLerp = Mathf.Clamp01(deltaMag / m_PanningMaxDistance);
                // With a strength of 0.5 and m_PanningDeltaX 4, the camera shifts 2 units toward
                // the reticle.
                var panningAmountX = deltaNorm * panningLerp * m_PanningDeltaX;
                targetPos += panningAmountX;

                // Adds a world-up lift that uses the same strength and does not depend on which
                // way the reticle lies.
                var panningAmountY = m_PanningDeltaY * panningLerp * Vector3.up;
                targetPos += panningAmountY;
            }
        }
        #endregion // Reticle-based panning

        // Moves a fraction of the remaining distance each frame; at 60 fps with speed 8 that is
        // about 0.13. Lerp clamps the fraction at 1, so long frames snap to the target.
        m_Transform.localPosition = Vector3.Lerp(m_Transform.localPosition, targetPos, Time.deltaTime * m_FollowSpeed);
    }
}
