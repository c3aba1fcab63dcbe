/*
 * Input sample scene. It draws a 128-pixel coloured square at each active touch, up to six, by
 * queueing sprites with the post-render manager every frame. It stores the swipe direction of the
 * last touch that ended, and OnGUI lists the joystick names. DoStart records the camera's starting
 * transform and an angle derived from the accelerometer's x axis.
 */
using UnityEngine;

using LandeLor.Core;

using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Sample
{
    /// <summary>
    /// Sample
    /// </summary>
    public class SampleInput : MainSceneBase
    {
        private const int COUNT = 6;
        private XeSprite[] mSprite;
        private string mSwipeDir;
        private Vector3 mCameraInitialPosition;
        private Quaternion mCameraInitialQunaternion;
        private int mInitialAngleX = 0;
        private int mCurrentAngleX = 0;

        /// <summary>
        /// One colour per sprite; sprite i, drawn for touch i, uses colour i.
        /// </summary>
        private Color[] mColorTable = new Color[6]
        {
            Color.red,
            Color.green,
            Color.blue,
            Color.yellow,
            Color.magenta,
            Color.cyan,
        };

        protected override void DoAwake()
        {
            mSwipeDir = "----";
            mSprite = new XeSprite[COUNT];
            for (int i = 0; i < mSprite.Length; i++)
            {
                XeSprite sprite = new XeSprite();
                sprite.SetSize(128f, 128f);
                sprite.SetCenter(0.5f, 0.5f);
                sprite.SetBaseColor(mColorTable[i]);
                mSprite[i] = sprite;
            }
            // The sixth sprite gets center (0, 0) instead of (0.5, 0.5), so its square sits offset
            // from the touch point.
            mSprite[5].SetCenter(0f, 0f);
        }

        protected override void DoStart()
        {
            mCameraInitialPosition = GetComponent<Camera>().transform.position;
            mCameraInitialQunaternion = GetComponent<Camera>().transform.rotation;
            // An x acceleration of -0.333 gives 29.97, truncated to 29 and then scaled to 2900.
            mInitialAngleX = (int)(InputManager.Instance.GetTrueAcceleration().x * -90) * 100;
        }

        protected override void DoUpdateMain()
        {
            Color color = new Color(1.0f, 0.5f, 0.0f, 1.0f);
            int touchCount = InputManager.Instance.TouchCount;
            // Capping at COUNT keeps the touch index within mSprite.
            touchCount = Mathf.Min(touchCount, COUNT);
            for (int i = 0; i < touchCount; i++)
            {
                TouchInfo touch = InputManager.Instance.GetTouchInfo(i);
                switch (touch.state)
                {
                    case TouchState.MOVED:
                        break;
                }
                if (touch.isEnded)
                {
                    mSwipeDir = touch.GetSwipeDirection().ToString();
                }

                // An identity matrix translated to the touch's app position places the square at
                // the touch point.
                Matrix23 mtx = new Matrix23(1f);
                mtx.Translate(touch.appPosition);

                XeSprite sprite = mSprite[i];
                sprite.Update(mtx);
                // Sprites are queued again every frame, once for each touch handled.
                PostRenderManager.Instance.AddElement(sprite, 0, 0);
            }
        }

        /// <summary>
        /// Unityメッソド
        /// </summary>
        protected override void DoOnGUI()
        {
            string[] joyDevices = Input.GetJoystickNames();
            GUILayout.Label("count : " + joyDevices.Length);

            foreach (string deviceName in joyDevices)
            {
                GUILayout.Label(deviceName);
            }
        }
    }
}
