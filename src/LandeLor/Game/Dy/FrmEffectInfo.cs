/*
 * Builds and cycles a panel of bonus effects for a list of character IDs. Refresh stores the IDs,
 * then runs one evaluator per effect type from m_methods. Each evaluator reads sortie and event
 * data from the database singleton, sets its number or digit images, adds its type to
 * m_dispEffectList when its bonus is positive, and returns whether its shown value changed or it
 * has just disappeared. On any change, or when the caller forces it, the running Co_Update cycle
 * is stopped and restarted, showing each listed effect in turn. InitializeFromLayout must run
 * first, because it finds the views and fills the UV tables and m_methods.
 */
namespace LandeLor.Game.Dy
{
public class FrmEffectInfo : UIObject 
{
	// ======================================
	// MEMBER TYPE
	public enum EffectType
	{
		/// <summary>
		/// Co_Update passes each value as an int animation frame to m_absSwitchAnim, so ScoreUp
		/// plays frame 0 and FixedRareBoxNum plays frame 7; reordering these values changes which
		/// frame each effect shows.
		/// </summary>
		ScoreUp = 0		// スコアアップ	
		,	ItemDropUp		// ドロップアップ	
		,	EventPointUp	// EPアップ	
		,	PowerUp	// パワーアップ	
		,	LotteryRateUp	// くじ	
		,	ItemDropRateUp		// ドロップ率アップ	
		,	ItenDropNumUp	// アイテムドロップ数アップ	
		,	FixedRareBoxNum	// 確定ボックス数
	}

	// ======================================
	// MEMBER VARIABLE

	[UnityEngine.SerializeField]
	LanbeTix.Gfx.RawImageEx m_ImgDroup1;	// 小数点以下の数字 0
	/// <summary>
	/// RefreshEventDropup sets m_ImgDroup1 to the tens digit and this image to the hundreds digit
	/// of ItemDropRatio.
	/// </summary>
	[UnityEngine.SerializeField]
	LanbeTix.Gfx.RawImageEx m_ImgDroup2;	// 小数点以下の数字 1

	/// <summary>
	/// Shows the count of HighTension characters, using a UV rect from m_rectDicDropMemNum (keys 0
	/// to 5).
	/// </summary>
	[UnityEngine.SerializeField]
	LanbeTix.Gfx.RawImageEx m_ImgDropupMemNum;	// ドロップ率UPの数字

	[UnityEngine.SerializeField]
	ManualNumberDigit m_NumScoreUp;			// スコアアップの値
	
	[UnityEngine.SerializeField]
	ManualNumberDigit m_NumEventPointUp;	// EPアップの値
	
	[UnityEngine.SerializeField]
	ManualNumberDigit m_NumItemDropRate;	// ドロップ率の値
	
	[UnityEngine.SerializeField]
	ManualNumberDigit m_NumItemDropNum;		// ドロップ数の値
	
	[UnityEngine.SerializeField]
	ManualNumberDigit m_NumFixedRareBox;	// 確定ボックス数の値

	/// <summary>
	/// These three images show the hundred-thousands, ten-thousands and thousands digits of
	/// netFullPowerCoefValue; only the first is hidden when its digit is zero.
	/// </summary>
	[UnityEngine.SerializeField]
	LanbeTix.Gfx.RawImageEx m_ImgStatusUp1;	// 小数点以下の数字	1
	[UnityEngine.SerializeField]
	LanbeTix.Gfx.RawImageEx m_ImgStatusUp2;	// 小数点以下の数字 2
	[UnityEngine.SerializeField]
	LanbeTix.Gfx.RawImageEx m_ImgStatusUp3;	// 小数点以下の数字 3

	[UnityEngine.SerializeField]
	ManualNumberDigit m_numLotteryRateUp;	// くじの値

