/*
 * Shows a pooled, animated damage number over an enemy, with an optional effect message sprite.
 * Show clamps the value, chooses the message and scale from the damage efficiency, lays out the
 * digit images and starts the animator. From then each pausable update runs Update_Run, which
 * keeps the number above the enemy and on screen until the animation ends, then switches to
 * Update_Idle. A pool Free arriving mid-animation is only recorded, and Update_Run performs the
 * release when the animation finishes. Pausing freezes the animator by setting its speed to zero.
 */
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Core;
using UnityEngine.UI;

namespace LandeLor.Game.Sh
{
    /// <summary>
    /// 敵のダメージUI.
    /// </summary>
    public class ShUIEnemyDamage : PoolObject
    {
        /// <summary>
        /// 表示対象の敵.
        /// </summary>
        public ShEnemyObject enemy { get; set; }

        /// <summary>
        /// ダメージ効果別のスケールテーブル.
        /// </summary>
        [UnityEngine.SerializeField]
        float[] m_scaleTable;

        /// <summary>
        /// ダメージ数値の表示に使用するダメージ効果別のスプライトテーブル.
        /// </summary>
        [SerializeField]
        Sprite[] m_numberSprites_Bad;

        /// <summary>
        /// ダメージ数値の表示に使用するダメージ効果別のスプライトテーブル.
        /// </summary>
        [SerializeField]
        Sprite[] m_numberSprites_Normal;

        /// <summary>
        /// ダメージ数値の表示に使用するダメージ効果別のスプライトテーブル.
        /// </summary>
        [SerializeField]
        Sprite[] m_numberSprites_Good;

        /// <summary>
        /// ダメージ効果別のスプライトテーブル.
        /// </summary>
        [SerializeField]
        Sprite[] m_effectSprites;

        /// <summary>
        /// クリティカル効果別のスプライトテーブル.
        /// </summary>
        [SerializeField]
        Sprite[] m_criticalSprites;

        /// <summary>
        /// ダメージ印象システムで使用する桁画像リスト.
        /// </summary>
        [SerializeField]
        Image[] m_digitImages;

        /// <summary>
        /// ダメージ印象システムで使用する桁のルート.
        /// </summary>
        [SerializeField]
        GameObject m_digitRoot;

        /// <summary>
        /// 桁感幅.
        /// </summary>
        [SerializeField]
        float m_digitSpan;

        /// <summary>
        /// ダメージ印象効果画像ルート.
        /// </summary>
        [SerializeField]
        Image m_message;

        /// <summary>
        /// ダメージ印象のアニメーター.
        /// </summary>
        [SerializeField]
        Animator m_anim;

        /// <summary>
        /// ダメージ値.
        /// </summary>
        int mDamageValue;
        /// <summary>
        /// 対象のダメージ効率.
        /// </summary>
        DamageEfficiency mDamageEfficency;

        /// <summary>
        /// 更新関数.
        /// </summary>
        System.Action mUpdate;

        /// <summary>
        /// 開放リクエスト.
        /// </summary>
        bool mRequestRelease;

        /// <summary>
        /// 現在表示している桁数.
        /// </summary>
        int mDisplayDigits;

        /// <summary>
        /// Half the total width of the shown digits, set by UpdateValue and used by Update_Run as
        /// extra margin when keeping the number inside the screen.
        /// </summary>
        float mDisplayHalfWidth;

        /// <summary>
        /// RectTrans.
        /// </summary>
        RectTransform mRTform;

        public override void Create()
        {
            // ベース.
            base.Create();

            mRTform = transform as RectTransform;
        }

        public override void Alloc()
        {
            // ベース.
            base.Alloc();

            // Alloc leaves the object idle with the animator off; nothing is shown until Show is
            // called.
            m_anim.enabled = false;
            
            mUpdate = Update_Idle;

            mRequestRelease = false;
        }

