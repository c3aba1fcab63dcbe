/*
 * Swings a tutorial finger image left and right around the horizontal centre of the main canvas,
 * but only while the image's GameObject is active. The x position is half the canvas pixel width
 * plus 100 × sin(frameCount × 0.05), while y and z are kept. The motion is frame-based, so one
 * swing takes about 126 frames, about 2.1 s at 60 fps. SetDisplayFinger only toggles
 * Image.enabled, which does not stop the movement because that checks activeSelf.
 */
using UnityEngine;
using UnityEngine.UI;

using LanbeTix;

namespace LandeLor.Game.Sh
{
    public class ShUITutorialFingerIcon : MonoBehaviour
    {
        [SerializeField] UnityEngine.UI.Image m_imageFinger = null;

        // Equation係数
        float mSinRatio = 0.05f;
        #region Unity

        /// <summary>
        /// Unity.Awake()
        /// </summary>
        void Awake()
        {
        }

        /// <summary>
        /// Unity.Update()
        /// </summary>
        void Update()
        {
            UpdatePosition();
        }

        /// <summary>
        /// 左右に移動させる.
        /// </summary>
        public void UpdatePosition()
        {
            if( m_imageFinger == null ) return;
            if( !m_imageFinger.gameObject.activeSelf ) return;

            var canvas = SingletonBehaviour<ShUIController>.Instance.GetCanvasMain();
            var pos = m_imageFinger.transform.position;
            var offsetX = 0f;
            // offsetX is 0, so this is the canvas's horizontal centre in pixels.
            var right = ( canvas.pixelRect.width * 0.5f ) - offsetX;

            var newPos = new Vector3( right + 100f * Mathf.Sin( Time.frameCount * mSinRatio ) , pos.y , pos.z );
            m_imageFinger.transform.position = newPos;
        }
        #endregion
        public void SetDisplayFinger(bool display)
        {
            if( m_imageFinger == null ) return;
            m_imageFinger.enabled = display;
        }
    
    }
}
