/*
 * Keeps a pair of cameras, one for the background and one for characters, plus three renderer
 * objects used to show a captured screen. Callers copy a scene camera's pose and lens settings
 * onto each camera, then switch the cameras on or off with SetActive and the renderers with
 * SetDisplay. The background camera's culling mask is swapped temporarily through a one-slot save
 * and restore pair.
 */
using UnityEngine;
using LanbeTix;

namespace LandeLor.Game.Sh
{
    /// <summary>
    /// スクリーンショット背景のコンポーネント
    /// </summary>
    public class ShScreenCapture : SingletonBehaviour<ShScreenCapture>
    {
        #region Serialize.

        [SerializeField]
        private Camera m_cameraBackground;

        [SerializeField]
        private Camera m_cameraCharacter;

        [SerializeField]
        private GameObject m_captureRenderer;

        [SerializeField]
        private GameObject m_rendererBackground;

        [SerializeField]
        private GameObject m_rendererCharacter;

        #endregion Serialize.

        /// <summary>
        /// Only one saved mask is kept, so a second push before a pop overwrites it, and the pop
        /// restores only the mask saved by the latest push.
        /// </summary>
        private int mPrevBackgroundCullingMask;

        /// <summary>
        /// Null when the character camera renders to the screen rather than to a texture.
        /// </summary>
        public Texture charaTexture{ get{ return this.m_cameraCharacter.targetTexture; } }

        public void SetupCharacterCamera(Camera source)
        {
            this.m_cameraCharacter.transform.localPosition = source.transform.localPosition;
            this.m_cameraCharacter.transform.localRotation = source.transform.localRotation;
            this.m_cameraCharacter.cullingMask = source.cullingMask;
            this.m_cameraCharacter.fieldOfView = source.fieldOfView;
            this.m_cameraCharacter.nearClipPlane = source.nearClipPlane;
            this.m_cameraCharacter.farClipPlane = source.farClipPlane;
        }
        /// <summary>
        /// Copies the source's world position and rotation into this camera's local ones and leaves
        /// the culling mask alone, since that is handled by the push and pop methods.
        /// </summary>
        public void SetupBackgroundCamera(Camera source)
        {
            this.m_cameraBackground.transform.localPosition = source.transform.position;
            this.m_cameraBackground.transform.localRotation = source.transform.rotation;
            this.m_cameraBackground.fieldOfView = source.fieldOfView;
            this.m_cameraBackground.nearClipPlane = source.nearClipPlane;
            this.m_cameraBackground.farClipPlane = source.farClipPlane;
        }

        public void PushBackgroundCullingMask(int newMask)
        {
            this.mPrevBackgroundCullingMask = this.m_cameraBackground.cullingMask;
            this.m_cameraBackground.cullingMask = newMask;
        }
        public void PopBackgroundCullingMask()
        {
            this.m_cameraBackground.cullingMask = this.mPrevBackgroundCullingMask;
        }

        public void SetActive(bool actived)
        {
            this.m_cameraBackground.gameObject.SetActive(actived);
            this.m_cameraCharacter.gameObject.SetActive(actived);
        }
        public void SetActive(bool activedBackground, bool activedCharacter)
        {
            this.m_cameraBackground.gameObject.SetActive(activedBackground);
            this.m_cameraCharacter.gameObject.SetActive(activedCharacter);
        }

        /// <summary>
        /// Only the capture renderer follows displayed; the two inner renderers default to shown
        /// whatever its value.
        /// </summary>
        public void SetDisplay(bool displayed, bool activeBackground = true, bool activeCharacter = true)
        {
            this.m_rendererBackground.SetActive(activeBackground);
            this.m_rendererCharacter.SetActive(activeCharacter);
            this.m_captureRenderer.SetActive(displayed);
        }
    }
}