	/// <summary>
	/// Maps each digit 0 to 9 to the UV rect of cell dropup_num_00 through dropup_num_09; the drop
	/// digits and the status digits both read from it.
	/// </summary>
	System.Collections.Generic.Dictionary<int, UnityEngine.Rect> 		m_rectDicDropRatioNum;
	/// <summary>
	/// Keys 0 to 5 only, so any count used as a key must stay within that range.
	/// </summary>
	System.Collections.Generic.Dictionary<int, UnityEngine.Rect> 		m_rectDicDropMemNum;
	/// <summary>
	/// Built from the same dropup_num cells as m_rectDicDropRatioNum.
	/// </summary>
	System.Collections.Generic.Dictionary<int, UnityEngine.Rect> 		m_rectDicStatusUpNum;

	LanbeTix.Gfx.AbsoluteLayout m_absRoot;
	LanbeTix.Gfx.AbsoluteLayout m_absSwitchAnim;
	/// <summary>
	/// The running Co_Update enumerator, kept so Refresh and Co_Clear can stop it before another
	/// starts; this keeps only one cycle running at a time.
	/// </summary>
	System.Collections.IEnumerator m_work;

	/// <summary>
	/// Maps each effect type to its evaluator; Refresh calls them in enumeration order, and that
	/// order sets the order of m_dispEffectList.
	/// </summary>
	System.Collections.Generic.Dictionary<EffectType, System.Func<bool>> m_methods;

	/// <summary>
	/// A copy of the IDs from the last Refresh, read by every evaluator that counts or sums per
	/// character.
	/// </summary>
	private System.Collections.Generic.List<int> m_charaList = new System.Collections.Generic.List<int>();

	/// <summary>
	/// 前回実行時アイテムドロップ数
	/// </summary>
	private int m_crntItemDropValue;
	/// <summary>
	/// 前回実行時EP
	/// </summary>
	private int m_crntEventPointUpValue;
	/// <summary>
	/// 前回実行時スコア
	/// </summary>
	private int m_crntScoreUpValue;
	/// <summary>
	/// 前回実行時ステ
	/// </summary>
	private int m_crntStatusUpValue;
	/// <summary>
	/// 前回実行時くじ
	/// </summary>
	private int m_crntLotteryRateUpValue;
	/// <summary>
	/// 前回実行時ドロップ率
	/// </summary>
	private int m_crntItemDropRateUpValue;
	/// <summary>
	/// 前回実行時ドロップ数
	/// </summary>
	private int m_crntItemDropNumUp;
	/// <summary>
	/// 前回実行時確定ボックス数
	/// </summary>
	private int m_crntFixedRareBoxNum;

	/// <summary>
	/// 今回装備効果候補
	/// </summary>
	private System.Collections.Generic.List<EffectType> m_preDispEffectList = new System.Collections.Generic.List<EffectType>();

	/// <summary>
	/// 表示する装備効果
	/// </summary>
	private System.Collections.Generic.List<EffectType> m_dispEffectList = new System.Collections.Generic.List<EffectType>();


