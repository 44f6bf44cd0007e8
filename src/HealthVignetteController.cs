using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

/// <summary>
/// Uses a curve to map a health fraction to the vignette intensity of the Volume on this object.
/// </summary>
public class HealthVignetteController : MonoBehaviour
{
  public AnimationCurve m_CurveOverall;

  private Vignette m_Vignette;

  void Awake()
  {
    // If the profile has no Vignette override, m_Vignette stays null and SetHealthFraction does
    // nothing.
    GetComponent<Volume>().profile.TryGet<Vignette>(out m_Vignette);
  }

  public void SetHealthFraction(float fraction)
  {
    if (null != m_Vignette)
    {
      m_Vignette.intensity.value = m_CurveOverall.Evaluate(fraction);
    }
  }
}
