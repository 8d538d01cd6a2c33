// Stand-in for Unity's Standard Assets image effects that the game switches and tunes; there is no camera
// image to process here, so each keeps its settings and its enabled state.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class VignetteAndChromaticAberration : MonoBehaviour
    {
        public float intensity = 0.036f;
        public float chromaticAberration = 0.2f;
    }
    public class Antialiasing : MonoBehaviour { }
    public class ScreenSpaceAmbientOcclusion : MonoBehaviour { }
    public class ScreenSpaceAmbientObscurance : MonoBehaviour { }
    public class Bloom : MonoBehaviour { }
}
