/*
 * Keeps a per-character HUD under a player on screen and animates its life, bullet and SP gauges.
 * Each gauge runs through an ShUIRateInfo built with a draw callback and an end callback, and
 * Update ticks all three after repositioning. Change methods go through ShUIRateInfo.Change, while
 * Set methods call ShUIRateInfo.Set, and Set also toggles visibility right away. AttachPlayer must
 * be called before the HUD follows anyone, and isFormMode freezes its position. A short tap on the
 * gauge fires the player's SP skill.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using LanbeTix;


namespace LandeLor.Game.Sh
{
    public class ShUICharaGauge : MonoBehaviour
    {
        [SerializeField]
        private float m_lifeMinWidth = 10.0f;
        [SerializeField]
        private float m_bulletMinWidth = 10.0f;

        [SerializeField]
        private ShUISpGauge m_spGauge;
        [SerializeField]
        private Image m_imageLeader;
        [SerializeField]
        private Image m_imageSupporter;
        [SerializeField]
        private Image m_imageLifeGauge;
        [SerializeField]
        private Image m_imageBulletGauge;

        /// <summary>
        /// Full widths come from the sprite rects in Awake, and the bars are resized between the
        /// serialized minimum widths and these values.
        /// </summary>
        private float mLifeMaxWidth;
        private float mBulletMaxWidth;

        private ShUIRateInfo mLifeRate;
        private ShUIRateInfo mBulletRate;
        private ShUIRateInfo mSpRate;

        /// <summary>
        /// This holds the pointer-down time, which is read on pointer-up to reject long presses.
        /// </summary>
        private float mUseSpClickTime;

        public ShPlayer player
        {
            get;
            private set;
        }

        public bool isFormMode
        {
            get;
            set;
        }

        public Transform lifeGaugeTform
        {
            get { return m_imageLifeGauge.transform; }
        }

        private void Awake()
        {
            player = null;
            isFormMode = false;

            mLifeMaxWidth = m_imageLifeGauge.sprite.rect.width;
            mLifeRate = new ShUIRateInfo(UpdateLifeImage, ChangeEndLife);
            mLifeRate.Set(0f);

            mBulletMaxWidth = m_imageBulletGauge.sprite.rect.width;
            mBulletRate = new ShUIRateInfo(UpdateBulletImage, ChangeEndBullet);
            mBulletRate.Set(0f);

            mSpRate = new ShUIRateInfo(UpdateSpImage, ChangeEndSp);
            mSpRate.Set(0f);
        }

        // Update is called once per frame
        private void Update()
        {
            UpdatePlayer();
            mLifeRate.Update();
            mBulletRate.Update();
            mSpRate.Update();
        }

        private void UpdatePlayer()
        {
            if (isFormMode)
            {
                return;
            }
            if (null == player)
            {
                return;
            }
            UpdatePosition();
        }

        #region life gauge

        private void UpdateLifeImage(float rate)
        {
            // Lerp keeps the bar at least the minimum width. With a minimum of 10 and a maximum of
            // 200, a rate of 0.5 gives 105.
            float width = Mathf.Lerp(m_lifeMinWidth, mLifeMaxWidth, rate);
            m_imageLifeGauge.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
        }

        private void ChangeEndLife(float rate)
        {
            // The bar is hidden at zero or below, because the lerp would otherwise still draw a
            // minimum-width sliver.
            if (0f >= rate)
            {
                m_imageLifeGauge.enabled = false;
            }
        }

        #endregion // life gauge

        #region bullet gauge

        private void UpdateBulletImage(float rate)
        {
            float width = Mathf.Lerp(m_bulletMinWidth, mBulletMaxWidth, rate);
            m_imageBulletGauge.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
        }

        private void ChangeEndBullet(float rate)
        {
            if (0f >= rate)
            {
                m_imageBulletGauge.enabled = false;
            }
        }

        #endregion // bullet gauge

        #region sp gauge

        private void UpdateSpImage(float rate)
        {
            m_spGauge.SetRate(rate);
        }

        private void ChangeEndSp(float rate)
        {
            m_spGauge.SetRate(rate);
        }

        #endregion // sp gauge

        public void UpdatePosition()
        {
            Camera charaCamera = ShCameraManager.Instance.characterCamara;
            Vector3 afterCharaPosition = player.currentPosition;
            // Y is flattened to zero, so the HUD sits at ground level under the character
            // regardless of its height.
            afterCharaPosition.y = 0f;
            Vector3 screenPosition = charaCamera.WorldToScreenPoint(afterCharaPosition);
            transform.position = screenPosition;
        }

        public void AttachPlayer(ShPlayer player_)
        {
            player = player_;
        }

        public void ChangeLifeRate(float rate)
        {
            // The bar is re-enabled only when Change returns true, so a bar hidden at zero comes
            // back after that.
            if (mLifeRate.Change(rate))
            {
                m_imageLifeGauge.enabled = true;
            }
        }

        public void SetLifeRate(float rate)
        {
            // A zero or negative rate hides the bar immediately instead of waiting for the end
            // callback.
            if (0f >= rate)
            {
                m_imageLifeGauge.enabled = false;
            }
            else
            {
                m_imageLifeGauge.enabled = true;
            }

            mLifeRate.Set(rate);
        }

        public void ChangeBulletRate(float rate)
        {
            if (mBulletRate.Change(rate))
            {
                m_imageBulletGauge.enabled = true;
            }
        }

        public void SetBulletRate(float rate)
        {
            if (0f >= rate)
            {
                m_imageBulletGauge.enabled = false;
            }
            else
            {
                m_imageBulletGauge.enabled = true;
            }

            mBulletRate.Set(rate);
        }

        public void ChangeSpRate(float rate)
        {
            mSpRate.Change(rate);
        }

        public void SetSpRate(float rate)
        {
            mSpRate.Set(rate);
            // SP is pushed to the gauge directly as well as stored, so it shows without waiting
            // for the next tick.
            m_spGauge.SetRate(rate);
        }

        public void SetGauge(float lifeRate, float spRate, float bulletRate)
        {
            SetLifeRate(lifeRate);
            SetSpRate(spRate);
            SetBulletRate(bulletRate);
        }

        public void OnPointerDown_UseSp(BaseEventData bed)
        {
            mUseSpClickTime = LanbeTix.TimeWrapper.time;
        }

        public void OnPointerUp_UseSp(BaseEventData bed)
        {
            // スマホ環境で 0.15秒以内にPointerUpしないと発動しません
            {
                PointerEventData ped = (PointerEventData)bed;
                // Only pointer id 0 passes; any other id returns early.
                if (null != ped && 0!=ped.pointerId)
                {
                    return; // ゲームパッドからの入力は認めない
                }
            }
            {
                float advTime = LanbeTix.TimeWrapper.time - mUseSpClickTime;
                // A press longer than 0.15 s is ignored. For example, down at 3.00 and up at 3.20
                // gives 0.20.
                if (0.15f < advTime)
                {
                    return;
                }
            }
            // The skill is refused while one is already playing or while this player's SP is not
            // full. The formation UI is shown before the skill starts.
            if (ShPlayerController.Instance.spSkillPlaying)
            {
                return;
            }
            if (!player.status.isSpSkillMax)
            {
                return;
            }

            LanbeTix.SingletonBehaviour<ShUIFormationController>.Instance.Show();
            ShPlayerController.Instance.UseSpSkill(player);
        }

        public void SetDisplayMarker(ShPlayer player)
        {
            // Both markers are cleared first, so a player who is neither leader nor supporter
            // shows none. If both flags are set, the leader marker wins.
            m_imageLeader.enabled = false;
            m_imageSupporter.enabled = false;

            if (player.status.isLeader)
            {
                m_imageLeader.enabled = true;
            }
            else if (player.status.isSupporter)
            {
                m_imageSupporter.enabled = true;
            }
        }
    }
}
