using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

/// <summary>
/// Places a rotating marker where the mouse ray meets the Y=0 play plane.
/// </summary>
public class MouseReticle : MonoBehaviour
{
    public Transform m_ModelRoot;

    private Camera m_MainCamera;

    // This is point on the play-plane (i.e. Y=0 plane).
    public Vector3 TargetPosition { get; private set; }

    private void Awake()
    {
        // Cached once; a camera swapped in later as main is not picked up.
        m_MainCamera = Camera.main;
    }

    // Update is called once per frame
    void Update()
    {
        // Raycast from the camera to the plane on which ships operate

        if (EventSystem.current.IsPointerOverGameObject())
        {
            // Hidden while the pointer is over UI so clicks on menus show no target;
            // TargetPosition keeps its last value.
            DisableReticle();
            return;
        }

        Vector2 mouse_position = Mouse.current.position.value;
        Ray ray = m_MainCamera.ScreenPointToRay(new Vector3(mouse_position.x, mouse_position.y, 0f));
        // Upward normal through the origin, i.e. the Y=0 plane ships move on.
        Plane plane = new Plane(Vector3.up, Vector3.zero);

        if (plane.Raycast(ray, out var distance))
        {
            TargetPosition = ray.GetPoint(distance);
            // Uses localPosition, so the world point only lands correctly if the root's parent
            // sits at the origin unrotated.
            m_ModelRoot.localPosition = TargetPosition;
            m_ModelRoot.gameObject.SetActive(true);
        }
        else
        {
            // Ray runs parallel to or away from the plane, so there is no hit point.
            DisableReticle();
        }

        // Spins 50 degrees per second even while hidden.
        m_ModelRoot.Rotate(0f, Time.deltaTime * 50f, 0f);
    }

    void DisableReticle()
    {
        m_ModelRoot.gameObject.SetActive(false);
    }
}
