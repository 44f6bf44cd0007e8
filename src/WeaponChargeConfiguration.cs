/*
 * Asset holding HDR colors for each weapon charge stage: ready, charging from cold to hot, firing,
 * and reloading from hot to cold. Alpha is hidden in the color picker.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Weapon Charge Config")]
public class WeaponChargeConfiguration : ScriptableObject
{
    [ColorUsage(false, true)]
    public Color m_ColorReady;

    [ColorUsage(false, true)]
    public Color m_ColorChargeCold;

    [ColorUsage(false, true)]
    public Color m_ColorChargeHot;

    [ColorUsage(false, true)]
    public Color m_ColorFiring;

    [ColorUsage(false, true)]
    public Color m_ColorReloadHot;

    [ColorUsage(false, true)]
    public Color m_ColorReloadCold;
}
