// Stand-in for the off-screen indicator package's target component (not the package's code): it keeps
// what the game sets; the part of the package that draws the indicators is not here.
using UnityEngine;

namespace PixelPlay.OffScreenIndicator
{
    public class IndicatorTarget : MonoBehaviour
    {
        public bool NeedBoxIndicator;
        public Color TargetColor = new Color(1f, 1f, 1f);
    }
}