	/// <summary>
	/// Looks up the views and fills the three digit UV tables and the evaluator table; Refresh and
	/// Co_Update use all of these afterwards.
	/// </summary>
	public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
	{
		base.InitializeFromLayout(layout,uvMan);
		// The as-cast gives null if a view is missing or is not an AbsoluteLayout; only
		// m_animInOutAbs is null-checked later.
		m_absRoot = layout.FindViewByExId("root_formation_icon_up") as LanbeTix.Gfx.AbsoluteLayout;
		m_animInOutAbs = layout.FindViewByExId("sw_chara_set_icon_up_icon_up")as LanbeTix.Gfx.AbsoluteLayout;
		m_absSwitchAnim = layout.FindViewByExId("swtbl_chara_set_icon_up_scoreup")as LanbeTix.Gfx.AbsoluteLayout;

		m_rectDicDropRatioNum = new System.Collections.Generic.Dictionary<int, UnityEngine.Rect>();
		for(int i=0; i<10; i++)
		{
			// For example, i = 7 gives the cell name "dropup_num_07".
			string cell_name = string.Format("dropup_num_{0:D2}", i);
			UnityEngine.Rect r = LanbeTix.Gfx.LayoutUGUIUtility.MakeUnityUVRect( uvMan.GetUVData(cell_name) );
			m_rectDicDropRatioNum.Add(i , r);
		}

		// ドロップ率UPの数字
		m_rectDicDropMemNum = new System.Collections.Generic.Dictionary<int, UnityEngine.Rect>();
		// The <= bound gives six entries, keys 0 to 5.
		for(int i=0; i<=5; i++)
		{
			string cell_name = string.Format("chara_set_icon_dropup_{0:D2}", i);
			UnityEngine.Rect r = LanbeTix.Gfx.LayoutUGUIUtility.MakeUnityUVRect( uvMan.GetUVData(cell_name) );
			m_rectDicDropMemNum.Add(i , r);
		}

		// ステータスアップの数字
		m_rectDicStatusUpNum = new System.Collections.Generic.Dictionary<int, UnityEngine.Rect>();
		for(int i=0; i<10; i++)
		{
			string cell_name = string.Format("dropup_num_{0:D2}", i);
			UnityEngine.Rect r = LanbeTix.Gfx.LayoutUGUIUtility.MakeUnityUVRect( uvMan.GetUVData(cell_name) );
			m_rectDicStatusUpNum.Add(i , r);
		}

		// 装備効果ごとの処理
		m_methods = new System.Collections.Generic.Dictionary<EffectType, System.Func<bool>>();
		// Each effect type may appear once; adding a duplicate key throws.
		m_methods.Add(EffectType.ScoreUp		, RefreshEventScoreUp);
		m_methods.Add(EffectType.ItemDropUp		, RefreshEventDropup);
		m_methods.Add(EffectType.ItemDropRateUp	, RefreshEventDropRateUp);
		m_methods.Add(EffectType.EventPointUp	, RefreshEventEventPointUp);
		m_methods.Add(EffectType.PowerUp		, RefreshEventStatusUp);
		m_methods.Add(EffectType.LotteryRateUp	, RefreshEventLotteryRateUp);
		m_methods.Add(EffectType.ItenDropNumUp	, RefreshEventDropNumUp);
		m_methods.Add(EffectType.FixedRareBoxNum, RefreshEventFixedRareBoxNum);

		return true;
	}


	/// <summary>
	/// 非表示から選択肢を表示するときに1回実行される
	/// </summary>
	/// <returns></returns>
	public override System.Collections.IEnumerator Co_Restart()
	{
		// AddRefreshCount and SubRefreshCount bracket the body, so any early exit added here must
		// still call SubRefreshCount.
		this.AddRefreshCount();

		// 前回参照データ初期化
		m_crntItemDropValue 		= 0;
		// Zeroing the last-shown values makes the next Refresh see every positive effect as
		// changed, which forces the cycle to restart.
		m_crntScoreUpValue 			= 0;
		m_crntEventPointUpValue 	= 0;
		m_crntStatusUpValue 		= 0;
		m_crntLotteryRateUpValue 	= 0;
		m_crntItemDropRateUpValue 	= 0;
		m_crntItemDropNumUp 		= 0;
		m_crntFixedRareBoxNum 		= 0;

		// Puts the in/out animation back to its default label before anything is shown again.
		if(m_animInOutAbs != null )
		{
			m_animInOutAbs.StartSiblingAnimGoStop(LanbeTix.Gfx.ViewBase.ANIMLABEL_DEFAULT, LanbeTix.Gfx.ViewBase.ANIMLABEL_DEFAULT);
		}


		this.SubRefreshCount();
		yield break;
	}

