/*
 * A pooled popup that draws "+score" over a player with digit sprites and plays a one-shot
 * animation. Show clamps the score, fixes a screen position, lays out the digits and starts the
 * animation. mUpdate then runs Run each pausable frame until the animation finishes or the player
 * dies, then goes back to Idle. Free while running only sets mRequestFree, and Run releases on its
 * next call. Pausing freezes the animator by zeroing its speed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Sh
{
    public class ShUIScoreBonus : LandeLor.Core.PoolObject
    {
        #region serialize

        [SerializeField]
        private Animator m_animator;

        [SerializeField]
        private float m_numberWidth;

        [SerializeField]
        private Image m_plusImage;

        [SerializeField]
        private float m_plusDisplayOffsetX;

        [SerializeField]
        private Image[] m_digitImageTable;

        [SerializeField]
        private Sprite[] m_numberSpriteTable;

        #endregion


        #region member

        private Action mUpdate;
        private bool mRequestFree;

        public ShPlayer player
        {
            get;
            private set;
        }

        public int score
        {
            get;
            private set;
        }

        private int mMaxValue;

        private Vector3 mDisplayPosition;

        private float mNumberOffsetY;

        #endregion // member


        #region methode

        public override void Create()
        {
            base.Create();

            // mMaxValue is 10 raised to the number of digit images. For example, 4 images give
            // 10000, so Show clamps scores to 9999.
            mMaxValue = 1;
            for (int i = 0; i < m_digitImageTable.Length; i++)
            {
                mMaxValue *= 10;
            }
            mNumberOffsetY = 0f;
            if (0 < m_digitImageTable.Length && null != m_digitImageTable[0])
            {
                RectTransform rectTransform = m_digitImageTable[0].rectTransform;
                // The first digit's authored Y is kept, so repositioned digits and the plus sign
                // share its height.
                mNumberOffsetY = rectTransform.anchoredPosition.y;
            }

        }

        public override  void Alloc()
        {
            base.Alloc();
            mUpdate = Update_Idle;
            mRequestFree = false;
        }

        public override void Free()
        {
            // The object is released at once only when idle; otherwise the release is deferred to
            // Update_Run.
            if (mUpdate == Update_Idle)
            {
                Release();
            }
            else
            {
                mRequestFree = true;
            }
        }

        private void Release()
        {
            base.Free();
            gameObject.SetActive(false);
        }

        protected override void PausableUpdate()
        {
            mUpdate();
        }

        protected override void PausableBegin()
        {
            m_animator.speed = 0f;
        }

        protected override void PausableEnd()
        {
            m_animator.speed = 1f;
        }

        private void Update_Idle()
        {
        }
        private void Update_Start()
        {
            m_animator.enabled = true;
            m_animator.Play(ShConst.AnimHashId_Play, 0, 0f);

            mUpdate = Update_Run;
            Update_Run();
        }
        private void Update_Run()
        {
            // If the player dies, the popup ends early instead of finishing its animation.
            if (player.IsDead())
            {
                Update_End();
                return;
            }

            if (mRequestFree)
            {
                Release();
                return;
            }
            transform.position = mDisplayPosition;

            // The popup ends once the first layer's normalized time reaches 1, after one full play
            // of the state.
            if (m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
            {
                return;
            }
            Update_End();
        }

        private void Update_End()
        {
            m_animator.enabled = false;
            mUpdate = Update_Idle;
            gameObject.SetActive(false);
            Release();
        }

        private void CalcDisplayPosition()
        {
            Camera charaCamera = ShCameraManager.Instance.characterCamara;
            Vector3 afterCharaPosition = player.currentPosition;
            // The position is raised one unit above the character. In app coordinates it is then
            // kept 50 from the left and right edges and at least 100 below the top.
            afterCharaPosition.y = afterCharaPosition.y + 1;
            Vector3 screenPosition = charaCamera.WorldToScreenPoint(afterCharaPosition);
            Vector3 applicationPosition = RenderManager.ScreenToAppPosition(screenPosition);

            var leftEnd = 50.0f;
            var rightEnd = SystemManager.BaseScreenSize.x - 50f;
            if (applicationPosition.x < leftEnd)
            {
                applicationPosition.x = leftEnd;
            }
            else if (applicationPosition.x > rightEnd)
            {
                applicationPosition.x = rightEnd;
            }

            var upEnd = SystemManager.BaseScreenSize.y - 100f;
            if (applicationPosition.y > upEnd)
            {
                applicationPosition.y = upEnd;
            }
            screenPosition = RenderManager.AppToScreenPosition(applicationPosition);

            mDisplayPosition = screenPosition;
        }

        private void ApplyNumberSprites()
        {
            string numStr = score.ToString();

            for (int imageCnt = 0; imageCnt < m_digitImageTable.Length; imageCnt++)
            {
                m_digitImageTable[imageCnt].enabled = false;
            }

            // Digits are placed right to left, starting from half the total width. For score 123
            // with width 20, they sit at 30, 10 and -10, and the plus sign sits at -30 plus its
            // offset.
            float posX = ((numStr.Length) * 0.5f) * m_numberWidth;
            int imageIndex = 0;
            for (int strIndex = numStr.Length - 1; strIndex >= 0; strIndex--)
            {
                int num = numStr[strIndex] - '0';
                // The char-minus-'0' value is clamped so it always indexes the ten-entry sprite
                // table.
                num = Mathf.Clamp(num, 0, 9);

                m_digitImageTable[imageIndex].sprite = m_numberSpriteTable[num];
                m_digitImageTable[imageIndex].enabled = true;
                m_digitImageTable[imageIndex].rectTransform.anchoredPosition = new Vector2(posX, mNumberOffsetY);

                imageIndex++;
                posX -= m_numberWidth;
            }
            m_plusImage.rectTransform.anchoredPosition = new Vector2(posX + m_plusDisplayOffsetX, mNumberOffsetY);
        }

        public void Show(ShPlayer _player, int _score)
        {
            if (null==_player) return;
            // A null player or a non-positive score shows nothing.
            if (0>=_score) return;
            _score = Mathf.Clamp(_score, 0, mMaxValue - 1);
            player = _player;
            score = _score;

            CalcDisplayPosition();
            ApplyNumberSprites();
            gameObject.SetActive(true);

            Update_Start();
        }

        public void Hide()
        {
            // Hide only deactivates the popup and stops updates; it does not call Release.
            mUpdate = Update_Idle;
            m_animator.enabled = false;
            gameObject.SetActive(false);
        }

        #endregion // methode
    }
}