        public override void Free()
        {
            // While idle the object goes back to the pool at once; while the animation runs, the
            // release waits for the end of Update_Run so the number finishes playing.
            if ( mUpdate == Update_Idle )
            {
                Release();
            }else{
                mRequestRelease = true;
            }
        }

        /// <summary>
        /// Performs the actual return to the pool through the base Free, which this class's own
        /// Free reaches only via this method.
        /// </summary>
        void Release()
        {
            // ベース.
            base.Free();

            gameObject.SetActive( false );
        }

        protected override void PausableUpdate()
        {
            mUpdate();
        }

        protected override void PausableBegin()
        {
            // Speed 0 holds the animation on its current frame, so Update_Run's end check also
            // waits through a pause.
            m_anim.speed = 0f;
        }

        protected override void PausableEnd()
        {
            m_anim.speed = 1f;
        }

        /// <summary>
        /// Runs within Show: lays out digits, restarts the Play state from time 0 on layer 0, then
        /// runs Update_Run once so the first position is applied immediately rather than on the
        /// next update.
        /// </summary>
        void Update_Start()
        {
            UpdateValue();

            m_anim.enabled = true;
            m_anim.Play(ShConst.AnimHashId_Play, 0, 0f);

            mUpdate = Update_Run;

            Update_Run();
        }

        void Update_Run()
        {
            // ワールドからスクリーンへの変換.
            if ( null != enemy )
            {
                Camera charCam = SingletonBehaviour<ShCameraManager>.Instance.characterCamara;

                // 敵の上へ移動する.
                Vector3 wp = enemy.position;

                ShEnemyCollision col = enemy.collision;

                // The anchor point is the enemy position shifted by the collider bounds' maximum x
                // and minimum z before projecting through the character camera.
                wp.x += col.colliderBounds.max.x;
                wp.z += col.colliderBounds.min.z;

                Vector3 sp = charCam.WorldToScreenPoint(wp);
                Vector3 ap = RenderManager.ScreenToAppPosition(sp);

                {
                    // The clamp is done in app coordinates: x stays at least 10 plus half the
                    // number's width from either edge of the base screen, and y is kept at 100 or
                    // more. For example with 3 digits and a span of 40, half width is 60, so x is
                    // held between 70 and BaseScreenSize.x minus 70.
                    float left = 10f + mDisplayHalfWidth;
                    float right = SystemManager.BaseScreenSize.x - 10f - mDisplayHalfWidth;

                    if ( ap.x < left )
                    {
                        ap.x = left;
                    }else if ( right < ap.x )
                    {
                        ap.x = right;
                    }
                }

                {
                    float top = 100f;

                    if ( ap.y < top )
                    {
                        ap.y = top;
                    }
                }

                sp = RenderManager.AppToScreenPosition(ap);
                transform.position = sp;
            }

            // アニメーション監視.
            AnimatorStateInfo info = m_anim.GetCurrentAnimatorStateInfo(0);
            // normalizedTime reaches 1 when the state has played through once; until then the
            // number stays up.
            if ( 1f > info.normalizedTime )
            {
                return ;
            }

            // On finishing, the object hides itself and goes idle; a release requested during
            // playback happens now.
            mUpdate = Update_Idle;
            m_anim.enabled = false;
            gameObject.SetActive(false);

            if ( mRequestRelease )
            {
                Release();
            }
        }

        void Update_Idle()
        {
            // 処理は行わない.
        }

        /// <summary>
        /// Picks the digit sprite for n from the table matching the efficiency: Bad and VeryBad use
        /// the bad table, Good and VeryGood the good table, Normal the normal table, and any other
        /// value the bad table. Each table is indexed by digit, so it needs entries 0 to 9.
        /// </summary>
        Sprite GetSprite(int n, DamageEfficiency de)
        {
            switch ( de )
            {
            case DamageEfficiency.Normal:
                return m_numberSprites_Normal[n];
            case DamageEfficiency.VeryBad:
            case DamageEfficiency.Bad:
                return m_numberSprites_Bad[n];
            case DamageEfficiency.Good:
            case DamageEfficiency.VeryGood:
                return m_numberSprites_Good[n];
            default:
                return m_numberSprites_Bad[n];
            }
        }

