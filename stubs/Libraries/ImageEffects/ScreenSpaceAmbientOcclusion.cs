// Stand-in for Unity Standard Assets' ScreenSpaceAmbientOcclusion image effect: nothing is drawn.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class ScreenSpaceAmbientOcclusion : MonoBehaviour
    {
    }
}
