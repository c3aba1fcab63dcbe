/*
 * Shows a text window that tracks a player's ground position on screen for a set time. Show sets
 * the text, sizes the window to it and starts the timer, and then each frame Update_Show
 * repositions the window. Once the timer has elapsed, it waits, if a check function was given,
 * until that function returns true for the player. Hide then runs onComplete once and deactivates
 * the object.
 */
using UnityEngine;
using System;
using LanbeTix;
using UnityEngine.UI;

namespace LandeLor.Game.Sh
{
    /// <summary>
    /// 吹き出し.
    /// </summary>
    public class ShUIFukidashiObject : MonoBehaviour
    {
        /// <summary>
        /// ウィンドウ.
        /// </summary>
        [SerializeField]
        Image m_window;

        /// <summary>
        /// テキスト.
        /// </summary>
        [SerializeField]
        Text m_text;

        /// <summary>
        /// テキストの幅.
        /// </summary>
        public float textWidth { get; private set; }

        /// <summary>
        /// テキストの高さ.
        /// </summary>
        public float textHeight { get; private set; }

        /// <summary>
        /// Current per-frame step: Update_Idle or Update_Show.
        /// </summary>
        System.Action mUpdate;

        /// <summary>
        /// 完了通知.
        /// </summary>
        public System.Action onComplete { get; private set; }
        /// <summary>
        /// 完了チェック関数.
        /// </summary>
        public Func<ShPlayer, bool> checkComplete { get; private set; }

        /// <summary>
        /// 表示期間.
        /// </summary>
        ShDemoTimer mTimer;
        /// <summary>
        /// 対象プレイヤー.
        /// </summary>
        ShPlayer mPlayer;

        void Awake()
        {
            onComplete = null;
            mUpdate = Update_Idle;

            mTimer = new ShDemoTimer();
        }

        void Update()
        {
            mUpdate();
        }

        void Update_Idle()
        {
            // 処理なし.
        }

        void Update_Show()
        {
            UpdatePosition();

            if (false == mTimer.IsElapsed())
            {
                return;
            }

            // The check runs only after the timer has elapsed, so the window stays up at least for
            // the given time.
            if (null != checkComplete)
            {
                if (false == checkComplete(mPlayer))
                {
                    return;
                }

                // 一回で終わり.
                checkComplete = null;
            }

            Hide();
        }

        void UpdatePosition()
        {
            Camera charCam = SingletonBehaviour<ShCameraManager>.Instance.characterCamara;

            // Height is zeroed below so the window is placed at the screen projection of the
            // player's ground point.
            Vector3 wp = mPlayer.currentPosition;

            // 高さは無視.
            wp.y = 0f;

            Vector3 sp = charCam.WorldToScreenPoint(wp);

            // 位置を設定.
            transform.position = sp;

            // 幅合わせ.
            Vector2 pos = m_window.rectTransform.anchoredPosition;

            // 半幅.
            float half = m_window.rectTransform.sizeDelta.x * 0.5f;

            // The window's anchored x is kept so that, extended by half its width, it stays within
            // plus or minus half the base screen width. For example with a half screen of 480 and
            // a window 300 wide, an x of −400 gives a left edge of −550, so x becomes −330.
            float left = (pos.x - half);

            // 左チェック.
            if (-SystemManager.BaseScreenHalfSize.x > left)
            {
                pos.x = -SystemManager.BaseScreenHalfSize.x + half;
            }
            else if (SystemManager.BaseScreenHalfSize.x < (pos.x + half))
            {
                pos.x = SystemManager.BaseScreenHalfSize.x - half;
            }

            m_window.rectTransform.anchoredPosition = pos;
        }

        /// <summary>
        /// テキストをセット.
        /// </summary>
        /// <param name="txt"></param>
        public void SetText(string txt)
        {
            m_text.text = txt;

            textWidth = m_text.preferredWidth;
            textHeight = m_text.preferredHeight;

            // テキスト領域の余白.
            Vector2 textAreaSize = m_text.rectTransform.offsetMax - m_text.rectTransform.offsetMin;

            // offsetMax minus offsetMin is the text rect's inset inside the window with its sign
            // flipped, so its absolute value is the padding; for example insets of 20 on left and
            // right add 40 to the width.
            textAreaSize.x = Mathf.Abs(textAreaSize.x);
            textAreaSize.y = Mathf.Abs(textAreaSize.y);

            m_window.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, textWidth + textAreaSize.x);
            m_window.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, textHeight + textAreaSize.y);
        }

        /// <summary>
        /// 表示開始.
        /// </summary>
        /// <param name="txt"></param>
        public void Show(ShPlayer player, string txt, float time, System.Action onComplete_ = null, Func<ShPlayer, bool> checkComplete_ = null)
        {
            // The object is activated first, and UpdatePosition runs at the end so the window is
            // placed right away instead of on the next Update.
            gameObject.SetActive(true);

            mPlayer = player;

            onComplete = onComplete_;
            checkComplete = checkComplete_;

            mUpdate = Update_Show;

            SetText(txt);
            mTimer.Begin(time);

            // 座標更新.
            UpdatePosition();
        }

        /// <summary>
        /// 終了.
        /// </summary>
        public void Hide()
        {
            // The state always returns to idle; onComplete runs only when the object was active,
            // and is cleared so it never runs twice.
            mUpdate = Update_Idle;

            if ( false == gameObject.activeSelf )
            {
                return ;
            }

            if (null != onComplete)
            {
                onComplete();
            }

            onComplete = null;

            gameObject.SetActive(false);
        }
    }
}
