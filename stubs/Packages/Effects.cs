// Stand-in for two image-effect scripts: _2dxFX_Blood (a sprite turning to blood) and Unity's standard-assets
// UnityStandardAssets.ImageEffects.NoiseAndScratches (film grain and scratches). They hold their values and
// draw nothing.
using UnityEngine;

public class _2dxFX_Blood : MonoBehaviour
{
    public float _Alpha = 1f;
    public float TurnToBlood;
    public float Blood;
}

namespace UnityStandardAssets.ImageEffects
{
    public class NoiseAndScratches : MonoBehaviour
    {
        public float grainIntensityMin;
        public float grainIntensityMax;
        public float scratchIntensityMin;
        public float scratchIntensityMax;
    }
}
