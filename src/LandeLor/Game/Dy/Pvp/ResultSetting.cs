/*
 * Holds result screen tuning as a ScriptableObject: motion name formats for each outcome with a
 * two-digit number, camera field of view, and character and camera placement.
 */
namespace LandeLor.Game.Dy.Pvp
{
    using UnityEngine;

    public class ResultSetting : ScriptableObject
    {
        public string winMotionNameFomat = "win_loop_{0:D2}";
        public string defeatMotionNameFomat = "defeat_loop_{0:D2}";
        public string drawMotionNameFomat = "draw_loop_{0:D2}";
        public float cameraFov = 14.0f;
        public TransformInfo charaTrans = new TransformInfo();
        public TransformInfo cameraTrans = new TransformInfo();
    }
}