	/// <summary>
	/// 強制的に表示が消えるとき
	/// </summary>
	/// <returns></returns>
	public override System.Collections.IEnumerator Co_Clear()
	{
		this.AddRefreshCount();
		// Stops the effect cycle. The evaluators' last-shown values are left untouched.
		if( m_work != null )
		{
			this.StopCoroutine(m_work);
			m_work = null;
		}
		
		this.SubRefreshCount();
		yield break;
	}

	/// <summary>
	/// 装備効果名と効果値更新
	/// </summary>
	/// <param name="_dataList"></param>
	public void Refresh( System.Collections.Generic.List<int> _dataList, bool _isForce = false )
	{
		bool ret = true;

		// A null list leaves m_charaList empty, so per-character counts and sums come out as zero.
		m_charaList.Clear();
		if( _dataList != null )
		{
			m_charaList.AddRange(_dataList);
		}

		// 今回表示データ候補を記録
		m_preDispEffectList.Clear();
		// Keeps the effects shown last time, so an evaluator can report a change when its effect
		// drops out.
		m_preDispEffectList.AddRange(m_dispEffectList);

		// 表示データ作成
		m_dispEffectList.Clear();

		// 編成変更されているなら強制的に再生
		bool is_force = _isForce;
		int startIndex = 0;

		// 装備効果ごとに処理実行
		if(m_methods != null)
		{
			// Each call adds its own type to m_dispEffectList as a side effect, so the list is
			// rebuilt in m_methods order during this loop.
			foreach(var item in m_methods)
			{
				if(item.Value() == true)
				{
					is_force |= ret;

					// IndexOf returns -1 when the change was a removal, which leaves startIndex
					// alone. When several shown effects changed, the last one in enumeration order
					// becomes the start.
					int dispIndex = m_dispEffectList.IndexOf(item.Key);
					if(0 <= dispIndex && dispIndex < m_dispEffectList.Count)
					{
						startIndex = dispIndex;
					}
				}
			}
		}

		// When nothing changed and the call is not forced, the running cycle keeps going
		// untouched.
		if(is_force == true)
		{
			if(m_animInOutAbs != null )
			{
				m_animInOutAbs.StartSiblingAnimGoStop(LanbeTix.Gfx.ViewBase.ANIMLABEL_DEFAULT, LanbeTix.Gfx.ViewBase.ANIMLABEL_DEFAULT);
			}
			if(m_work != null )
			{
				this.StopCoroutine(m_work);
				m_work = null;
			}

			// 表示中の効果があるなら再生開始
			if(0 < m_dispEffectList.Count)
			{
				m_work = this.Co_Update(startIndex);
				this.StartCoroutine(m_work);
			}
		}
	}


	/// <summary>
	/// ドロップUP
	/// </summary>
	/// <returns></returns>
	public bool RefreshEventDropup()
	{
		// Shows only when the bonus list is non-empty, at least one character is HighTension and
		// questType is 4. bestConditionBonusList is indexed by that count, so it needs an entry at
		// that index, and m_rectDicDropMemNum needs the count to be 5 or less.
		LandeLor.Game.Common.SchoolDatabase school = LanbeTix.SingletonBehaviour< LandeLor.Game.Common.Database >.Instance.school;
		bool isLogic = false;
		int charaSynsaCnt = 0;
		for(int i=0; i<m_charaList.Count; i++ )
		{
			int charaID = m_charaList[i];
			LandeLor.Game.Common.CharacterData charaData = this.GetCharacterData(charaID);

			if(charaData.condition == DyConst.Condition.HighTension)
			{
				charaSynsaCnt++;
			}
		}

		if(school.sortieData.bestConditionBonusList != null &&
		   0 < school.sortieData.bestConditionBonusList.Count)
		{
			isLogic = true;
		}

		bool ret = false;
		if(isLogic == true &&
		   0 < charaSynsaCnt &&
		   school.sortieData.playAreaID.questType == 4)
		{
			int itemDropValue = school.sortieData.bestConditionBonusList[charaSynsaCnt].ItemDropRatio;

			m_ImgDropupMemNum.uvRect = m_rectDicDropMemNum[charaSynsaCnt];
			// For example, an ItemDropRatio of 150 gives (150/10)%10 = 5 for m_ImgDroup1 and
			// (150/100)%10 = 1 for m_ImgDroup2.
			m_ImgDroup1.uvRect		= m_rectDicDropRatioNum[(itemDropValue/10) % 10];
			m_ImgDroup2.uvRect		= m_rectDicDropRatioNum[(itemDropValue/100) % 10];

			// Returns true only when the value differs from the last shown one; the same value
			// twice in a row returns false.
			ret = m_crntItemDropValue != itemDropValue;
			m_crntItemDropValue = itemDropValue;
			m_dispEffectList.Add(EffectType.ItemDropUp);
		}
		else
		{
			// Returns true only if this effect was shown last time, which tells Refresh that its
			// removal is a change.
			ret = m_preDispEffectList.Contains(EffectType.ItemDropUp);
			m_crntItemDropValue = 0;
		}
		return ret;
	}



