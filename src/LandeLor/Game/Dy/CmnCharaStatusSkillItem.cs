/*
 * Shows one skill entry as a name text, a description text and an activation image. Callers set
 * skillID, skillLv, IsPvP and IsDisplayEmpty, then call UpdateDisplay, which reads the skillName
 * and skillDesc getters and writes them into whichever texts are assigned. Setting the fields
 * alone changes nothing on screen. A skillID of -1 means no skill, which gives either the bank's
 * empty-skill message or an empty string.
 */
namespace LandeLor.Game.Dy
{
	public class CmnCharaStatusSkillItem : UIObject
	{
        /// <summary>
        /// スキル名表示用テキスト
        /// </summary>
        [UnityEngine.SerializeField]
        UnityEngine.UI.Text m_uiSkillName = null;

        /// <summary>
        /// スキル効果表示用テキスト
        /// </summary>
        [UnityEngine.SerializeField]
        UnityEngine.UI.Text m_uiSkillDesc = null;

        /// <summary>
        /// スキル発動時のアニメ表示
        /// </summary>
        [UnityEngine.SerializeField]
        LanbeTix.Gfx.RawImageEx m_imageSkillOn = null;

        /// <summary>
        /// スキルＩＤ
        /// </summary>
        public int skillID = -1;

        /// <summary>
        /// スキルLv
        /// </summary>
        public int skillLv = 1;

        /// <summary>
        /// 空表示を行うか
        /// </summary>
        public bool IsDisplayEmpty { get; set; }

        /// <summary>
        /// PvPで呼び出しているか
        /// </summary>
        public bool IsPvP { get; set; }

		/// <summary>
		/// レイアウトから初期化
		/// </summary>
		/// <param name="layout">レイアウトデータ</param>
		/// <param name="uvMan">uvデータ管理マネージャ</param>
		/// <returns>初期化できたかどうか</returns>
		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			var abs = m_layoutRuntime.FindViewBase(m_rectTransform) as LanbeTix.Gfx.AbsoluteLayout;
			return true;
		}

		/// <summary>
		/// スキル名取得
		/// </summary>
		public string skillName
		{
			get
			{
				// Any ID other than -1 is resolved through DyUtility with the PvP flag. The
				// empty-message fallback needs both IsDisplayEmpty and a loaded "skill" message
				// bank; otherwise the text is cleared.
				if (skillID != -1)
				{
                    return LandeLor.Game.Dy.DyUtility.GetSkillName(skillID, IsPvP);
				}
                else if (IsDisplayEmpty == true && LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.IsExistBank("skill") == true)
                {
                    return LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("skill", "skill_name_empty");
                }

                return string.Empty;
			}
		}

		/// <summary>
		/// スキル効果取得
		/// </summary>
		public string skillDesc
		{
			get
			{
				if (skillID != -1)
				{
					// Unlike the name, the description also depends on skillLv, so the level must
					// be set before UpdateDisplay is called.
					return LandeLor.Game.Dy.DyUtility.GetSkillDesc(skillID, skillLv, IsPvP);
				}
                else if (IsDisplayEmpty == true && LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.IsExistBank("skill") == true)
                {
                    return LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("skill", "skill_desc_empty");
                }

                return string.Empty;
			}
		}

		/// <summary>
		/// スキル発動表示フラグ設定
		/// </summary>
		public bool IsSkillOn
		{
            set
            {
                // The property is write-only, and with no image assigned the flag is dropped
                // without effect.
                if (m_imageSkillOn != null) { m_imageSkillOn.enabled = value; }
            }
		}

		/// <summary>
		/// 表示をスキルの状況に更新
		/// </summary>
		public void UpdateDisplay()
		{
			// Each text is refreshed on its own, so an item wired with only a name text still
			// updates that text.
			if (m_uiSkillName != null) { m_uiSkillName.text = skillName; }
			if (m_uiSkillDesc != null) { m_uiSkillDesc.text = skillDesc; }
		}
	}
}
