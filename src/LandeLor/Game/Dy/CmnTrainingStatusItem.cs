/*
 * Shows a character's name, level and four status values, each paired with a next value, as a list
 * card. Callers set charaStatus and the eight plain number properties. Co_Restart initializes each
 * parameter row in turn, then calls UpdateDisplay, which writes the texts and routes each row's
 * pair of values by its mode. Co_Clear clears the same rows, bracketed by the same refresh
 * counters.
 */
namespace LandeLor.Game.Dy
{
	public class CmnTrainingStatusItem : UIObject
	{
		/// <summary>名前用テキスト.</summary>
		[UnityEngine.SerializeField] UnityEngine.UI.Text m_uiName = null;
		/// <summary>レベル用テキスト.</summary>
		[UnityEngine.SerializeField] UnityEngine.UI.Text m_uiLevel = null;
		/// <summary> パラメータリスト(ステータス).</summary>
		[UnityEngine.SerializeField] System.Collections.Generic.List<StatusParamVar> m_uiParamList;

		//	パラメータ増加を表示するかどうか.
		public bool isVisibleAddParam;

		/// <summary>
		/// 初期化.
		/// </summary>
		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
		{
			// Each layout node named here is disabled if the layout contains it; a name that is
			// not found is skipped.
			string[] hideLayouts = {
				"root_1_chara_prm_prm5",
			};
			for (int i=0; i<hideLayouts.Length; ++i)
			{
				var xaView = layout.FindViewByExId(hideLayouts[i]);
				if (xaView != null)
				{
					xaView.enabled = false;
				}
			}
			return true;
		}

		/// <summary>
		/// 再生成.
		/// </summary>
		public override System.Collections.IEnumerator Co_Restart()
		{
			AddRefreshCount();

			//	パラメータを初期化して行く
			for ( int i = 0; i < m_uiParamList.Count; ++i )
			{
				var param = m_uiParamList[i];
				// Rows are initialized one after another, and all of them finish before
				// UpdateDisplay sets their numbers.
				yield return StartCoroutine(param.Co_Initialize());
			}

			//	再表示.
			UpdateDisplay();

			SubRefreshCount();
		}
		/// <summary>
		/// 消去要求.
		/// </summary>
		public override System.Collections.IEnumerator Co_Clear()
		{
			AddRefreshCount();

			//	解放
			for ( int i = 0; i < m_uiParamList.Count; ++i )
			{
				var param = m_uiParamList[i];
				yield return StartCoroutine( param.Co_Clear() );
			}

			SubRefreshCount();
		}

		/// <summary> ステータスデータ </summary>
		public Common.CharacterStatusData charaStatus { get; set; }

		/// <summary> キャラID </summary>
		public int charaID
		{
			get
			{
				if (charaStatus != null)
				{	return charaStatus.characterID;	}
				return -1;
			}
		}
		/// <summary> レベル </summary>
		public int charaLv
		{
			get
			{
				if (charaStatus != null)
				{	return charaStatus.characterLv;	}
				return 0;
			}
		}
		/// <summary> 名前. </summary>
		public string charaName
		{
			get
			{
				// The name comes from the character database by ID rather than from the status
				// data itself.
				if (charaStatus != null)
				{	return Common.Database.Instance.chara.GetFullName(charaID);	}
				return string.Empty;
			}
		}
		/// <summary> レベル表示用テキスト </summary>
		public string charaLvText
		{
			get
			{
				if (charaStatus != null)
				{
					// The level_number message is used as a format string, with the level as its
					// first argument.
					var msg = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("common", "level_number");
					return string.Format(msg, charaLv);
				}
				return string.Empty;
			}
		}
		/// <summary>戦力.</summary>
		public int power { get; set; }
		/// <summary>体力.</summary>
		public int physical { get; set; }
		/// <summary>精神力.</summary>
		public int mental { get; set; }
		/// <summary>ガール力.</summary>
		public int girlPower { get; set; }

		/// <summary>戦力.</summary>
		public int nextPower { get; set; }
		/// <summary>体力.</summary>
		public int nextPhysical { get; set; }
		/// <summary>精神力.</summary>
		public int nextMental { get; set; }
		/// <summary>ガール力.</summary>
		public int nextGirlPower { get; set; }

		/// <summary>
		/// 表示情報適用.
		/// </summary>
		public void UpdateDisplay()
		{
			if (m_uiName != null)
			{	m_uiName.text = charaName;	}

			if (m_uiLevel != null)
			{	m_uiLevel.text = charaLvText;	}

			// パラメータ.
			if (m_uiParamList != null)
			{
				for (int i = 0; i < m_uiParamList.Count; ++i)
				{
					var param = m_uiParamList[i];
					int crntValue = 0;
					int nextValue = 0;

					// A row whose mode matches none of the four cases shows 0 for both values.
					switch (param.mode)
					{
						case StatusParam.Param.Power:
							crntValue = power;
							nextValue = nextPower;
							break;
						case StatusParam.Param.Physical:	
							crntValue = physical; 
							nextValue = nextPhysical;
							break;
						case StatusParam.Param.Mental:	
							crntValue = mental;
							nextValue = nextMental;
							break;
						case StatusParam.Param.GirlPower:	
							crntValue = girlPower;
							nextValue = nextGirlPower;
							break;
					}

					// Unlike the equipment card, the variation display follows isVisibleAddParam,
					// so callers must set it before UpdateDisplay runs.
					param.enableVariation = isVisibleAddParam;
					param.SetNumber(crntValue, nextValue);
				}
			}
		}
	}
}