	/// <summary>
	/// EPアップ 
	/// </summary>
	/// <returns></returns>
	public bool RefreshEventEventPointUp()
	{
		LandeLor.Game.Common.SchoolDatabase school = LanbeTix.SingletonBehaviour< LandeLor.Game.Common.Database >.Instance.school;
		int epValue = 0;

		int spaCharaCnt = 0;
		for(int i=0; i<m_charaList.Count; i++ )
		{
			int charaID = m_charaList[i];
			LandeLor.Game.Common.CharacterData charaData = this.GetCharacterData(charaID);

			// EPアップ
			if(charaData.eventCondition == DyConst.EventCondition.Spa)
			{
				spaCharaCnt++;
			}
		}

		// For example, a rate of 11500 gives (11500-10000)/100 = 15 per Spa character, so two such
		// characters add 30.
		int topValue = school.sortieData.spaConditionEPUpRatePer - 10000;
		topValue /= 100;
		topValue *= spaCharaCnt;
		epValue += topValue;

		// 装飾品
		if(0 < school.joinOpenEventData.EventID)
		{
			int totalValue = 0;
			for(int i=0; i<m_charaList.Count; i++ )
			{
				int charaID = m_charaList[i];
				LandeLor.Game.Common.CharacterData charaData = this.GetCharacterData(charaID);

				totalValue += charaData.status.GetEquipTotalEffectPure(school.joinOpenEventData.EventID,LandeLor.Game.Common.EquipEffectType.EventPointUp);
			}
			// Integer division is applied to the team total, not per character: 250 gives 2.
			totalValue /= 100;
			epValue += totalValue;
		}

		bool ret = false;
		bool isLogic = epValue > 0;
		if(isLogic == true) 
		{
			m_NumEventPointUp.SetNumber(epValue);
			ret = m_crntEventPointUpValue != epValue;
			m_crntEventPointUpValue = epValue;
			m_dispEffectList.Add(EffectType.EventPointUp);
		}
		else
		{
			ret = m_preDispEffectList.Contains(EffectType.EventPointUp);
			m_crntEventPointUpValue = 0;
		}
		return ret;
	}

