/*
 * Drives the eye texture offset each frame, either from a direction vector or from a transform's
 * position. In manual mode the direction is normalized and scaled per axis, so (3,4) with range
 * (0.005,0.005) gives (0.003,0.004). Otherwise the local position is scaled by 100 with y flipped,
 * so (0.001,0.002) becomes (0.1,-0.2).
 */
using UnityEngine;

namespace LandeLor.Game.Common
{
    public class SingleEyeController : MonoBehaviour
    {
        public Material eyeMaterial;

        public Transform eyeUV;

        public bool manualMode = false;

        public Vector2 lineOfSightPower = new Vector2();

        public Vector2 offsetRange = new Vector2();

        private void Update()
        {
            if (manualMode)
            {
                Vector2 normalizedLineOfSightPower = lineOfSightPower.normalized;
                Vector2 pixel = Vector2.Scale(normalizedLineOfSightPower, offsetRange);

                eyeMaterial.mainTextureOffset = pixel;
            }
            else
            {
                Vector2 positionPixel = eyeUV.localPosition * 100;
                positionPixel.y *= -1;
                eyeMaterial.mainTextureOffset = positionPixel;
            }
        }

        public void ResetParameter()
        {
            lineOfSightPower.x = 0.0f;
            lineOfSightPower.y = 0.0f;

            offsetRange.x = 0.005f;
            offsetRange.y = 0.005f;
        }
    }
}
