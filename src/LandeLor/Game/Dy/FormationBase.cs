/*
 * Drives a team formation screen built on QuestMenuBase, with FrmView doing the drawing and drag
 * handling. ExecuteSetup waits for FrmView and wires its callbacks to the handlers here.
 * ExecuteStart picks a UI camera and a DyPlayerManager, then restarts the view. ExecuteEnd clears
 * the view and unloads the 3D models. CreateCharaData and CreateTeamData load the Database
 * singleton into lists, keeping a "prev" and a "next" copy of each team keyed by team number. The
 * edit callbacks change only the "next" copies and redraw through FrmView.RefreshTeam, and a
 * forced-sortie character is pinned to position 2.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	#region クラス
	/// <summary>
	/// フォーメーション制御部分
	/// </summary>
	public abstract partial class FormationBase : QuestMenuBase
	{
		/// <summary>
		/// 自動編成でのキャラの配置の順番
		/// </summary>
		protected readonly int[] AUTO_TEAM_LINE_POSITION_INDEX_TABLE =new int[]{ 2, 1, 3, 0, 4 };	//キャラの配置順は真ん中から左右交互に広がっていく

		/// <summary>
		/// 全キャラデータリスト
		/// </summary>
		protected List<LandeLor.Game.Common.CharacterData> m_charaDataList = new List<LandeLor.Game.Common.CharacterData>();

		/// <summary>
		/// フィルター＆ソートがかかったキャラデータリスト
		/// </summary>
		protected List<LandeLor.Game.Common.CharacterData> m_appliedCharaDataList = new List<LandeLor.Game.Common.CharacterData>();

		/// <summary>
		/// 全キャラのチームデータリストです。
		/// </summary>
		protected List<LandeLor.Game.Common.TeamData> m_teamData = new List<LandeLor.Game.Common.TeamData>();

		/// <summary>
		/// 編成前データを保持 チームNO.をキーとする
		/// </summary>
		protected Dictionary<int, LandeLor.Game.Common.TeamData> m_prevTeamDataList = new Dictionary<int, LandeLor.Game.Common.TeamData>();

		/// <summary>
		/// 編成後データを保持 チームNO.をキーとする
		/// </summary>
		protected Dictionary<int, LandeLor.Game.Common.TeamData> m_nextTeamDataList = new Dictionary<int, LandeLor.Game.Common.TeamData>();

		/// <summary>
		/// Formation画面表示スイッチャーを取得します。
		/// </summary>
		protected FormationSwitcher switcher { get { return this.GetComponent<FormationSwitcher>(); } }

		/// <summary>
		/// 表示の状態である場合 true
		/// </summary>
		public bool IsVisible
		{
			// FormationSwitcher is fetched with GetComponent on every read, so visibility is false
			// whenever the component is absent.
			get
			{
				if (this.switcher != null)
					return this.switcher.IsVisible;
				else
					return false;
			}

			// The setter is empty, so any assignment to IsVisible is dropped and the value comes
			// only from the switcher.
			private set { }
		}
	}
	#endregion

	#region メソッド
	public abstract partial class FormationBase : QuestMenuBase
	{
		#region プロパティ
		/// <summary>
		/// キャラ一覧、キャラ配置等を行うクラスを取得する
		/// </summary>
		public FrmView frmView
		{
			// Looks up FrmView on the first read and caches it in m_frmView for every later read.
			get { return m_frmView ?? (m_frmView = this.gameObject.GetComponent<FrmView>()); }
		}
		private FrmView m_frmView = null;

		/// <summary>
		/// 3Dモデルの管理クラス
		/// </summary>
		public DyPlayerManager playerManager
		{
			// Precedence is the explicit override first (from the setter or TransitionArgs[1] in
			// ExecuteStart), then the scene's PlayerManager, and otherwise null.
			get
			{
				if (m_overridePlayerManager != null)
				{
					return m_overridePlayerManager;
				}

				if (DyScene.Instance != null)
					return DyScene.Instance.PlayerManager;

				return null;
			}

			set { m_overridePlayerManager = value; }
		}

		/// <summary>
		/// Reset and possibly refilled by each ExecuteStart, so an override from an earlier opening
		/// does not carry over.
		/// </summary>
		protected DyPlayerManager m_overridePlayerManager = null;

		/// <summary>
		/// ホーム画面からのアクセスであるなら、ture
		/// </summary>
		public bool isHome { get { return DyScene.Instance != null; } }

		/// <summary>
		/// 強制出撃フラグが立っているキャラが存在する場合に true
		/// </summary>
		public bool isExistForceSortieChara { get { return this.forceSortieCharaID != -1; } }

		/// <summary>
		/// 強制出撃フラグが立っているキャラが存在する場合にそのキャラIDを返す、しなければ-1
		/// </summary>
		public virtual int forceSortieCharaID { get { return -1; } }

		/// <summary>
		/// メニュー経由の編成画面であれば true
		/// </summary>
		public bool isMenuFormation { get { return this.transitionName == UIAssetManager.Type.Formation2; } }
		#endregion

		#region Transition
		#region Setup
		/// <summary>
		/// セットアップ処理を実行します。
		/// </summary>
		/// <returns>コルーチンオブジェクトを返却します。</returns>
		protected override IEnumerator ExecuteSetup()
		{
			// インジケータ表示
			LanbeTix.Singleton<IndicatorController>.Instance.Show();

			// キャラ要素のセットアップ
			this.frmView.Setup(null);
			// Polls once per frame until the view reports ready; the callbacks below are wired
			// only after that.
			while (!this.frmView.isReady)
			{
				yield return null;
			}

			// Each FrmView event is routed to a handler in this class; the edit callbacks all
			// receive an EditData describing the drag.
			this.frmView.onClickAuto = this.OnClick_Auto;
			this.frmView.onClickCureTeam = this.OnClick_CureTeam;
			this.frmView.onClickCure = this.OnClick_Cure;
			this.frmView.onClickDecide = this.OnClick_DecideFormation;
			this.frmView.onClickFilterSort = this.OnClick_CharaFilterSort;
			this.frmView.onClickDetail = this.OnClick_CharacterDetail;
			this.frmView.onClickTeamLeftArrow = this.OnClick_TeamLeftArrow;
			this.frmView.onClickTeamRightArrow = this.OnClick_TeamRightArrow;
			this.frmView.onCallbackEditTeamToTeam = this.OnCallback_EditTeamToTeam;
			this.frmView.onCallbackEditTeamToRemove = this.OnCallback_EditTeamToRemove;
			this.frmView.onCallbackEditListToTeam = this.OnCallback_EditListToTeam;
			this.frmView.onCallbackEditLeader = this.OnCallback_EditLeader;
			this.frmView.onCallbackBeginDrag = this.OnCallback_BeginDrag;
			// The back event gets no handler from this class.
			this.frmView.onClickBack = null;
			this.frmView.onClickHome = this.OnClick_ReturnSchool;
			this.frmView.onClickTeamEdit = this.OnClick_TeamEdit;
			this.frmView.onClickTeamRelease = this.OnClick_TeamRelease;
			
			// The indicator shown at the start of setup is not hidden in this method.
			yield break;
		}
		#endregion

		#region Start
		/// <summary>
		/// 開始処理を実行します。
		/// </summary>
		/// <returns>コルーチンオブジェクトを返却します。</returns>
		protected override IEnumerator ExecuteStart()
		{
			// 親の処理
			yield return StartCoroutine(base.ExecuteStart());

			// Takes the first camera whose object name matches one of the two names; if none
			// matches, null is passed to the view.
			Camera uiCam = null;
			foreach( var camera in Camera.allCameras )
			{
				if( camera.gameObject.name.Equals( "UI Camera" ) ||
					camera.gameObject.name.Equals( "Camera-Menu" ) )
				{
					uiCam = camera;
					break;
				}
			}

			this.m_overridePlayerManager = null;
			// Only index 1 of the transition arguments is read here; a non-null value that is not
			// a DyPlayerManager makes the cast throw.
			if (this.TransitionArgs != null && TransitionArgs.Length > 1)
			{
				this.m_overridePlayerManager = (DyPlayerManager)TransitionArgs[1];
			}
			
			// Camera, player manager and menu flag are handed to the view before Restart so that
			// the rebuild uses them.
			this.frmView.SetUICamera(uiCam);
			this.frmView.SetPlayerManager(playerManager);
			this.frmView.SetMenuFlag(this.isMenuFormation);

			// 初期化
			this.frmView.Restart();
			// Start does not finish until the view's refresh is done.
			while (this.frmView.doRefreshing)
			{
				yield return null;
			}
		}
		#endregion

		#region End
		/// <summary>
		/// 終了処理を実行します。
		/// </summary>
		/// <returns>コルーチンオブジェクトを返却します。</returns>
		protected override IEnumerator ExecuteEnd()
		{
			// 後始末
			this.frmView.Clear();
			// Waits for the clear to finish refreshing before touching the models.
			while (this.frmView.doRefreshing)
			{
				yield return null;
			}

			// If models are still loading, the indicator stays up and the method waits until
			// IsLoading is false, so UnloadAnimator below runs only after loading ends.
			if (this.playerManager != null && this.playerManager.IsLoading)
			{
				LanbeTix.Singleton<IndicatorController>.Instance.Show();

				while (this.playerManager.IsLoading)
				{
					yield return null;
				}

				LanbeTix.Singleton<IndicatorController>.Instance.Hide();
			}
			
			// コモンメニューボタン
			if ( DyScene.Instance != null && DyScene.Instance.CommonMenu4Menu != null )
			{
				// Turns the common menu's back and pop buttons back on when this screen ends.
				DyScene.Instance.CommonMenu4Menu.isEnableBackButton = true;
				DyScene.Instance.CommonMenu4Menu.isEnablePopButton = true;
			}

			// 3Dモデルの撤去
			if (this.playerManager != null)
			{
				// Model unloading comes after the loading wait and before the base end processing.
				this.playerManager.UnloadAnimator(12);
			}

			// 親の処理
			yield return StartCoroutine(base.ExecuteEnd());
		}
		#endregion
		#endregion

		#region private
		/// <summary>
		/// キャラクターデータを作成します
		/// </summary>
		protected virtual void CreateCharaData()
		{
			// The chara database supplies the characters; the school database supplies the saved
			// filter key, sort key and sort order.
			LandeLor.Game.Common.CharacterDatabase database = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.chara;
			LandeLor.Game.Common.SchoolDatabase schoolData = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.school;

			// リストを初期化
			this.m_charaDataList.Clear();
			// Both lists are cleared so that calling this again rebuilds them rather than
			// appending.
			this.m_appliedCharaDataList.Clear();

			// リスト生
			for (int i = 0; i < database.GetDataNum_(); ++i)
			{
				// m_charaDataList keeps every character in database index order; only the applied
				// list is filtered and sorted.
				this.m_charaDataList.Add(database.GetDataByIndex_(i));
			}

			// フィルター、ソートのキー保持
			var filterKey = schoolData.charaFilterKey;
			var sortKey = schoolData.charaSortKey;
			var sortOrder = schoolData.charaSortOrder;

			// フィルター、ソート適用
			DataUtility.FilterDataList<LandeLor.Game.Common.CharacterData>(filterKey, this.m_charaDataList, this.m_appliedCharaDataList);
			// The filter fills m_appliedCharaDataList from the full list, then the sort reorders
			// that list in place.
			DataUtility.SortDataList<LandeLor.Game.Common.CharacterData>(sortKey, sortOrder, this.m_appliedCharaDataList);
		}

		/// <summary>
		/// チームデータを作成します。
		/// </summary>
		protected virtual void CreateTeamData()
		{
			LandeLor.Game.Common.CharacterDatabase database = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.chara;
			// Same sources as CreateCharaData; here only the team entries are read.
			LandeLor.Game.Common.SchoolDatabase schoolData = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.school;

			// リストを初期化
			this.m_teamData.Clear();
			// Clearing all three first keeps them in step: one working copy, one prev and one next
			// per database team.
			this.m_prevTeamDataList.Clear();
			this.m_nextTeamDataList.Clear();

			// リスト生
			for (int i = 0; i < database.GetTeamDataNum_(); ++i)
			{
				// Each database team is copied into a new TeamData with CopyTo, and the
				// forced-sortie changes below go to that new instance.
				LandeLor.Game.Common.TeamData org = database.GetTeamDataByIndex_(i);
				LandeLor.Game.Common.TeamData copy = new LandeLor.Game.Common.TeamData();
				org.CopyTo(copy);
				this.m_teamData.Add(copy);

				// 強制出撃フラグが立ったキャラが所持キャラに存在する場合
				if(this.isExistForceSortieChara)
				{
					// 強制出撃キャラ指定制限により、必ず #2 にアサインすること
					copy.SetCharacterID(2, this.forceSortieCharaID);
					// The forced character goes to position 2 as leader, and any other slot
					// holding the same ID is emptied. Example: team [5,7,3,9,1] with forced ID 9
					// becomes [5,7,9,-1,1] with leader 2.
					copy.leaderPosition = 2;

					// もし編成中に同じキャラの編成があれば未編成にする
					for(int j = 0; j < copy.GetPositionNum(); j++)
                    {
						// #2スキップ
						if( j == 2 ) continue;

						int charaID = copy.GetCharacterID(j);
						if (this.forceSortieCharaID == charaID)
						{
							copy.SetCharacterID(j, -1);
						}
                    }
				}

				// 編成前チーム保持用に
				LandeLor.Game.Common.TeamData prevTeamData = new LandeLor.Game.Common.TeamData();
				// Prev and next both start as the adjusted team; Dictionary.Add throws if two
				// database teams share the same number.
				LandeLor.Game.Common.TeamData nextTeamData = new LandeLor.Game.Common.TeamData();
				copy.CopyTo(prevTeamData);
				copy.CopyTo(nextTeamData);
				this.m_prevTeamDataList.Add(prevTeamData.no, prevTeamData);
				this.m_nextTeamDataList.Add(nextTeamData.no, nextTeamData);
			}
		}

		/// <summary>
		/// キュアン成功時
		/// </summary>
		/// <param name="_characterID">キャラID</param>
		/// <returns>コルーチン</returns>
		protected override IEnumerator Co_SuccessCure(int _characterID)
		{
			// The single-ID overload wraps the ID in an array and defers to the array version.
			yield return StartCoroutine(this.Co_SuccessCure(new int[] { _characterID }));
		}

		/// <summary>
		/// キュアン成功時
		/// </summary>
		/// <param name="_characterIDs">キャラIDリスト</param>
		/// <returns>コルーチン</returns>
		protected override IEnumerator Co_SuccessCure(int[] _characterIDs)
		{
			// リフレッシュ
			this.frmView.RefreshCharaUI();
			// The cured IDs are not used; the character list, team, team parameters and effect
			// info are all redrawn.
			this.frmView.RefreshTeamUI();
			this.frmView.RefreshCurrentTeamParam();
			this.frmView.RefreshEffectInfo();

			yield break;
		}

		/// <summary>
		/// コモンメニューTransition.Menu時コールバック
		/// </summary>
		/// <returns>コルーチン</returns>
		protected override IEnumerator Co_CallbackComMenuTransitionMenu()
		{
			// Stops any pending model load before the base menu transition runs.
			this.frmView.ForceKillLoadModelTask();
			yield return StartCoroutine(base.Co_CallbackComMenuTransitionMenu());
		}

		/// <summary>
		/// チームのラインを生成します
		/// </summary>
		/// <param name="key">AUTOキー</param>
		/// <param name="teamLine">出力するチームラインの配列</param>
		/// <returns>リーダーの位置</returns>
		protected virtual int GenerateTeamLine( LandeLor.Game.Common.DataConst.AutoKey key, out int[] teamLine )
		{
			// リーダーの位置（真ん中）
			int leaderPos = 2;
			
			// 戻り値用のチームライン
			teamLine = new int[5];
			
			// The database is used here only to size the candidate list.
			LandeLor.Game.Common.CharacterDatabase database = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.chara;

			// ソートに使用する配列を構築
			List<LandeLor.Game.Common.CharacterData> sortedCharaList = new List<LandeLor.Game.Common.CharacterData>(database.GetDataNum_());
			// The forced character is always taken; any other character is taken only if
			// IsAttendance is true and isApraxiaCondition is false.
			for( int i = 0; i < this.m_charaDataList.Count; ++i )
			{
				LandeLor.Game.Common.CharacterData chara = this.m_charaDataList[ i ];
				
				// 強制出撃キャラ指定がある間は、編成できるキャラ条件に該当しなくても必ず編成に組み込む
				if( this.isExistForceSortieChara && chara.id == this.forceSortieCharaID)
				{
					sortedCharaList.Add( chara );
				}
				// そうでない場合は出席していて、かつ条件に該当しないキャラのみ組み込む
				else if( chara.IsAttendance && !chara.isApraxiaCondition )
				{
					sortedCharaList.Add( chara );
				}
			}

			// ソートタイプによってソート
			sortedCharaList.Sort( (LandeLor.Game.Common.CharacterData x, LandeLor.Game.Common.CharacterData y) =>
				{
					// Sorts in descending order of the chosen total stat by returning y minus x.
					// Example: x HP 120 and y HP 150 give 30, so y comes first; keys outside the
					// four cases compare equal.
					switch( key )
					{
					case LandeLor.Game.Common.DataConst.AutoKey.HP:
						return (int)(y.status.totalHP - x.status.totalHP);

					case LandeLor.Game.Common.DataConst.AutoKey.Attack:
						return (int)(y.status.totalAttack - x.status.totalAttack);

					case LandeLor.Game.Common.DataConst.AutoKey.Defense:
						return (int)(y.status.totalDefense - x.status.totalDefense);

					case LandeLor.Game.Common.DataConst.AutoKey.Evasion:
						return (int)(y.status.totalEvasion - x.status.totalEvasion);
					}

					return 0;
				});
			
			// 強制出撃フラグの立ったキャラが存在していたら #2 に格納できるようにソート位置を変更する
			if (this.isExistForceSortieChara)
			{
				// After the stat sort, the forced character is moved to index 0 so that the table
				// below places it at position 2.
				LandeLor.Game.Common.CharacterData forceSortieChara = null;
				
				for(int i=0; i<sortedCharaList.Count; i++)
				{
					if(sortedCharaList[i].id == this.forceSortieCharaID)
					{
						forceSortieChara = sortedCharaList[i];
						break;
					}
				}

				if(forceSortieChara != null)
				{
					sortedCharaList.Remove(forceSortieChara);
					sortedCharaList.Insert(0, forceSortieChara);
				}
			}

			// 指定されたラインに付け替える
			for( int i = 0; i < teamLine.Length; ++i )
			{
				// Sorted index i goes to position AUTO_TEAM_LINE_POSITION_INDEX_TABLE[i], and
				// missing entries are -1. Example: sorted [A,B,C] gives positions 2=A, 1=B, 3=C,
				// with 0 and 4 empty.
				teamLine[ this.AUTO_TEAM_LINE_POSITION_INDEX_TABLE[ i ] ] = ( i < sortedCharaList.Count ? sortedCharaList[ i ].id : -1 );
			}

			// The leader is position 2, which is where the first sorted character was placed.
			return leaderPos;
		}

		/// <summary>
		/// キャラのフィルターとソートを適用する
		/// </summary>
		/// <param name="_filterKey">フィルタキー</param>
		/// <param name="_sortKey">ソートキー</param>
		/// <param name="_sortOrder">ソート順</param>
		/// <returns></returns>
		protected override IEnumerator Co_ApplyCharaFilterSort( LandeLor.Game.Common.DataConst.FilterKey _filterKey, LandeLor.Game.Common.DataConst.SortKey _sortKey, LandeLor.Game.Common.DataConst.SortOrder _sortOrder)
		{
			// 親クラス
			yield return StartCoroutine(base.Co_ApplyCharaFilterSort(_filterKey, _sortKey, _sortOrder));

			// タッチを禁止する
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(MenuTouchManager.UsageType.Formation, false);

			#region フィルター＆ソート
			// 改めて現在のパラメータでフィルタリングとソートをする
			DataUtility.FilterDataList<LandeLor.Game.Common.CharacterData>(_filterKey, this.m_charaDataList, this.m_appliedCharaDataList);
			// Filtering starts again from the full list, so the new keys replace earlier filtering
			// rather than stacking on it.
			DataUtility.SortDataList<LandeLor.Game.Common.CharacterData>(_sortKey, _sortOrder, this.m_appliedCharaDataList);
			#endregion
			#region リフレッシュ
			// リフレッシュ依頼
			this.frmView.SetFilterSortKey(_filterKey, _sortKey, _sortOrder);
			// Both the full and applied lists are passed before RebuildCharacter, and touch stays
			// disabled until isRefreshing becomes false.
			this.frmView.SetCharacterList(this.m_charaDataList, this.m_appliedCharaDataList);
			this.frmView.RebuildCharacter();

			while (this.frmView.isRefreshing) yield return null;
			#endregion
			#region フィルター＆ソート（終了）
			// タッチを許可する
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(MenuTouchManager.UsageType.Formation, true);
			#endregion
		}

		/// <summary>
		/// キャラID指定でキャラデータを取得します
		/// </summary>
		/// <param name="_id">キャラID</param>
		/// <returns>該当IDのキャラクターデータ</returns>
		protected LandeLor.Game.Common.CharacterData GetCharacterData(int _id)
		{
			// Linear search of the full list; returns the first match, or null if no character has
			// that ID.
			for (int i = 0; i < this.m_charaDataList.Count; ++i)
			{
				if (this.m_charaDataList[i].id == _id)
				{
					return this.m_charaDataList[i];
				}
			}

			return null;
		}

		/// <summary>
		/// 0番目（ace）チームのリーダーキャラクタデータを返します
		/// </summary>
		/// <returns></returns>
		protected LandeLor.Game.Common.CharacterData GetAceTeamLeaderCharacterData()
		{
			// Reads the working m_teamData, not the next copies, and finds the team numbered 0;
			// returns null if there is none.
			for (int i = 0; i < m_teamData.Count; ++i)
			{
				if (m_teamData[i].no == 0)
				{
					var teamData = m_teamData[i];
					// An empty leader slot gives ID -1, and the lookup then returns null unless
					// some character has ID -1.
					return GetCharacterData(teamData.GetCharacterID(teamData.leaderPosition));
				}
			
			}
			return null;
		}


		/// <summary>
		/// キュアン
		/// </summary>
		public void OnClick_CureTeam()
		{
			// The as-cast yields null if the view's current team is not a TeamData, and then
			// nothing happens.
			TeamData teamData = this.frmView.currentTeamData as TeamData;
			if (teamData != null)
			{
				List<int> charaIDs = new List<int>();

				for (int pos = 0; pos < teamData.GetPositionNum(); ++pos)
				{
					int charaID = teamData.GetCharacterID(pos);

					// -1 marks an empty slot and is left out of the cure list.
					if (charaID != -1)
					{
						charaIDs.Add(charaID);
					}
				}

				// Cure is requested only when the team has at least one character.
				if (0 < charaIDs.Count)
				{
					this.OnClick_Cure(charaIDs.ToArray());
				}
			}
		}

		/// <summary>
		/// 「なんか編成チェックしないとマズイよね」ポイントに用いられるメソッドです。
		/// </summary>
		public virtual void OnClick_DecideFormation()
        {
			// 何もしない
        }

		/// <summary>
		/// 編成自動
		/// </summary>
		public void OnClick_Auto()
		{
			// ソート条件ダイアログを開く
			CmnSortListPopupMenu.configStatus.Clear();
			// configStatus is shared static state, so it is cleared before the popup is configured
			// for auto mode.
			CmnSortListPopupMenu.configStatus.useType = CmnSortListPopup.UseType.Auto;
			CmnSortListPopupMenu.configStatus.autoKeys.AddRange(FrmConst.AUTO_KEYS);
			// Pressing OK in the popup leads to OnClick_AutoPopupOK, which fills the current team.
			CmnSortListPopupMenu.configStatus.onClickOk = this.OnClick_AutoPopupOK;
			TransitionRoot.ChangeChildOverTransition(LandeLor.Game.Common.UIAssetManager.Type.CmnSortListPopup, null, true);
		}

		/// <summary>
		/// キャラクタ詳細ボタン
		/// </summary>
		/// <param name="_charaID">キャラID</param>
		protected void OnClick_CharacterDetail(int _charaID)
		{
			// data is null if the ID is not in m_charaDataList, and it is passed on unchanged.
			CharacterData data = GetCharacterData(_charaID);
					
			// ステータスポップアップを開いて、そのあと編成が終了するまではポップアップ外側へのタッチ封じをしておく
			frmView.charaStatusPopup.SetCharacterData(data );
			frmView.charaStatusPopup.Appear();
			// The close handler unregisters itself and then clears the detail selection that
			// SelectCharaDetail(data) sets below.
			frmView.charaStatusPopup.onClickClosed = ()=>
			{
				frmView.charaStatusPopup.onClickClosed = null;
				frmView.SelectCharaDetail( null );
			};
			// 編成画面でのキャラクターのステータスポップアップの開始
			frmView.SelectCharaDetail( data );
		}

		/// <summary>
		/// チーム左矢印
		/// </summary>
		protected void OnClick_TeamLeftArrow()
		{
			// Both team arrows only call OnClick_StatusWindowClose, which has an empty body in
			// this class.
			this.OnClick_StatusWindowClose();
		}

		/// <summary>
		/// チーム右矢印
		/// </summary>
		protected void OnClick_TeamRightArrow()
		{
            this.OnClick_StatusWindowClose();
        }

		/// <summary>
		/// 編成詳細画面閉じる
		/// </summary>
		public void OnClick_StatusWindowClose()
		{
		}

		/// <summary>
		/// 学校に戻る
		/// </summary>
		public virtual void OnClick_ReturnSchool()
		{
		}

		/// <summary>
		/// チーム編集ボタン
		/// </summary>
		/// <param name="_teamIndex">編成するチームのインデックスです。</param>
		public void OnClick_TeamEdit(int _teamIndex)
		{
			// チーム編集画面へ移動
			DyScene.Instance.MenuTransition(LandeLor.Game.Common.UIAssetManager.Type.FormationEditTop, true, new object[] { _teamIndex });
		}

		/// <summary>
		/// チーム解放ボタン
		/// </summary>
		/// <param name="_teamIndex">編成するチームのインデックスです。</param>
		public void OnClick_TeamRelease(int _teamIndex)
		{
			// 管理用リストに編集情報を保存
			if (this.m_teamData != null)
			{
				// Exactly one team, the one whose number equals _teamIndex, gets releaseFlag 1 and
				// every other team gets 0. The same rule is written to m_teamData, to the next
				// copies and to the database teams, while the prev copies keep their flags.
				for (int i = 0; i < this.m_teamData.Count; i++)
				{
					TeamData data = this.m_teamData[i];
					if (_teamIndex == data.no)
					{
						data.releaseFlag = 1;
					}
					else
					{
						data.releaseFlag = 0;
					}
				}
			}
			if (this.m_nextTeamDataList != null)
			{
				// Looks up keys 0 through Count-1 only, so this loop relies on team numbers
				// running contiguously from 0.
				for (int i = 0; i < this.m_nextTeamDataList.Count; i++)
				{
					TeamData data = null;
					if (this.m_nextTeamDataList.TryGetValue(i, out data))
					{
						if (data == null)
						{
							continue;
						}
						if (_teamIndex == data.no)
						{
							// Only the released team is redrawn in the view.
							data.releaseFlag = 1;
							//編成画面のチーム情報変更
							this.frmView.RefreshTeam(data);
						}
						else
						{
							data.releaseFlag = 0;
						}
					}
				}
			}
			//キャラクターデータベースのリストに編集情報を保存
			CharacterDatabase database = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.chara as LandeLor.Game.Common.CharacterDatabase;
			// The as-cast leaves database null on a type mismatch, and the database write is then
			// skipped.
			if (null != database)
			{
				for (int i = 0; i < database.GetTeamDataNum_(); i++)
				{
					TeamData data = database.GetTeamDataByIndex_(i);
					if (_teamIndex == data.no)
					{
						data.releaseFlag = 1;
					}
					else
					{
						data.releaseFlag = 0;
					}
				}
			}
		}

		
		/// <summary>
		/// 編成画面：編成自動オートでOKをタップしたとき
		/// </summary>
		/// <param name="_popup"></param>
		public void OnClick_AutoPopupOK(CmnSortListPopupMenu _popup)
		{
			// ソートキーを取得
			LandeLor.Game.Common.DataConst.AutoKey key = _popup.selectedAutoKey;

			// NONE means no key was picked, and the team is left untouched.
			if( key != LandeLor.Game.Common.DataConst.AutoKey.NONE )
			{
				// 現在のチーム番号のチームデータを取得
				LandeLor.Game.Common.TeamData teamData = null;
				// Only the next copy of the team shown in the view is changed; if that team number
				// has no entry, nothing happens.
				if( m_nextTeamDataList.TryGetValue( this.frmView.currentTeamNo, out teamData ) )
				{
					// チーム編成用の配列一時変数準備→引数に出力用チームラインを指定
					int[] teamLine;

					// キーから5つの編成用リストに入れるキャラを取得してリーダーの位置を取得→チームラインを左右交互に並べ直した組を取得する
					int leaderPosition = GenerateTeamLine( key, out teamLine );

					// リーダーの位置を格納
					teamData.leaderPosition = leaderPosition;

					// 取得した各キャラを次のチームデータに格納
					for( int i = 0; i < teamLine.Length; ++i )
					{
						// All five positions are overwritten, so any earlier lineup is replaced
						// and empty slots become -1.
						teamData.SetCharacterID( i, teamLine[ i ] );
					}

					// リフレッシュする
					this.frmView.RefreshTeam( teamData );
				}
			}
		}

		/// <summary>
		/// Swaps the characters at two positions of one team, after checking the forced-sortie rule
		/// and that the drag data still matches the team.
		/// </summary>
		public void OnCallback_EditTeamToTeam( EditData _editData )
		{
			TeamData editTeamData = null;
			if (!this.m_nextTeamDataList.TryGetValue(_editData.teamNo, out editTeamData))
			{
				return;
			}

			// 強制出撃・キャラ存在による制限チェック
			bool enableEdit = true;
		
			// The forced character may not leave position 2, and no other character may be swapped
			// into position 2 from elsewhere; a blocked swap shows a warning instead.
			if (this.isExistForceSortieChara)
			{
				// 強制出撃キャラはセンターにしか配置できない
				if ((_editData.fromCharaID == this.forceSortieCharaID && _editData.toPos != 2) ||
					(_editData.toCharaID == this.forceSortieCharaID && _editData.fromPos != 2))
				{
					enableEdit = false;
				}
			}
		
			if (enableEdit)
			{
				// If either slot no longer holds the ID recorded in the drag data, the edit is
				// dropped without a message.
				if (editTeamData.GetCharacterID(_editData.fromPos) != _editData.fromCharaID ||
					editTeamData.GetCharacterID(_editData.toPos) != _editData.toCharaID)
				{
					return;
				}

				// After the swap, the leader flag follows the character. Example: leader at 2 and
				// a drag from 0 to 2 swaps them, and the leader becomes 0.
				editTeamData.SetCharacterID(_editData.toPos, _editData.fromCharaID);
				editTeamData.SetCharacterID(_editData.fromPos, _editData.toCharaID);

				if (editTeamData.leaderPosition == _editData.toPos)
				{
					editTeamData.leaderPosition = _editData.fromPos;
				}
				else if (editTeamData.leaderPosition == _editData.fromPos)
				{
					editTeamData.leaderPosition = _editData.toPos;
				}
			
				this.frmView.RefreshTeam(editTeamData);
			}
			else
			{
				// The forced character's first name is inserted into the warning text.
				OpenSystemPopup("common", "formation_warning_team_chara_replace", new string[] { LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.chara.GetFirstName(this.forceSortieCharaID) });
			}
		}

		/// <summary>
		/// Empties one position of a team, keeping at least two characters in it and moving the
		/// leader if the leader was removed.
		/// </summary>
		public void OnCallback_EditTeamToRemove( EditData _editData )
		{
			bool enableApplyTouch = true;

			TeamData editTeamData = null;
			if (!this.m_nextTeamDataList.TryGetValue(_editData.teamNo, out editTeamData))
			{
				return;
			}

			// 強制出撃・キャラ存在による制限チェック
			bool enableEdit = true;

			#region 強制出撃制限チェック
			// The forced character can never be removed.
			if (this.isExistForceSortieChara && _editData.fromCharaID == this.forceSortieCharaID)
			{
				// 強制出撃キャラは編成から外せない
				enableEdit = false;
			}
			#endregion
			
			if (enableEdit)
			{
				// Counts occupied slots and checks that the source position is occupied; isChecked
				// stays false, and nothing happens, if it is empty.
				int charaNum = 0;
				bool isChecked = false;
				for( int pos = 0; pos < editTeamData.GetPositionNum(); ++pos )
				{
					int charaID = editTeamData.GetCharacterID(pos);
					if( charaID != -1 )
					{
						charaNum++;

						if (pos == _editData.fromPos)
						{
							isChecked = true || enableApplyTouch;
						}
					}
				}

				if (isChecked)
				{
					// Refuses when the team has fewer than two characters. Touch is turned off by
					// hand while the popup is open and turned on again in its close handler.
					if (charaNum < 2)//全く0になった時だけでなく1になった時もここに入る
					{
						//スワイプやドラッグしながら外す対応できるように手動でオフ
						LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(MenuTouchManager.UsageType.Formation, false);
						// キャラクターを外すことは出来ませんメッセージ表示
						string message = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage( "common", "formation_warning_team_empty");
						LandeLor.Game.Common.PopupWindow sysPop = GameManager.Instance.systemPopup;
						sysPop.SetupWindowStyle( LandeLor.Game.Common.PopupWindow.WindowType.Body,
							LandeLor.Game.Common.PopupWindow.ButtonType.Single);
						sysPop.SetupButtonText( LandeLor.Game.Common.PopupWindow.ButtonTextType.Yes );
						sysPop.SetupText( string.Empty, message );
						sysPop.onClosed = (()=>{
							sysPop.onClosed = null;
							// タッチを許可する
							LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(MenuTouchManager.UsageType.Formation, true);
							} );
						sysPop.Open();
					}
					else
					{
						// リーダーではない場合の処理は簡単
						bool isLeader = editTeamData.leaderPosition == _editData.fromPos;
						// If the leader was removed, the first occupied position from 0 upward
						// becomes leader. Example: [-1,4,7,-1,9] with the leader at 2 becomes
						// [-1,4,-1,-1,9] with leader 1.
						editTeamData.SetCharacterID(_editData.fromPos, -1);
						if (isLeader)
						{
							// リーダーを外した場合に、最もスタート座標に近い先頭から探す
							editTeamData.leaderPosition = 2;
							for (int pos = 0; pos < editTeamData.GetPositionNum(); ++pos)
							{
								int charaID = editTeamData.GetCharacterID(pos);
								if (0 <= charaID)
								{
									editTeamData.leaderPosition = pos;
									break;
								}
							}
						}
						this.frmView.RefreshTeam(editTeamData);
					}
				}
			}
			else
			{
				OpenSystemPopup("common", "formation_warning_team_chara_remove", new string[] { LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.chara.GetFirstName(this.forceSortieCharaID) });
			}
		}

		/// <summary>
		/// Places a character from the list into a team slot, replacing whatever held it; the
		/// forced character cannot be replaced this way.
		/// </summary>
		public void OnCallback_EditListToTeam(EditData _editData)
		{
			TeamData editTeamData = null;
			if (!this.m_nextTeamDataList.TryGetValue(_editData.teamNo, out editTeamData))
			{
				return;
			}

			// 強制出撃・キャラ存在による制限チェック
			bool enableEdit = true;

			#region 強制出撃制限チェック
			if (this.isExistForceSortieChara && _editData.toCharaID == this.forceSortieCharaID)
			{
				// すでに編成に入っている強制出撃キャラはリストに戻せない
				enableEdit = false;
			}
			#endregion
			
			if (enableEdit)
			{
				// An empty team is detected before placing, so that the first character put in
				// becomes leader.
				bool isNoneChara = true;
				for (int pos = 0; pos < editTeamData.GetPositionNum(); pos++)
				{
					if (0 <= editTeamData.GetCharacterID(pos))
					{
						isNoneChara = false;
						break;
					}
				}
			
				// The slot is set even if it was occupied, and this method does not check whether
				// the same character already sits elsewhere.
				editTeamData.SetCharacterID(_editData.toPos, _editData.fromCharaID);
				if (isNoneChara)
				{
					editTeamData.leaderPosition = _editData.toPos;
				}
				this.frmView.RefreshTeam(editTeamData);
			}
			else
			{
				OpenSystemPopup("common", "formation_warning_team_chara_replace", new string[] { LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.chara.GetFirstName(this.forceSortieCharaID) });
			}
		}

        /// <summary>
        /// Moves the leader flag to another position; when the forced character is in the team,
        /// only its position may become leader.
        /// </summary>
        public void OnCallback_EditLeader( EditData _editData )
        {
			// どのチームをいじっているか
			TeamData editTeamData = null;
			if (!this.m_nextTeamDataList.TryGetValue(_editData.teamNo, out editTeamData))
			{
				return;
			}

			// 強制出撃・キャラ存在による制限チェック
			bool enableEdit = true;
			
			if (this.isExistForceSortieChara)
			{
				// 強制出撃キャラが存在する場合、そのキャラがリーダーになる以外の編集は行えない

				// 強制出撃のキャラクターがどこに配置されているかチェック
				int forceSortieCharaPos = -1;
				for (int pos = 0; pos < editTeamData.GetPositionNum(); pos++)
				{
					if (editTeamData.GetCharacterID(pos) == this.forceSortieCharaID)
					{
						forceSortieCharaPos = pos;
						break;
					}
				}

				// If the forced character is not in this team, forceSortieCharaPos stays -1 and
				// any leader choice is allowed.
				if(0 <= forceSortieCharaPos && _editData.toPos != forceSortieCharaPos)
				{
					// 強制出撃キャラを配置した位置以外のキャラがリーダー指定された場合
					enableEdit = false;
				}
			}

			if (enableEdit)
			{
				// Targeting an empty slot leaves the leader unchanged, but the view is still
				// refreshed.
				if (editTeamData.GetCharacterID(_editData.toPos) != -1)
				{
					// 移動先にキャラが存在していなけら処理を行わない
					editTeamData.leaderPosition = _editData.toPos;
				}
				this.frmView.RefreshTeam(editTeamData);
			}
			else
			{
				// This warning has no placeholder argument, unlike the replace and remove
				// warnings.
				OpenSystemPopup("common", "formation_warning_team_leader_replace");
			}
		}

		/// <summary>
		/// Starting a drag closes the status window through the same empty handler as the arrows.
		/// </summary>
		public void OnCallback_BeginDrag()
        {
			this.OnClick_StatusWindowClose();
        }

		/// <summary>
		/// システムポップアップを開いて閉じた時の処理を登録
		/// </summary>
		/// <param name="_bank">バンク</param>
		/// <param name="_text_id">テキストID</param>
		/// <param name="_textArg">テキストの中で置き換えを行う文字列</param>
		protected void OpenSystemPopup(string _bank, string _text_id, string[] _textArg = null)
		{
			// If the bank is missing, the message stays empty and the popup still opens with no
			// body text.
			string message = string.Empty;
			if (LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.IsExistBank(_bank))
			{
				message = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage(_bank, _text_id);
				if (_textArg != null)
				{
					// Arguments fill the message's {0}, {1} and so on placeholders in array order.
					message = string.Format(message, _textArg);
				}
			}

			PopupWindow sysPop = GameManager.Instance.systemPopup;
			sysPop.SetupWindowStyle(PopupWindow.WindowType.Body,
				PopupWindow.ButtonType.Single);
			sysPop.SetupButtonText(PopupWindow.ButtonTextType.Close);
			sysPop.SetupText(string.Empty, message);
			// The handler clears itself so that the shared system popup does not run it again on a
			// later close.
			sysPop.onClosed = (() =>
			{
				sysPop.onClosed = null;
			});
			sysPop.Open();
		}
		#endregion public
	}
	#endregion

	#region コルーチンメソッド
	/// <summary>
	/// フォーメーション制御部分
	/// </summary>
	public abstract partial class FormationBase : QuestMenuBase
	{
		#region Method
		/// <summary>
		/// 引数の情報をセットします。
		/// </summary>
		/// <param name="_args">引数の情報</param>
		public void SetTransitionArgs(object[] _args)
		{
			// ExecuteStart reads index 1 of these arguments as the player manager override.
			this.TransitionArgs = _args;
		}

		/// <summary>
		/// 開始処理を実行します。
		/// </summary>
		/// <returns>コルーチンオブジェクトを返却します。</returns>
		public System.Collections.IEnumerator PublicExecuteStart()
		{
			// Each Public wrapper only returns the protected coroutine's enumerator; the caller
			// has to run it, for example with StartCoroutine.
			return ExecuteStart();
		}

		/// <summary>
		/// 終了処理を実行します。
		/// </summary>
		/// <returns>コルーチンオブジェクトを返却します。</returns>
		public System.Collections.IEnumerator PublicExecuteEnd()
		{
			return ExecuteEnd();
		}

		/// <summary>
		/// クローズ前の他Transition処理を実行します。
		/// </summary>
		/// <returns>コルーチンオブジェクトを返却します。</returns>
		public System.Collections.IEnumerator PublicExecutePreTransition()
		{
			return ExecutePreTransition();
		}

		/// <summary>
		/// クローズ後の他Transition処理を実行します。
		/// </summary>
		/// <returns>コルーチンオブジェクトを返却します。</returns>
		public System.Collections.IEnumerator PublicExecutePostTransition()
		{
			return ExecutePostTransition();
		}

		/// <summary>
		/// 入場処理を実行します。
		/// </summary>
		/// <returns>コルーチンオブジェクトを返却します。</returns>
		public System.Collections.IEnumerator PublicExecuteEntryTransition()
		{
			return ExecuteEntryTransition();
		}

		/// <summary>
		/// 退場処理を実行します。
		/// </summary>
		/// <returns>コルーチンオブジェクトを返却します。</returns>
		public System.Collections.IEnumerator PublicExecuteExitTransition()
		{
			return ExecuteExitTransition();
		}

		/// <summary>
		/// 表示処理を実行します。
		/// </summary>
		/// <returns>コルーチンオブジェクトを返却します。</returns>
		public System.Collections.IEnumerator PublicExecuteShowTransition()
		{
			return ExecuteShowTransition();
		}

		/// <summary>
		/// 非表示処理を実行します。
		/// </summary>
		/// <returns>コルーチンオブジェクトを返却します。</returns>
		public System.Collections.IEnumerator PublicExecuteHideTransition()
		{
			return ExecuteHideTransition();
		}

		/// <summary>
		/// 再開処理を実行します。
		/// </summary>
		/// <returns>コルーチンオブジェクトを返却します。</returns>
		public System.Collections.IEnumerator PublicExecuteResumeTransition()
		{
			return ExecuteResumeTransition();
		}

		/// <summary>
		/// 一時停止処理を実行します。
		/// </summary>
		/// <returns>コルーチンオブジェクトを返却します。</returns>
		public System.Collections.IEnumerator PublicExecuteStopTransition()
		{
			return ExecuteStopTransition();
		}
		#endregion

		#region classes
		/// <summary>
		/// 編集情報
		/// </summary>
		public class EditData
		{
			/// <summary>
			/// -1 is the unset value; for character IDs it matches the empty-slot marker used by
			/// TeamData.
			/// </summary>
			public int teamNo = -1;
			public int fromPos = -1;
			public int fromCharaID = -1;
			public int toPos = -1;
			public int toCharaID = -1;
		}
		#endregion

		#region Classes
		/// <summary>
		/// ロード情報
		/// </summary>
		public class ModelLoadInfo : DyPlayerManager.CharaLoadInfo
		{
			/// <summary>
			/// インデックス
			/// </summary>
			public int positino;

			/// <summary>
			/// コンストラクタ
			/// </summary>
			public ModelLoadInfo():
				base()
			{
				// positino starts at 0, and base() runs before this body.
				this.positino = 0;
			}
		}
		#endregion
	}
	#endregion
}