	/// <summary>
	/// スコアアップ
	/// </summary>
	/// <returns></returns>
	public bool RefreshEventScoreUp()
	{
		LandeLor.Game.Common.SchoolDatabase school = LanbeTix.SingletonBehaviour< LandeLor.Game.Common.Database >.Instance.school;
		int scoreValue = 0;

		// スコアアップ	
		if(0 < school.joinOpenEventData.EventID)
		{
			for(int i=0; i<m_charaList.Count; i++ )
			{
				int charaID = m_charaList[i];
				LandeLor.Game.Common.CharacterData charaData = this.GetCharacterData(charaID);

				scoreValue += charaData.status.GetEquipTotalEffectPure(school.joinOpenEventData.EventID,LandeLor.Game.Common.EquipEffectType.ScoreUp);
			}
			// The equipment total is divided once after summing, so a total of 199 gives 1 and 99
			// gives 0, which hides the effect.
			scoreValue /= 100;
		}

		bool ret = false;
		bool isLogic = scoreValue > 0;
		if(isLogic == true) 
		{
			// スコアアップ	
			{
				m_NumScoreUp.SetNumber(scoreValue);
			}
			ret = m_crntScoreUpValue != scoreValue;
			m_crntScoreUpValue = scoreValue;
			m_dispEffectList.Add(EffectType.ScoreUp);
		}
		else
		{
			ret = m_preDispEffectList.Contains(EffectType.ScoreUp);
			m_crntScoreUpValue = 0;
		}
		return ret;
	}


	/// <summary>
	/// ステータスアップ
	/// </summary>
	/// <returns></returns>
	public bool RefreshEventStatusUp()
	{
		LandeLor.Game.Common.SchoolDatabase school = LanbeTix.SingletonBehaviour< LandeLor.Game.Common.Database >.Instance.school;
		int totalPowerValue = school.sortieData.netFullPowerCoefValue;

		bool ret = false;
		// 10000 and below show nothing; the digits are taken only above that value.
		bool isLogic = totalPowerValue > 10000;
		if(isLogic == true) 
		{
			// ステータス(7-9桁目までの数字、数字自体は8-10桁目の事)
			{
				int num8_10 = 0;
				// For example, 112500 gives digits 1, 1 and 2. 10500 gives 0, so the first image
				// is hidden, then 1 and 0.
				num8_10 = (totalPowerValue/100000) % 10;
				m_ImgStatusUp1.enabled = (num8_10) > 0;
				if(m_ImgStatusUp1.enabled)
				{
					m_ImgStatusUp1.uvRect = m_rectDicDropRatioNum[num8_10];
				}
				num8_10 = (totalPowerValue/10000) % 10;
				m_ImgStatusUp2.uvRect = m_rectDicDropRatioNum[num8_10];
				num8_10 = (totalPowerValue/1000) % 10;
				m_ImgStatusUp3.uvRect = m_rectDicDropRatioNum[num8_10];
			}
			ret =  m_crntStatusUpValue != totalPowerValue;
			m_crntStatusUpValue = totalPowerValue;
			m_dispEffectList.Add(EffectType.PowerUp);
		}
		else
		{
			ret = m_preDispEffectList.Contains(EffectType.PowerUp);
			m_crntStatusUpValue = 0;
		}
		return ret;
	}

	/// <summary>
	/// くじ
	/// </summary>
	/// <returns></returns>
	public bool RefreshEventLotteryRateUp()
	{
		LandeLor.Game.Common.SchoolDatabase school = LanbeTix.SingletonBehaviour< LandeLor.Game.Common.Database >.Instance.school;
		// For example, 12000 plus an equipment sum of 500 gives (2000+500)/100 = 25. The division
		// on the next lines runs even with no event.
		int lotteryRateUpValue = school.sortieData.netFullPowerRichBoxValue - 10000;

		if(0 < school.joinOpenEventData.EventID)
		{
			for(int i=0; i<m_charaList.Count; i++ )
			{
				int charaID = m_charaList[i];
				LandeLor.Game.Common.CharacterData charaData = this.GetCharacterData(charaID);

				lotteryRateUpValue += charaData.status.GetEquipTotalEffectPure(school.joinOpenEventData.EventID,LandeLor.Game.Common.EquipEffectType.LotteryRateUp);
			}
		}
		lotteryRateUpValue /= 100;
			
		bool ret = false;
		// Hidden whenever fixed rare boxes exist, so this effect and FixedRareBoxNum are never
		// shown together.
		bool isLogic = (school.sortieData.fixRichBoxCount <= 0 && lotteryRateUpValue > 0);
		if(isLogic)
		{
			m_numLotteryRateUp.SetNumber(lotteryRateUpValue);

			ret = m_crntLotteryRateUpValue != lotteryRateUpValue;
			m_crntLotteryRateUpValue = lotteryRateUpValue;
			m_dispEffectList.Add(EffectType.LotteryRateUp);
		}
		else
		{
			ret = m_preDispEffectList.Contains(EffectType.LotteryRateUp);
			m_crntLotteryRateUpValue = 0;
		}
		return ret;
	}

