/*
 * One row of the member list. A row shows either a joined character taken from charaData, or an
 * unjoined character chosen by notEntryCharaID. An unjoined row hides its status views and buttons
 * and shows only the name, icon and a freshman message. InitializeFromLayout caches the attendance
 * UV rects and the views to hide. Co_Restart loads the shared status prefab, and UpdateDisp pushes
 * every value to the UI. Update counts down the condition timers each frame and writes the
 * recovered states back into charaData. The button parts call the OnClick_* methods, which pass
 * characterID to callbacks set by the list view.
 */
using System;
using System.Collections;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// メンバー確認画面　メンバー折り畳み要素アイテム
	/// </summary>
	public class MmbrCnfrmMemberItem : UIObject
	{
		#region 設定一覧
		[SerializeField]
		private Text m_uiCharaName = null;
		[SerializeField]
		private LoadImageIcon m_uiCharaImage = null;
		[SerializeField]
		private RawImageEx m_uiAttendance = null;
		[SerializeField]
		private ConditionIcon m_uiCondition = null;
		[SerializeField]
		private EventConditionIcon m_uiEventCondition = null;
		[SerializeField]
		private Text m_uiRemainTime = null;
		[SerializeField]
		private RawImageEx m_uiRemainTimeImage = null;
		[SerializeField]
		private Text m_uiAttendanceContent = null;
		/// <summary>
		/// One rect per AttendanceType name, read by attendUV at index enum value minus 1.
		/// </summary>
		private Rect[] m_attendanceUVs = null;

		/// <summary>
		/// Each view in this list gets its enabled flag set to doneEntry in UpdateDisp; null
		/// lookups are skipped there.
		/// </summary>
		private List<ViewBase> m_notEntryViewList = null;	//未加入なら隠す用
		#endregion

		[SerializeField]
		private Text m_uiCharaLevel = null;					//キャラクターレベル
		[SerializeField]
		private WeaponCategoryIcon m_uiWeaponCategory = null;			//武器カテゴリ
		[SerializeField]
		private RectTransform m_attachStatus = null;		//共通キャラステータスの配置場所

		// 表示用
		private CmnCharaStatusItem m_charaStatus = null;	//プレハブの実体
		/// <summary>
		/// Expansion-bar layout that UpdateDisp drives with a percentage.
		/// </summary>
		private AbsoluteLayout m_animExpBarAbs = null;					//EXPバー操作権

		[SerializeField]
		private MmbrCnfrmMemberItemBtnParts m_cureBtnParts = null;		//回復
		[SerializeField]
		private MmbrCnfrmMemberItemBtnParts m_friendshipBtnParts = null;//交友


		/// <summary>
		/// -1 marks a joined row; any other value is the ID of the unjoined character shown.
		/// </summary>
		public int notEntryCharaID = -1;	//明示的に未加入にするのに使用する
		#region パブリックプロパティ
		/// <summary>
		/// 回復ボタンを押したときのコールバック
		/// </summary>
		public Action<int> onClickCure{ get; set; }
		/// <summary>
		/// 履歴ボタンを押したときのコールバック
		/// </summary>
		public Action<int> onClickHistory{ get; set; }
		/// <summary>
		/// 交友レベルを出すときのコールバック
		/// </summary>
		public Action<int> onClickFriendshipLv{ get; set; }
		#endregion


		/// <summary>
		/// レイアウトから値を取得して初期化する
		/// </summary>
		/// <param name="layout">レイアウト</param>
		/// <param name="uvMan">レイアウトに使用するテクスチャUVマネージャ</param>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			// The base result is ignored, and this method always returns true.
			base.InitializeFromLayout(layout, uvMan);

			// 出動状態のUVテクスチャ取得
			string nameFormat = "member_list_icon_state_{0:D2}";
			StringBuilder sb = new StringBuilder(nameFormat.Length + 8);
			m_attendanceUVs = new Rect[Enum.GetNames(typeof(DyConst.AttendanceType)).Length];
			for (int i = 0; m_attendanceUVs.Length > i; ++i)
			{
				sb.Clear();
				sb.AppendFormat(nameFormat, i + 1);	// 0起算
				TexUVData uvData = uvMan.GetUVData(sb.ToString());
				m_attendanceUVs[i] = LayoutUGUIUtility.MakeUnityUVRect(uvData);
			}

			// Assigns the inherited in/out animation layout from the "list" view.
			m_animInOutAbs = layout.FindViewById("list") as AbsoluteLayout;
			m_animExpBarAbs = layout.FindViewByExId("sw_member_list_chara_list_state_bar_lv") as AbsoluteLayout;

			m_notEntryViewList = new List<ViewBase>();

			// 復活ボタンのビュー
			m_notEntryViewList.Add(layout.FindViewById("btn_kaihuku"));
			// TC数字のベース
			m_notEntryViewList.Add(layout.FindViewById("num_kaihuku_base"));
			// TC数字
			m_notEntryViewList.Add(layout.FindViewById("txt_num_kaihuku"));
			// 回復ボタン
			m_notEntryViewList.Add(layout.FindViewById("icon_stamina"));
			// コンディション
			m_notEntryViewList.Add(layout.FindViewById("icon_state_tc"));
			// キャラ名
			m_notEntryViewList.Add(layout.FindViewById("chara_tc"));
			// 武器カテゴリ
			m_notEntryViewList.Add(layout.FindViewById("icon_ctg_wepon_tc"));
			// レベル
			m_notEntryViewList.Add(layout.FindViewById("chara_prm"));
			// 経験値バー
			m_notEntryViewList.Add(layout.FindViewById("bar_lv"));
			// 経験値数字
			m_notEntryViewList.Add(layout.FindViewById("txt_lv"));

			return true;
		}

		public override IEnumerator Co_Restart ()
		{
			// The refresh count stays raised until the status prefab is loaded and displayed, so
			// callers waiting on refreshing see the whole sequence.
			AddRefreshCount();
			yield return StartCoroutine(Co_SetupStatus());
			// Relies on Co_SetupStatus having assigned m_charaStatus.
			m_charaStatus.Reset();
			m_charaStatus.UpdateDisplay();
			SubRefreshCount();
		}
		public override IEnumerator Co_Clear ()
		{
			AddRefreshCount();
			// Frees the prefab only if it was loaded. Nulling the field makes a second Clear do
			// nothing and lets Co_Restart load a fresh one.
			if(m_charaStatus != null)
			{
				yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnCharaStatusItem, m_charaStatus.gameObject));
				m_charaStatus = null;
			}
			SubRefreshCount();
		}
		/// <summary>
		/// 共通キャラステータスを初期化する
		/// </summary>
		private IEnumerator Co_SetupStatus()
		{
			if(m_attachStatus != null)
			{
				yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnCharaStatusItem, delegate(GameObject loadObj) {
					// The load callback is what assigns m_charaStatus; the setters below depend on
					// it.
					m_charaStatus = loadObj.GetComponent<CmnCharaStatusItem>();
				}, true));
				// The display options are set before the status item is parented under
				// m_attachStatus.
				m_charaStatus.useType = CmnCharaStatusItem.UseType.Normal;
				m_charaStatus.isVisibleNextValues = false;
				m_charaStatus.isVisibleName = false;
				AbsoluteLayout attachAbs = layoutRuntime.FindViewBase(m_attachStatus) as AbsoluteLayout;
				DyUtility.SetParent(m_attachStatus, attachAbs, m_charaStatus.transform, false);
			}
		}
		#region パブリックプロパティ

		/// <summary>
		/// キャラクターデータ（必ずnullじゃないようにすること）
		/// </summary>
		/// <value>キャラクターデータ</value>
		public CharacterData charaData { get; set; }

		/// <summary>
		/// キャラクターが参加しているか（ID付きで判定してたが他所と原因の違う旨の追加でフラグに変更）
		/// </summary>
		public bool doneEntry
		{
			get
			{
				// Depends only on notEntryCharaID, not on whether charaData is set.
				if(notEntryCharaID == -1){ return true; }
				return false;
			}
		}
		/// <summary>
		/// キャラクターID（-1の場合未加入）
		/// </summary>
		public int characterID
		{
			get{ return (charaData != null) ? charaData.id : -1; }
		}
		/// <summary>
		/// キャラクター名
		/// </summary>
		public string characterName
		{
			get
			{
				// Returns an empty string when the database or its character table is not
				// available.
				if(SingletonBehaviour<Database>.Instance != null && SingletonBehaviour<Database>.Instance.chara != null)
				{
					// A joined row uses charaData's ID (-1 when charaData is null), and an
					// unjoined row uses notEntryCharaID.
					int id = 0;
					if(doneEntry)
					{
						id = characterID;
					}
					else
					{
						id = notEntryCharaID;
					}
					return SingletonBehaviour<Database>.Instance.chara.GetFullName(id);
				}
				return string.Empty;
			}
		}
		/// <summary>
		/// キャラレベル
		/// </summary>
		public int characterLevel
		{
			get{ return (charaData != null) ? charaData.status.characterLv : 0; }
		}
		/// <summary>
		/// キャラレベルテキスト
		/// </summary>
		public string characterLevelText
		{
			get
			{
				// Level 0, which is also what a null charaData gives, produces empty text so the
				// label shows nothing.
				if(0 < characterLevel)
				{
					string szLevel = Singleton<MessageManager>.Instance.GetMessage("common", "level_number");
					return string.Format(szLevel, characterLevel);
				}
				return string.Empty;
			}
		}
		/// <summary>
		/// キャラ経験値
		/// </summary>
		public int characterExp
		{
			get{ return (charaData != null) ? charaData.status.characterExp : 0; }
		}
		/// <summary>
		/// キャラコンディション
		/// </summary>
		public DyConst.Condition condition
		{
			get{ return (charaData != null) ? charaData.condition : DyConst.Condition.Normal; }
		}
		/// <summary>
		/// キャライベントコンディション
		/// </summary>
		public DyConst.EventCondition eventCondition
		{
			get{ return (charaData != null) ? charaData.eventCondition : DyConst.EventCondition.None; }
		}
		/// <summary>
		/// 出動状態
		/// </summary>
		public DyConst.AttendanceType attendanceType
		{
			get{ return (charaData != null) ? charaData.attendance : DyConst.AttendanceType.Career; }
		}
		/// <summary>
		/// 出動状態UV値
		/// </summary>
		public Rect attendUV
		{
			// Enum value 1 maps to index 0, matching the UV names that start at "_01".
			get{ return m_attendanceUVs[(int)attendanceType-1]; }
		}
		/// <summary>
		/// 出動に関するコメント
		/// </summary>
		public string message
		{
			get
			{
				// A joined row shows only its first attendance comment; for ID 12 the key is
				// "attendance_reason_000012". A joined row with no comments gets an empty string.
				// An unjoined row with ID 7 uses "register_freshmen_0007".
				if(Singleton<MessageManager>.Instance.IsExistBank("day"))
				{
					if(doneEntry)
					{
						if(charaData != null &&  0 < charaData.attendCommentList.Count)
						{
							int id = charaData.attendCommentList[0].commentID;
							return Singleton<MessageManager>.Instance.GetMessage("day", string.Format("attendance_reason_{0:D6}", id));
						}
					}
					else
					{
						return Singleton<MessageManager>.Instance.GetMessage("day", string.Format("register_freshmen_{0:D4}", notEntryCharaID));
					}
				}
				return string.Empty;
			}
		}
		#endregion

		protected override void Update ()
		{
			// Unjoined rows and rows without data have no timers to count down.
			if(!doneEntry){ return; }
			if(charaData == null){ return; }
			UpdateWatchCondition();
			UpdateWatchEventCondition();
		}

		/// <summary>
		/// コンディションを監視して更新する
		/// </summary>
		private void UpdateWatchCondition()
		{
			// The divisions below treat this difference as seconds.
			long waitTime = charaData.conditionRecoveryTime - TimeUtility.GetCurrentTime();
			if(waitTime <= 0)
			{
				// Writing Normal back into charaData makes the condition getter and the icon check
				// below agree once the timer has run out.
				charaData.condition = DyConst.Condition.Normal;
				m_uiRemainTime.text = string.Empty;
				m_uiRemainTimeImage.enabled = false;
			}
			else
			{
				// テキストを更新
				int unitHour = Mathf.CeilToInt(waitTime/3600.0f);	// 1時間単位
				// For 680 remaining, unitMin = 11 and unitSec = 20, which gives the under-one-hour
				// text.
				int unitMin = (int)(waitTime/60);	// 1分単位
				int unitSec = (int)(waitTime%60);	// 1秒単位（時間表示用）
				// HighTension uses the "limit" (release) texts; every other condition uses the
				// "recover" texts.
				if(charaData.condition == DyConst.Condition.HighTension)
				{
					// For 4000 remaining, the hour text gets ceil(4000/3600) = 2.
					if(3600 <= waitTime)
					{
						// x時間後に解除
						m_uiRemainTime.text = Singleton<MessageManager>.Instance.GetMessage("day", "member_list_condition_limit_time_1h_over");
						m_uiRemainTime.text = string.Format(m_uiRemainTime.text, Mathf.CeilToInt(waitTime/3600.0f));
					}
					else
					{
						// 11分20秒後に解除
						m_uiRemainTime.text = Singleton<MessageManager>.Instance.GetMessage("day", "member_list_condition_limit_time");
						m_uiRemainTime.text = string.Format(m_uiRemainTime.text, unitMin, unitSec);
					}
				}
				else
				{
					if(3600 <= waitTime)
					{
						// x時間後に回復
						m_uiRemainTime.text = Singleton<MessageManager>.Instance.GetMessage("day", "member_list_condition_recover_time_1h_over");
						m_uiRemainTime.text = string.Format(m_uiRemainTime.text, Mathf.CeilToInt(waitTime/3600.0f));
					}
					else
					{
						// 11分20秒後に回復
						m_uiRemainTime.text = Singleton<MessageManager>.Instance.GetMessage("day", "member_list_condition_recover_time");
						m_uiRemainTime.text = string.Format(m_uiRemainTime.text, unitMin, unitSec);
					}
				}
				m_uiRemainTimeImage.enabled = true;
			}
			// コンディション変更があれば更新
			if(m_uiCondition!=null && m_uiCondition.GetCondition() != condition){
				m_uiCondition.SetCondition(condition);
			}
		}

		public void UpdateWatchEventCondition()
		{
			// Same countdown as UpdateWatchCondition: when the event timer runs out, the event
			// condition drops to None in charaData.
			long waitTime = charaData.eventConditionRecoveryTime - TimeUtility.GetCurrentTime();
			if( waitTime <= 0 )
			{
				charaData.eventCondition = DyConst.EventCondition.None;
			}

			if (m_uiEventCondition != null && m_uiEventCondition.GetCondition() != charaData.eventCondition){
				m_uiEventCondition.SetCondition(charaData.eventCondition);
			}
		}

		/// <summary>
		/// 表示を更新する
		/// </summary>
		public void UpdateDisp()
		{
			// 非実装キャラの一時対応
			if(m_notEntryViewList != null)
			{
				// Unjoined rows hide the status, level and recovery views.
				for(int i = 0; i < m_notEntryViewList.Count; i++)
				{
					ViewBase viewBase = m_notEntryViewList[i];
					if(viewBase != null)
					{
						viewBase.enabled = doneEntry;
					}
				}
			}

			if(m_uiCharaName!=null){
				m_uiCharaName.text = characterName;	// 名前
			}
			if(m_uiCharaImage!=null){
				// An unjoined row passes characterID -1.
				m_uiCharaImage.SetCharacterImage(TextureLoader.CharaPackType.IDIcon, characterID);
			}
			if(m_uiAttendance!=null){
				m_uiAttendance.uvRect = attendUV;	// 出撃状態
			}

			if(m_uiCondition!=null){
				m_uiCondition.SetCondition(condition);
			}

			if (m_uiEventCondition != null){
				m_uiEventCondition.SetCondition(eventCondition);
			}

			if(m_uiRemainTime!=null){
				// 時刻余りモノ
				m_uiRemainTime.text = string.Empty;
				Update();
			}
			if(m_uiRemainTimeImage!=null){
				// 時刻余りモノ
				if(m_uiRemainTime.text == string.Empty){
					m_uiRemainTimeImage.enabled = false;
				}else{
					m_uiRemainTimeImage.enabled = true;
				}
			}
			if(m_cureBtnParts != null)
			{
				// Both button groups are shown only for joined rows.
				m_cureBtnParts.SetVisible(doneEntry);
			}
			if(m_friendshipBtnParts != null)
			{
				m_friendshipBtnParts.SetVisible(doneEntry);
			}
			if(m_uiAttendanceContent != null)
			{
				m_uiAttendanceContent.text = message;
			}
			if(m_uiCharaLevel != null)
			{
				m_uiCharaLevel.text = characterLevelText;
			}
			if (m_uiWeaponCategory != null)
			{
				WeaponType weaponType = DyUtility.GetCharaWeaponCategory(characterID);
				m_uiWeaponCategory.SetEnable(true);
				m_uiWeaponCategory.SetCategory(weaponType);
			}

			// 経験値バーのアニメ
			if(m_animExpBarAbs != null)
			{
				int calcLevel = 0;
				int haveExp = 0;
				int maxExp = 0;
				DyUtility.CalcCharaLevelExp(characterID, characterLevel, characterExp, 0, out calcLevel, out haveExp, out maxExp);
				// Stays at 100, a full bar, at max level or when maxExp is 0, which avoids
				// dividing by zero. With haveExp 30 and maxExp 120 the bar is 25.
				int barPer = 100;
				if(calcLevel < SingletonBehaviour<Database>.Instance.chara.maxLevel && 0 < maxExp)
				{
					barPer = haveExp*100 / maxExp;
				}
				// The same percentage is passed as both arguments.
				m_animExpBarAbs.StartAllAnimGoStop(barPer, barPer);
			}

			// Pushes the current status into the shared status item when both exist.
			if(m_charaStatus!=null && charaData!=null)
			{
				m_charaStatus.charaStatus = charaData.status;
				m_charaStatus.UpdateDisplay();
			}
		}

		/// <summary>
		/// Sends characterID, which is -1 for a row without charaData, to whatever callback the
		/// list view bound.
		/// </summary>
		public void OnClick_Cure()
		{
			if(onClickCure != null)
			{
				onClickCure(characterID);
			}
		}
		public void OnClick_History()
		{
			if(onClickHistory != null)
			{
				onClickHistory(characterID);
			}
		}
		public void OnClick_FriendshipLv()
		{
			if(onClickFriendshipLv != null)
			{
				onClickFriendshipLv(characterID);
			}
		}
	}
}
