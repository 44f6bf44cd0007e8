/*
 * Drives engine flare effects and two looping engine sounds from a boost flag and a lateral thrust
 * vector. Awake adds both audio sources and starts them silent. Each SetFlare call then eases a
 * boost level toward 0 or 1 and feeds it, along with the thrust direction, into the effects'
 * Throttle values and into the curves that set volume and pitch.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.VFX;

public class EngineFlares : MonoBehaviour
{
    [Header("VFX Links")]
    public VisualEffect[] m_BoostFlare;
    public VisualEffect m_DirectionForward;
    public VisualEffect m_DirectionReverse;
    public VisualEffect m_DirectionLeft;
    public VisualEffect m_DirectionRight;

    [Header("Tweaking")]
    public float m_BoostFadeSpeed = 2.5f;

    [Header("Audioooo")]
    public AnimationCurve m_BoostPitch;
    public AnimationCurve m_BoostVolume;
    public AnimationCurve m_RumblePitch;
    public AnimationCurve m_RumbleVolume;
    public AudioClip m_ClipEngineRumble;
    public AudioClip m_ClipEngineBoost;

    private AudioSource m_SoundEngineRumble;
    private AudioSource m_SoundEngineBoost;
    private const string k_ThrottleProperty = "Throttle";
    /// <summary>
    /// Smoothed boost level between 0 and 1, shared by the flare effects and the boost sound.
    /// </summary>
    private float m_BoostState;

    private void Awake()
    {
        m_SoundEngineRumble = gameObject.AddComponent<AudioSource>();
        m_SoundEngineRumble.clip = m_ClipEngineRumble;
        m_SoundEngineRumble.loop = true;
        m_SoundEngineRumble.volume = 0f;
        m_SoundEngineRumble.Play();

        m_SoundEngineBoost = gameObject.AddComponent<AudioSource>();
        m_SoundEngineBoost.clip = m_ClipEngineBoost;
        m_SoundEngineBoost.loop = true;
        m_SoundEngineBoost.volume = 0f;
        m_SoundEngineBoost.Play();
    }


    public void SetFlare(bool boost, Vector2 lateral)
    {
        // Moves a frame-scaled fraction of the way on each call: with deltaTime 0.02 and fade
        // speed 2.5, a boost from 0 reaches 0.05 on the first call.
        m_BoostState = Mathf.Lerp(m_BoostState, boost ? 1 : 0, Time.deltaTime * m_BoostFadeSpeed);

        foreach (VisualEffect flare in m_BoostFlare)
        {
            flare.SetFloat(k_ThrottleProperty, m_BoostState);
        }

        // Each axis sign drives one flare, so lateral (0.5, -1) sets right to 0.5 and reverse to
        // 1, and forward and left get 0.
        m_DirectionForward.SetFloat(k_ThrottleProperty, Mathf.Clamp01(lateral.y));
        m_DirectionReverse.SetFloat(k_ThrottleProperty, Mathf.Clamp01(-lateral.y));
        m_DirectionLeft.SetFloat(k_ThrottleProperty, Mathf.Clamp01(-lateral.x));
        m_DirectionRight.SetFloat(k_ThrottleProperty, Mathf.Clamp01(lateral.x));

        m_SoundEngineBoost.volume = m_BoostVolume.Evaluate(m_BoostState);
        m_SoundEngineBoost.pitch = m_BoostPitch.Evaluate(m_BoostState);
        m_SoundEngineRumble.volume = m_RumbleVolume.Evaluate(Mathf.Clamp01(lateral.magnitude));
        m_SoundEngineRumble.pitch = m_RumblePitch.Evaluate(Mathf.Clamp01(lateral.magnitude));
    }
}