	/// <summary>
	/// ドロップ率
	/// </summary>
	/// <returns></returns>
	public bool RefreshEventDropRateUp()
	{
		LandeLor.Game.Common.SchoolDatabase school = LanbeTix.SingletonBehaviour< LandeLor.Game.Common.Database >.Instance.school;
		bool ret = false;



		bool isLogic = false;
		int dropRatioUpValue = 0;

		// ドロップアップ(緊張)
		if(school.sortieData.bestConditionBonusList != null &&
		   0 < school.sortieData.bestConditionBonusList.Count)
		{
			isLogic = true;
		}

		if(isLogic == true)
		{
			int charaSynsaCnt = 0;
			for(int i=0; i<m_charaList.Count; i++ )
			{
				int charaID = m_charaList[i];
				LandeLor.Game.Common.CharacterData charaData = this.GetCharacterData(charaID);

				if(charaData.condition == DyConst.Condition.HighTension)
				{
					charaSynsaCnt++;
				}
			}
			if(0 < charaSynsaCnt)
			{
				// A ratio of 150 adds 150-100 = 50; with an equipment sum of 300, which gives
				// 300/100 = 3, the shown value is 53.
				int itemDropValue = school.sortieData.bestConditionBonusList[charaSynsaCnt].ItemDropRatio;
				itemDropValue -= 100;
				dropRatioUpValue += itemDropValue;
			}
		}


		// ドロップ率アップ	
		if(0 < school.joinOpenEventData.EventID)
		{
			int dropRatioValue = 0;
			for(int i=0; i<m_charaList.Count; i++ )
			{
				int charaID = m_charaList[i];
				LandeLor.Game.Common.CharacterData charaData = this.GetCharacterData(charaID);
				dropRatioValue += charaData.status.GetEquipTotalEffectPure(school.joinOpenEventData.EventID,LandeLor.Game.Common.EquipEffectType.ItemDropRateUp);

			}
			dropRatioValue /= 100;
			dropRatioUpValue += dropRatioValue;
		}

		ret = dropRatioUpValue > 0;
		// When questType is 4 this effect is not shown, even with a positive value. The tension
		// bonus is then shown by RefreshEventDropup.
		if(ret == true && school.sortieData.playAreaID.questType != 4)		// スケートパートは表示しない
		{
			// ドロップ率
			{
				m_NumItemDropRate.SetNumber(dropRatioUpValue);
			}
			ret = m_crntItemDropRateUpValue != dropRatioUpValue;
			m_crntItemDropRateUpValue = dropRatioUpValue;
			m_dispEffectList.Add(EffectType.ItemDropRateUp);
		}
		else
		{
			ret = m_preDispEffectList.Contains(EffectType.ItemDropRateUp);
			m_crntItemDropRateUpValue = 0;
		}
		return ret;
	}

