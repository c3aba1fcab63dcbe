/*
 * Pause button for the battle HUD. A tap counts only while in game, while the formation button's
 * enabledDown flag is set, and while InputManager reports touch ID 0 as the only touch. The button
 * then asks ShUIController to handle the pause. Afterwards it reads the controller's new mode and
 * shows the matching icon on its own Image. It also exposes a retire action and a wrapper for the
 * child Button's interactable flag.
 */
using UnityEngine;
using UnityEngine.UI;

using LanbeTix;
using LandeLor.Core;

namespace LandeLor.Game.Sh
{
    public class ShUIPauseButton : MonoBehaviour
    /// <summary>
    /// ポーズボタン.
    /// </summary>
    {
        #region Field
        [SerializeField] Sprite m_spriteMainPause = null;
        [SerializeField] Sprite m_spriteformPause = null;
        [SerializeField] Sprite m_spritePlay = null;

        private Image mImage = null;
        private Button mButton = null;
        #endregion

        #region public func
        /// <summary>
        /// Unity.Awake.
        /// </summary>
        void Awake()
        {
            mImage = GetComponent<Image>();
            // Passing true finds the Button even on an inactive child.
            mButton = GetComponentInChildren<Button>(true);
        }

        /// <summary>
        /// ボタンが押された時の処理.
        /// </summary>
        public void OnClick()
        {
            if (!ShScene.Instance.inGame) { return; }//バトル中のみ
            //マルチタッチ移動中に押せてしまう問題の修正
            //下押半押し中は反応しないように
            if (LanbeTix.SingletonBehaviour<ShUIFormationController>.Instance.formButton.enabledDown==false){return;}
            // Unless ExistOnlyTouchID(0) holds, the tap is dropped.
            if ( false == LanbeTix.InputManager.Instance.ExistOnlyTouchID(0) ) { return; }
            // OnClickWithoutTouch can be called directly to bypass the in-game and touch checks
            // above.
            OnClickWithoutTouch();
        }


        /// <summary>
        /// タッチ処理が不要な部分
        /// </summary>
        public void OnClickWithoutTouch()
        {
            // This branch reads the mode before OnClick_Pause runs, so it acts on the pre-click
            // mode.
            switch (SingletonBehaviour<ShUIController>.Instance.mode)
            {
                case ShUIController.Mode.Formation:
                    //フォーメーション設定画面の場合、編成画面一時停止ボタンの表示を、右下に移動する
                    LanbeTix.SingletonBehaviour<ShUIFormationController>.Instance.formButton.SetInGameImage();
                    break;
            }
            SingletonBehaviour<ShUIController>.Instance.OnClick_Pause();

            // The mode is read again after OnClick_Pause: Play shows the main pause icon,
            // Formation shows the formation pause icon, and Pause shows the play icon. Any other
            // mode assigns null.
            Sprite sprite = null;
            switch (SingletonBehaviour<ShUIController>.Instance.mode)
            {
                case ShUIController.Mode.Play:
                    sprite = m_spriteMainPause;
                    break;
                case ShUIController.Mode.Formation:
                    sprite = m_spriteformPause;
                    break;
                case ShUIController.Mode.Pause:
                    sprite = m_spritePlay;
                    break;
            }
            mImage.sprite = sprite;
        }

        /// <summary>
        /// リタイアボタン.
        /// </summary>
        public void OnClick_Retire()
        {
            
            // Plays the common OK sound, passing -1 as the second argument, before retiring the
            // scene.
            LandeLor.Game.Common.GameSound.PlaySE(LandeLor.Game.Common.GameSound.SeID.Menu_CommonOk,-1);
            ShScene.Instance.Retire();
        }

        /// <summary>
        /// ポーズボタンの設定.
        /// </summary>
        /// <param name="interactive"></param>
        public void SetInteractive(bool interactive)
        {
            mButton.interactable = interactive;
        }

        public bool IsInteractive()
        {
            return mButton.interactable;
        }
        #endregion
    }
}
