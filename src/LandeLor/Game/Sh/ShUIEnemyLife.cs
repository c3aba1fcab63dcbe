/*
 * Shows a pooled life gauge that follows an enemy on screen. The gauge width is interpolated
 * between m_lifeMinWidth and the current maximum width by a rate held in ShUIRateInfo. That object
 * calls back UpdateImage as the rate changes and ChangeEnd when a change finishes, and a finished
 * change to zero or less hides the object. SetWidth redefines the maximum width and resets the
 * rate to full, and SetActive refuses to show the gauge while the current rate is zero or less.
 */
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;

namespace LandeLor.Game.Sh
{
    /// <summary>
    /// 敵のライフ.
    /// </summary>
    public class ShUIEnemyLife : LandeLor.Core.PoolObject
    {
        /// <summary>
        /// 対象の敵.
        /// </summary>
        public ShEnemyObject enemy { get; set; }

        /// <summary>
        /// 位置を敵になるべく合わせる.
        /// TRUEで敵の座標に追従.false.外部から制御.
        /// </summary>
        public bool lookEnemyPosition { get; set; }

        /// <summary>
        /// ライフフレーム画像.
        /// </summary>
        [SerializeField]
        Image m_imageFrame;

        /// <summary>
        /// ライフゲージ画像.
        /// </summary>
        [SerializeField]
        Image m_imageLifeGauge;

        /// <summary>
        /// ライフゲージ画像の最小幅.
        /// </summary>
        [SerializeField]
        float m_lifeMinWidth;

        /// <summary>
        /// Added to the enemy's screen point in UpdatePosition, so it is measured in screen pixels.
        /// </summary>
        [SerializeField]
        Vector3 screenOffset;

        /// <summary>
        /// 現在のライフ割合.
        /// </summary>
        [Range(0, 1)]
        public float lifeRate = 1f;

        /// <summary>
        /// ライフ割合管理.
        /// </summary>
        ShUIRateInfo mLifeRate;

        /// <summary>
        /// ライフゲージ画像の最大幅.
        /// 初期サイズと最小幅から算出する.
        /// </summary>
        float mLifeMaxWidth;
        /// <summary>
        /// 初期の幅.
        /// </summary>
        float mInitialWidth;

        protected override void PausableAwake()
        {
            base.PausableAwake();

            // The initial width comes from the gauge sprite's pixel width, and the rate info must
            // exist before ResetInitialWidth because SetWidth calls mLifeRate.Set.
            mInitialWidth = m_imageLifeGauge.sprite.rect.width;
            mLifeRate = new ShUIRateInfo( UpdateImage, ChangeEnd );

            ResetInitialWidth();
        }

        /// <summary>
        /// 生成時.
        /// </summary>
        public override void Create()
        {
            // ベース.
            base.Create();

            SetWidth( mInitialWidth );
        }

        /// <summary>
        /// 割り当て時.
        /// </summary>
        public override void Alloc()
        {
            // ベース.
            base.Alloc();

            // The rate is reset to full before SetActive(true), since SetActive ignores activation
            // while the current rate is zero or less, as a previous use may have left it.
            SetLifeRate(1f);
            SetActive(true);
            lookEnemyPosition = true;
            SetDisplay(true);
        }

        /// <summary>
        /// 開放時.
        /// </summary>
        public override void Free()
        {
            // SetWidth also sets the rate back to 1, so the next use starts with a full gauge of
            // the initial width.
            SetWidth(mInitialWidth);

            // ベース.
            base.Free();

            SetActive(false);
        }

        /// <summary>
        /// 更新.
        /// </summary>
        protected override void PausableUpdate()
        {
            mLifeRate.Update();

            UpdatePosition();
        }

        /// <summary>
        /// 画像の位置などを更新.
        /// </summary>
        /// <param name="rate"></param>
        void UpdateImage(float rate)
        {
            // Mathf.Lerp clamps rate to 0..1; for example with a minimum of 10, a maximum of 100
            // and rate 0.5 the gauge is 55 wide.
            float width = Mathf.Lerp(m_lifeMinWidth, mLifeMaxWidth, rate);
            m_imageLifeGauge.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
        }

        /// <summary>
        /// 遷移終了.
        /// </summary>
        /// <param name="rate"></param>
        void ChangeEnd(float rate)
        {
            if ( 0f >= rate )
            {
                SetActive(false);
            }
        }

        /// <summary>
        /// 位置を更新.
        /// </summary>
        public void UpdatePosition()
        {
            // When lookEnemyPosition is false the position is left to outside code.
            if (false == lookEnemyPosition)
            {
                return;
            }

            if ( null == enemy )
            {
                return;
            }

            Camera charCam = SingletonBehaviour<ShCameraManager>.Instance.characterCamara;

            Vector3 sp = charCam.WorldToScreenPoint(enemy.position);

            transform.position = sp + screenOffset;
        }

        /// <summary>
        /// ライフ変更.
        /// </summary>
        /// <param name="rate"></param>
        public void ChangeLifeRate(float rate)
        {
            // Starts an animated change; the gauge image is re-enabled only when Change reports
            // true.
            if ( mLifeRate.Change( rate ) )
            {
                m_imageLifeGauge.enabled = true;
            }
        }

        /// <summary>
        /// ライフ割合を設定.
        /// </summary>
        /// <param name="rate"></param>
        public void SetLifeRate(float rate)
        {
            // Sets the rate without animation; a rate of zero or less hides the gauge image but
            // keeps the frame.
            if ( 0 >= rate )
            {
                m_imageLifeGauge.enabled = false;
            }else{
                m_imageLifeGauge.enabled = true;
            }

            mLifeRate.Set( rate );
        }

        /// <summary>
        /// ライフ表示の稼働状態を設定.
        /// </summary>
        /// <param name="actived"></param>
        public void SetActive(bool actived)
        {
            // Deactivation always goes through, while activation is skipped for an empty gauge.
            if ( actived && 0 >= mLifeRate.current )
            {
                return ;
            }

            gameObject.SetActive( actived );
        }

        /// <summary>
        /// ライフ表示の表示有効性を設定.
        /// </summary>
        /// <param name="displayed">true.表示有効, false.表示無効.</param>
        public void SetDisplay( bool displayed )
        {
            // Toggles only the two images; the object's active state is untouched.
            m_imageFrame.enabled = displayed;
            m_imageLifeGauge.enabled = displayed;
        }

        /// <summary>
        /// 初期幅へ変更サイズをリセット.
        /// </summary>
        public void ResetInitialWidth()
        {
            SetWidth( mInitialWidth );
        }

        /// <summary>
        /// ライフ表示の幅を設定.
        /// </summary>
        /// <param name="width"></param>
        public void SetWidth( float width )
        {
            // The frame is 10 wider than the gauge, and the gauge's x is 50 minus half the width;
            // for example width 100 gives x 0 and width 60 gives x 20.
            m_imageFrame.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width + 10.0f );
            m_imageLifeGauge.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width );

            Vector2 pos = m_imageLifeGauge.rectTransform.anchoredPosition;

            pos.x = 50.0f - width * 0.5f;

            m_imageLifeGauge.rectTransform.anchoredPosition = pos;

            // The given width becomes the new maximum used by UpdateImage, and the rate is reset
            // to full.
            mLifeMaxWidth = width;
            mLifeRate.Set( 1f );
        }
    }
}
