/*
 * Shows bonus indicators for an entry. Callers set the integer bonus properties and then call
 * UpdateDisplay, which derives a flag set from the positive values. The score, lottery-rate and
 * item-drop-rate bonuses each toggle their own image and number pair. Event-point and parameter
 * bonuses fill the generic m_uiImages slots in the order fixed by m_effectFlagList, using UVs that
 * InitializeFromLayout resolved from TEX_NAMES.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix.Gfx;
using LanbeTix;


namespace LandeLor.Game.Dy
{
    public class SpecialEffectIcon : LanbeTix.Gfx.LayoutUGUIScriptBase
    {
        /// <summary>
        /// Each flag is a separate bit, so UpdateDisplay can combine several with OR and test each
        /// with AND.
        /// </summary>
        [Flags]
        public enum EffectFlag
        {
            None = 0,
            ScoreUp = 1 << 0,
            EventPointUp = 1 << 1,
            ParameterUp = 1 << 2,
            LotteryRateUp = 1 << 3,
            ItemDropRateUp = 1 << 4,
        }

        /// <summary>
        /// Texture names per flag. An empty name skips the lookup and gives a zero-size rect; only
        /// EventPointUp and ParameterUp have names here.
        /// </summary>
        static readonly Dictionary<EffectFlag, string> TEX_NAMES = new Dictionary<EffectFlag, string>()
        {
            { EffectFlag.None, string.Empty },
            { EffectFlag.ScoreUp, string.Empty },
            { EffectFlag.EventPointUp, "fri_sel_icon_ev_up_01" },
            { EffectFlag.ParameterUp, "fri_sel_icon_ev_up_02" },
            { EffectFlag.LotteryRateUp, string.Empty },
            { EffectFlag.ItemDropRateUp, string.Empty },
        };

        [SerializeField]
        private LanbeTix.Gfx.RawImageEx m_uiScoreUpImage;
        [SerializeField]
        private ManualNumberDigit m_uiScoreUpValue;
        [SerializeField]
        private LanbeTix.Gfx.RawImageEx m_uiLotteryRateUpImage;
        [SerializeField]
        private ManualNumberDigit m_uiLotteryRateUpValue;
        [SerializeField]
        private LanbeTix.Gfx.RawImageEx m_uiItemDropRateUpImage;
        [SerializeField]
        private ManualNumberDigit m_uiItemDropRateUpValue;
        [SerializeField]
        private List<RawImageEx> m_uiImages;

        /// <summary>
        /// A UV rect for every key of TEX_NAMES, built in InitializeFromLayout.
        /// </summary>
        Dictionary<EffectFlag, Rect> m_imageUVs;
        /// <summary>
        /// The order in which flags take the generic image slots.
        /// </summary>
        List<EffectFlag> m_effectFlagList;

        /// <summary>
        /// Setting these values does not redraw anything. Call UpdateDisplay afterwards.
        /// </summary>
        public int scoreUp { get; set; }
        public int eventPointUp { get; set; }
        public int parameterUp { get; set; }
        public int lotteryRateUp { get; set; }
        public int itemDropRateUp { get; set; }
        public EffectFlag effectFlag { get; set; }


        public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
        {
            base.InitializeFromLayout(layout, uvMan);
            m_imageUVs = new Dictionary<EffectFlag, Rect>();
            foreach ( var array in SpecialEffectIcon.TEX_NAMES )
            {
                LanbeTix.Gfx.TexUVData texUV = null;
                // Empty names are not looked up, so their entry falls through to the zero rect
                // below.
                if ( !string.IsNullOrEmpty( array.Value ) )
                {
                    texUV = uvMan.GetUVData( array.Value );
                }
                if( texUV != null )
                {
                    m_imageUVs.Add( array.Key, LayoutUGUIUtility.MakeUnityUVRect( texUV ) );
                }
                else
                {
                    m_imageUVs.Add( array.Key, new Rect( 0.0f, 0.0f, 0.0f, 0.0f ) );
                }
            }

            m_effectFlagList = new List<EffectFlag>();
            // ParameterUp is listed first, so when both bonuses are active it takes slot 0 and
            // EventPointUp takes slot 1.
            m_effectFlagList.Add( EffectFlag.ParameterUp );
            m_effectFlagList.Add( EffectFlag.EventPointUp );

            // Runs once with the current property values, which are all 0 unless they were set
            // earlier, so every indicator starts hidden.
            UpdateDisplay();
            return true;
        }

        public void UpdateDisplay()
        {
            var flag = EffectFlag.None;
            // Only strictly positive values count. Zero or a negative value leaves the flag off,
            // which hides that indicator.
            if ( 0 < this.scoreUp ) { flag |= EffectFlag.ScoreUp; }
            if ( 0 < this.eventPointUp ) { flag |= EffectFlag.EventPointUp; }
            if ( 0 < this.parameterUp ) { flag |= EffectFlag.ParameterUp; }
            if ( 0 < this.lotteryRateUp ) { flag |= EffectFlag.LotteryRateUp; }
            if ( 0 < this.itemDropRateUp ) { flag |= EffectFlag.ItemDropRateUp; }

            if ( m_uiScoreUpImage != null ) { m_uiScoreUpImage.enabled = (flag & EffectFlag.ScoreUp) == EffectFlag.ScoreUp; }
            if ( m_uiScoreUpValue != null )
            {
                m_uiScoreUpValue.SetEnable( (flag & EffectFlag.ScoreUp) == EffectFlag.ScoreUp );
                // The value is written only when the digits are enabled, so a hidden indicator
                // keeps its previous number.
                if ( m_uiScoreUpValue.GetEnable() )
                {
                    m_uiScoreUpValue.SetNumber( this.scoreUp, false );
                }
            }
            if ( m_uiLotteryRateUpImage != null ) { m_uiLotteryRateUpImage.enabled = (flag & EffectFlag.LotteryRateUp) == EffectFlag.LotteryRateUp; }
            if ( m_uiLotteryRateUpValue != null )
            {
                m_uiLotteryRateUpValue.SetEnable( (flag & EffectFlag.LotteryRateUp) == EffectFlag.LotteryRateUp );
                if ( m_uiLotteryRateUpValue.GetEnable() )
                {
                    m_uiLotteryRateUpValue.SetNumber( this.lotteryRateUp, false );
                }
            }
            if ( m_uiItemDropRateUpImage != null ) { m_uiItemDropRateUpImage.enabled = (flag & EffectFlag.ItemDropRateUp) == EffectFlag.ItemDropRateUp; }
            if ( m_uiItemDropRateUpValue != null )
            {
                m_uiItemDropRateUpValue.SetEnable( (flag & EffectFlag.ItemDropRateUp) == EffectFlag.ItemDropRateUp );
                if ( m_uiItemDropRateUpValue.GetEnable() )
                {
                    m_uiItemDropRateUpValue.SetNumber( this.itemDropRateUp, false );
                }
            }

            if ( m_uiImages != null )
            {
                // Every slot is cleared first, so an indicator shown by an earlier call disappears
                // when its bonus is gone.
                for ( int i = 0; i < m_uiImages.Count; i++ )
                {
                    m_uiImages[ i ].enabled = false;
                }

                var imageIndex = 0;
                for ( int i = 0; i < m_effectFlagList.Count; i++ )
                {
                    var value = m_effectFlagList[ i ];
                    // Slots are filled without gaps. For example, with parameterUp 0 and
                    // eventPointUp 5, ParameterUp is skipped and EventPointUp goes into slot 0.
                    // Filling stops when the slots run out.
                    if ( imageIndex < m_uiImages.Count && m_imageUVs.ContainsKey( value ) && (flag & value) == value )
                    {
                        var item = m_uiImages[ imageIndex ];
                        item.enabled = true;
                        item.uvRect = m_imageUVs[ value ];
                        imageIndex++;
                    }
                }
            }
            return;
        }
    }
}