	/// <summary>
	/// ドロップ数
	/// </summary>
	/// <returns></returns>
	public bool RefreshEventDropNumUp()
	{
		LandeLor.Game.Common.SchoolDatabase school = LanbeTix.SingletonBehaviour< LandeLor.Game.Common.Database >.Instance.school;
		int totalPowerValue = school.sortieData.netFullPowerDropNumValue;

		bool ret = false;
		bool isLogic = totalPowerValue > 10000;
		if(isLogic == true) 
		{
			// The change check compares the raw value, so a change that leaves the shown number
			// the same still restarts the cycle.
			ret = m_crntItemDropNumUp != totalPowerValue;
			m_crntItemDropNumUp = totalPowerValue;

			// ドロップ数
			{
				// For example, 11500 shows (11500-10000)/100 = 15.
				int itemDropNumUp = totalPowerValue - 10000;
				itemDropNumUp /= 100;
				m_NumItemDropNum.SetNumber(itemDropNumUp);
			}
			m_dispEffectList.Add(EffectType.ItenDropNumUp);
		}
		else
		{
			ret = m_preDispEffectList.Contains(EffectType.ItenDropNumUp);
			m_crntItemDropNumUp = 0;
		}
		return ret;
	}

	/// <summary>
	/// 確定ボックス数
	/// </summary>
	/// <returns></returns>
	public bool RefreshEventFixedRareBoxNum()
	{
		LandeLor.Game.Common.SchoolDatabase school = LanbeTix.SingletonBehaviour< LandeLor.Game.Common.Database >.Instance.school;
		// 確定ボックス数
		int fixedRareBoxNum = school.sortieData.fixRichBoxCount;

		
		bool ret = false;
		// Any positive count is shown as is, with no scaling.
		bool isLogic = fixedRareBoxNum > 0;
		if(isLogic == true) 
		{
			ret = m_crntFixedRareBoxNum != fixedRareBoxNum;
			m_crntFixedRareBoxNum = fixedRareBoxNum;

			// 確定ボックス数
			{
				m_NumFixedRareBox.SetNumber(fixedRareBoxNum);
			}
			m_dispEffectList.Add(EffectType.FixedRareBoxNum);
		}
		else
		{
			ret = m_preDispEffectList.Contains(EffectType.FixedRareBoxNum);
			m_crntFixedRareBoxNum = 0;
		}
		return ret;
	}

	/// <summary>
	/// キャラクターデータ取得
	/// </summary>
	/// <param name="_id"></param>
	/// <returns></returns>
	private LandeLor.Game.Common.CharacterData GetCharacterData(int _id)
	{
		// Each evaluator calls this once per character per loop, through the database singleton's
		// character table.
		return LanbeTix.SingletonBehaviour< LandeLor.Game.Common.Database >.Instance.chara.GetData_(_id);
	}

	/// <summary>
	/// キャラクターデータ取得
	/// </summary>
	/// <param name="_index"></param>
	/// <returns></returns>
	private LandeLor.Game.Common.CharacterData GetCharacterDataByIndex(int _index)
	{
		return LanbeTix.SingletonBehaviour< LandeLor.Game.Common.Database >.Instance.chara.GetDataByIndex_(_index);
	}

	/// <summary>
	/// Loops forever through m_dispEffectList starting at _startIndex. It ends only when Refresh or
	/// Co_Clear stops it through m_work.
	/// </summary>
	private System.Collections.IEnumerator Co_Update(int _startIndex)
	{
		int index = _startIndex;
		while(true)
		{
			// The effect's enum value picks the frame of the switch animation.
			int frame = (int)m_dispEffectList[index];
			m_absSwitchAnim.StartSiblingAnimGoStop(frame , frame);
			m_animInOutAbs.StartSiblingAnimIn();

			// 表示中のみ
			while(m_animInOutAbs.IsPlaying())
			{
				yield return null;
			}

			// ループ開始
			m_absRoot.StartAllAnimLoop("lo_");

			// 終了待ち
			m_animInOutAbs.StartSiblingAnimGoStop("st_stop");
			// After the loop animation starts, plays st_stop and waits for it to finish before
			// moving to the next effect.
			while(m_animInOutAbs.IsPlaying())
			{
				yield return null;
			}


			// Wraps back to 0 after the last entry. For example, with three effects starting at 2,
			// the order is 2, 0, 1, 2, and so on.
			index++;
			if(m_dispEffectList.Count <= index)
			{
				index = 0;
			}
		}
	}

}
}