        void UpdateValue()
        {
            // After Show's clamp the value is never negative, so its string holds only digits and
            // each character minus '0' gives the digit.
            string str = mDamageValue.ToString();
            mDisplayDigits = str.Length;

            Vector2 pos = Vector2.zero;

            mDisplayHalfWidth = (mDisplayDigits * m_digitSpan) * 0.5f;

            // Digits are centred on the object: the first sits at minus (digits − 1) × span / 2
            // and each next one a span further right. For example 3 digits with span 40 land at
            // −40, 0 and 40, and the half width is 60.
            pos.x = -(mDisplayDigits - 1) * m_digitSpan * 0.5f;

            // m_digitImages needs one entry per digit, up to six for the clamped maximum 999999;
            // unused entries are disabled below.
            for( int i = 0; i < mDisplayDigits; ++i )
            {
                int n = str[i] - '0';

                m_digitImages[i].sprite = GetSprite( n, mDamageEfficency );

                m_digitImages[i].enabled = true;

                m_digitImages[i].rectTransform.anchoredPosition = pos;

                pos.x += m_digitSpan;
            }

            // 不要桁を非表示.
            for (int i = mDisplayDigits; i < m_digitImages.Length; ++i)
            {
                m_digitImages[i].enabled = false;
            }
        }

        /// <summary>
        /// 表示開始.
        /// </summary>
        /// <param name="input">ダメージ値.</param>
        /// <param name="de">ダメージ効率.</param>
        /// <param name="isCritical">クリティカル.</param>
        public void Show(int input, DamageEfficiency de, bool isCritical = false)
        {
            // 最大6桁.
            if ( 999999 < input )
            {
                input = 999999;
            }
            else if ( 0 > input )
            {
                input = 0;
            }

            mDamageValue = input;
            mDamageEfficency = de;

            // 何もしないかをチェック.
            int show = 2;
            // show indexes the message sprite tables: 0 for None and VeryBad, 1 for Bad, 2 for
            // Normal and any other value, 3 for Good, 4 for VeryGood.
            switch ( de )
            {
            case DamageEfficiency.None:
            case DamageEfficiency.VeryBad:
                show = 0;
                break;
            case DamageEfficiency.Bad:
                show = 1;
                break;
            case DamageEfficiency.Good:
                show = 3;
                break;
            case DamageEfficiency.VeryGood:
                show = 4;
                break;
            default:
                break;
            }

            Sprite sprite = null;
            if (isCritical)
            {
                sprite = m_criticalSprites[show];
            }
            else
            {
                sprite = m_effectSprites[show];
            }

            // A null entry in the chosen table hides the message; otherwise the message image is
            // resized to the sprite's own pixel size.
            if (null == sprite)
            {
                m_message.enabled = false;
                m_message.sprite = null;
            }
            else
            {
                m_message.enabled = true;
                m_message.sprite = sprite;
                m_message.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, sprite.rect.width);
                m_message.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, sprite.rect.height);
            }

            gameObject.SetActive(true);

            // The scale table is indexed directly by the efficiency's numeric value, so it needs
            // an entry for every value passed in.
            transform.localScale = Vector3.one * m_scaleTable[(int)de];

            Update_Start();
        }

        /// <summary>
        /// 非表示.
        /// </summary>
        public void Hide()
        {
            // Stops display at once but does not act on a pending release request.
            mUpdate = Update_Idle;
            m_anim.enabled = false;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// 稼働状態を設定.
        /// </summary>
        /// <param name="actived"></param>
        public void SetActive(bool actived)
        {
            // An idle object stays hidden, so outside callers can only toggle the visibility of a
            // number that is still playing.
            if ( mUpdate == Update_Idle )
            {
                return ;
            }

            gameObject.SetActive( actived );
        }
    }
}
