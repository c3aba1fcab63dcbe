/*
 * Shows the outcome of one exploration step and waits for the player's answer.
 * InitializeFromLayout must run first: it collects the seven result sub-layouts, the button map,
 * the single-button label UVs and the empty sound-effect table that AddSe fills. StartView runs a
 * coroutine that does the following in order: it optionally loads an item icon, waits a per-result
 * delay, plays the result layout and its sound effects, and shows buttons. It then polls
 * m_select_button until a SearchResultViewBtn sets it through NotifiedClickButton. After that it
 * plays out, frees the item and passes the chosen button to the callback as an int.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Net;
using Object = UnityEngine.Object;

namespace LandeLor.Game.Dy.EventBig1001
{
	public class SearchResultView : UIObject
	{
		/// <summary>
		/// Delays in seconds, read by co_view_delay; a value of zero or below means no wait.
		/// </summary>
		[Serializable]
		public class jsonSerializeData
		{
			public float DelayTreasure;			/// 宝探索の探索結果待ち時間.
			public float DelayTreasureRare;		/// 宝探索・レアの探索結果待ち時間
			public float DelayEnemyNormal;		/// THE予告演出待ち時間
			public float DelayEnemyBoss;		/// BOSS予告演出待ち時間
			public float DelayEnemyNamako;		/// ナマコ予告演出待ち時間
			public float DelayBonusTime;		/// スペシャルダンス演出待ち時間
			public float DelayNamako;			/// ナマコ遭遇演出待ち時間
			public float DelayCave;				/// 洞窟遭遇演出待ち時間
		};

		[SerializeField]
		private RectTransform	TrfResult1Icon;
		[SerializeField]
		private RectTransform	TrfResult4Icon;
		[SerializeField]
		private RectTransform	TrfResult6Icon;
		[SerializeField]
		private LanbeTix.Gfx.RawImageEx		ImageOneButton;

		[SerializeField]
		public jsonSerializeData			m_SerializeMember;	/// jsonデータ.

		public float DelayTreasure		{ get{ return this.m_SerializeMember.DelayTreasure; } }
		public float DelayTreasureRare	{ get{ return this.m_SerializeMember.DelayTreasureRare; } }
		public float DelayEnemyNormal	{ get{ return this.m_SerializeMember.DelayEnemyNormal; } }
		public float DelayEnemyBoss		{ get{ return this.m_SerializeMember.DelayEnemyBoss; } }
		public float DelayEnemyNamako	{ get{ return this.m_SerializeMember.DelayEnemyNamako; } }
		public float DelayBonusTime		{ get{ return this.m_SerializeMember.DelayBonusTime; } }
		public float DelayNamako		{ get{ return this.m_SerializeMember.DelayNamako; } }
		public float DelayCave			{ get{ return this.m_SerializeMember.DelayCave; } }

		private LanbeTix.Gfx.AbsoluteLayout							m_absLayoutRootSub;
		private List<LanbeTix.Gfx.AbsoluteLayout>						m_absLayoutResults;
		/// <summary>
		/// Written by NotifiedClickButton and polled by co_process_result_view; reset to None at
		/// the start of each button phase.
		/// </summary>
		private AdventureMapView.ButtonType							m_select_button = AdventureMapView.ButtonType.None;
		/// <summary>
		/// Keyed by each child button's m_ButtonType; Dictionary.Add throws if two child buttons
		/// share a type.
		/// </summary>
		private Dictionary<AdventureMapView.ButtonType, SearchResultViewBtn>	m_btns;
		/// <summary>
		/// Index 0 holds the "btn_03_txt_01" label, used for the default single button; index 1
		/// holds "btn_03_txt_02", used for boss and namako encounters.
		/// </summary>
		private List<Rect>											m_uvs_onebtn;

		/// <summary>
		/// Stays null until InitializeFromLayout runs, so AddSe calls made before then are dropped.
		/// </summary>
		private Dictionary<NetExploreExecute.eExploreResult, AdventureMap.resultSeData>	m_dic_result_se;
		/// <summary>
		/// While this is None, sound effects marked for the extra bank are not played.
		/// </summary>
		private DySoundManager.Bank													m_use_sound_bank = DySoundManager.Bank.None;



		/// <summary>
		/// 初期化処理
		/// </summary>
		public override bool InitializeFromLayout( LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan ) {
			base.InitializeFromLayout( layout, uvMan );

			// 必須のアニメを再生する
			m_animInOutAbs = layout.FindViewByExId( "root_1_result_layout_root" ) as LanbeTix.Gfx.AbsoluteLayout;
			m_animInOutAbs.StartAllAnimDefault();

			m_absLayoutRootSub = layout.FindViewByExId( "root_1_result_result" ) as LanbeTix.Gfx.AbsoluteLayout;
			// The order matters: result number n is found at index n-1, so RareTreasure (4) uses
			// "swtbl_result_4" at index 3.
			m_absLayoutResults = new List<LanbeTix.Gfx.AbsoluteLayout>();
			m_absLayoutResults.Add( m_absLayoutRootSub.FindViewByExId("swtbl_result_1") as LanbeTix.Gfx.AbsoluteLayout );
			m_absLayoutResults.Add( m_absLayoutRootSub.FindViewByExId("swtbl_result_2") as LanbeTix.Gfx.AbsoluteLayout );
			m_absLayoutResults.Add( m_absLayoutRootSub.FindViewByExId("swtbl_result_3") as LanbeTix.Gfx.AbsoluteLayout );
			m_absLayoutResults.Add( m_absLayoutRootSub.FindViewByExId("swtbl_result_4") as LanbeTix.Gfx.AbsoluteLayout );
			m_absLayoutResults.Add( m_absLayoutRootSub.FindViewByExId("swtbl_result_5") as LanbeTix.Gfx.AbsoluteLayout );
			m_absLayoutResults.Add( m_absLayoutRootSub.FindViewByExId("swtbl_result_6") as LanbeTix.Gfx.AbsoluteLayout );
			m_absLayoutResults.Add( m_absLayoutRootSub.FindViewByExId("swtbl_result_7") as LanbeTix.Gfx.AbsoluteLayout );

			m_btns = new Dictionary<AdventureMapView.ButtonType, SearchResultViewBtn>();
			// Passing true also finds inactive buttons, so buttons that are hidden at start are
			// still registered.
			SearchResultViewBtn[] btns = GetComponentsInChildren<SearchResultViewBtn>(true);
			for( int i=0; i<btns.Length; i++ ) {
				m_btns.Add( btns[i].m_ButtonType, btns[i] );
				// Gives the button the back-reference it uses to report clicks.
				btns[i].m_parent_view = this;
			}

			m_uvs_onebtn = new List<Rect>();
			Rect rectOk		= LanbeTix.Gfx.LayoutUGUIUtility.MakeUnityUVRect( uvMan.GetUVData("btn_03_txt_01") );
			Rect rectEntry	= LanbeTix.Gfx.LayoutUGUIUtility.MakeUnityUVRect( uvMan.GetUVData("btn_03_txt_02") );
			m_uvs_onebtn.Add( rectOk );
			m_uvs_onebtn.Add( rectEntry );

			m_dic_result_se = new Dictionary<NetExploreExecute.eExploreResult, AdventureMap.resultSeData>();

			return true;
		}

		/// <summary>
		/// 設定.
		/// </summary>
		protected override IEnumerator Co_Setup( GameObject src ) {
			yield return StartCoroutine( base.Co_Setup( src ) );
		}

		/// <summary>
		/// 更新.
		/// </summary>
		public override IEnumerator Co_Restart() {
			// The refresh count is held while waiting for isReady and released only after the
			// default animation restarts.
			AddRefreshCount();
			while( !this.isReady ){
				yield return null;
			}
			m_animInOutAbs.StartAllAnimDefault();
			SubRefreshCount();
			yield return null;
		}

		/// <summary>
		/// 閉じる.
		/// </summary>
		public override IEnumerator Co_Clear() {
			AddRefreshCount();
			SubRefreshCount();
			yield return null;
		}

		/// <summary>
		/// 表示時演出.
		/// </summary>
		protected override IEnumerator Co_AppearMain() {
			AddTransitionCount();
			SubTransitionCount();
			yield return null;
		}

		/// <summary>
		/// メイン.表示1.
		/// </summary>
		protected override IEnumerator Co_AppearSub() {
			AddTransitionCount();
			SubTransitionCount();
			yield return null;
		}

		/// <summary>
		/// 閉じるとき演出.
		/// </summary>
		protected override IEnumerator Co_LeaveMain() {
			AddTransitionCount();
			SubTransitionCount();
			yield return null;
		}

		/// <summary>
		/// 閉じるとき演出.
		/// </summary>
		protected override IEnumerator Co_LeaveSub() {
			AddTransitionCount();
			SubTransitionCount();
			yield return null;
		}

		public void ClearView() {
			m_animInOutAbs.StartAllAnimDefault();
		}

		public void SetSoundExBank( DySoundManager.Bank _bank = DySoundManager.Bank.None ) {
			this.m_use_sound_bank = _bank;
		}

		public void AddSe( NetExploreExecute.eExploreResult _e_result, AdventureMap.resultSeData _se_define ) {
			if( m_dic_result_se == null ) { return; }
			// A second call for the same result replaces the earlier sound definition.
			if( m_dic_result_se.ContainsKey(_e_result) ) {
				m_dic_result_se[_e_result] = _se_define;
			} else {
				m_dic_result_se.Add( _e_result, _se_define );
			}
		}

		/// <summary>
		/// Returns at once. The callback later receives the selected button as an int, or 0 for
		/// results the coroutine does not handle. An item id of -1 means no item icon.
		/// </summary>
		public void StartView( NetExploreExecute.eExploreResult _e_result, UnityEngine.Events.UnityAction<int> _end_callback, int _item_id = -1, int _item_num = 0 ) {
			StartCoroutine( co_process_result_view( _e_result, _end_callback, _item_id, _item_num ) );
		}

		private IEnumerator co_process_result_view( NetExploreExecute.eExploreResult _e_result, UnityEngine.Events.UnityAction<int> _end_callback, int _item_id, int _item_num ) {
			// アイテム存在確認
			RectTransform	targetTrf = null;
			CmnItemItem cmnItem = null;
			// The icon is loaded only for an id of 0 or more while GameManager exists. Its anchor
			// is chosen only for Treasure, RareTreasure and Cave, so other results leave targetTrf
			// null.
			if( _item_id >= 0 && null != GameManager.Instance ) {
				switch( _e_result ) {
				case NetExploreExecute.eExploreResult.Treasure:			targetTrf = TrfResult1Icon;		break;;
				case NetExploreExecute.eExploreResult.RareTreasure:		targetTrf = TrfResult4Icon;		break;
				case NetExploreExecute.eExploreResult.Cave:				targetTrf = TrfResult6Icon;		break;
					
				}

				// 子要素読込
				yield return StartCoroutine( Co_LoadUIObjectPref(UIAssetManager.Type.CmnItemItem, (loadObj) =>
				{
					if( null != loadObj )
					{
						// データ初期化
						cmnItem = loadObj.GetComponent< CmnItemItem >();
						cmnItem.itemID = _item_id;
						cmnItem.itemNum = _item_num;

						// レイアウト配置
						LanbeTix.Gfx.AbsoluteLayout targetParent = layoutRuntime.FindViewBase( targetTrf ) as LanbeTix.Gfx.AbsoluteLayout;
						DyUtility.SetParent(targetTrf.transform, targetParent, cmnItem.transform, false);
					}
				}, true) );
			}

			// ディレイ処理
			yield return StartCoroutine( co_view_delay( _e_result ) );

			// Every button is hidden and made untouchable first; only the buttons chosen for this
			// result are turned back on later.
			m_absLayoutRootSub.StartSiblingAnimGoStop( "go_in", "go_in" );
			foreach( var pair in m_btns ) {
				pair.Value.SetVisible( false );
				pair.Value.SetEnableTouch( false );
			}

			int	iLytResult = 0;
			// Maps each result to its sub-layout number. Only the three item results refresh the
			// icon, after the delay has passed.
			switch( _e_result ) {
			case NetExploreExecute.eExploreResult.Treasure:			iLytResult=1;
				if( null != cmnItem ) {
					cmnItem.UpdateDisplay();
				}
				break;
			case NetExploreExecute.eExploreResult.RareTreasure:		iLytResult=4;
				if( null != cmnItem ) {
					cmnItem.UpdateDisplay();
				}
				break;
			case NetExploreExecute.eExploreResult.BonusTime:		iLytResult=5;			break;
			case NetExploreExecute.eExploreResult.EncountNormal:	iLytResult=2;			break;
			case NetExploreExecute.eExploreResult.EncountBoss:		iLytResult=3;			break;
			case NetExploreExecute.eExploreResult.EncountNamako:	iLytResult=7;			break;
			case NetExploreExecute.eExploreResult.Cave:				iLytResult=6;
				if( null != cmnItem ) {
					cmnItem.UpdateDisplay();
				}
				break;
			// Any other result ends at once with 0, skipping the remaining steps.
			default:												_end_callback.Invoke(0); yield break;
			}

			int		iTblIndex = iLytResult - 1;
			// The sub-layout number also serves as the frame name; for example, Cave plays frame
			// "6" of "swtbl_result_6".
			string	strFrmNo = iLytResult.ToString();
			LanbeTix.Gfx.AbsoluteLayout	resultLayout = m_absLayoutResults[iTblIndex];
			resultLayout.StartSiblingAnimGoStop( strFrmNo, strFrmNo );
			resultLayout.StartAllAnimGoStop( "go_in" );

			// Each sound effect runs in its own coroutine with its own delay. None are awaited, so
			// they overlap the animation waits below.
			if( m_dic_result_se.ContainsKey(_e_result) ) {
				AdventureMap.resultSeData	dat = m_dic_result_se[_e_result];
				if( dat.Enable && null != dat.SeTbl ) {
					for( int i=0; i<dat.SeTbl.Count; ++i ) {
						StartCoroutine( co_play_se( dat.SeTbl[i] ) );
					}
				}
			}


			// 演出終了判定
			string	goinCheckLayoutExid = null;
			// For item results the wait ends when one named child animation stops; other results
			// wait until the whole sub-layout is idle.
			switch( _e_result ) {
			case NetExploreExecute.eExploreResult.Treasure:			goinCheckLayoutExid = "sw_result_01_box_02";		break;
			case NetExploreExecute.eExploreResult.RareTreasure:		goinCheckLayoutExid = "sw_result_04_box_02";		break;
			case NetExploreExecute.eExploreResult.Cave:				goinCheckLayoutExid = "sw_result_06_ef_01";		break;
			}
			LanbeTix.Gfx.AbsoluteLayout	goinCheckLyt = null;
			if( goinCheckLayoutExid != null ) {
				goinCheckLyt = resultLayout.FindViewByExId( goinCheckLayoutExid ) as LanbeTix.Gfx.AbsoluteLayout;
			}
			{
				bool	bEndCheck = false;
				// The check always runs at least once and yields one frame for each pass that
				// finds the animation still playing.
				do{
					if( goinCheckLyt != null ) {
						bEndCheck = goinCheckLyt.IsPlaying();
					} else {
						bEndCheck = resultLayout.IsPlayingAll();
					}
					if( bEndCheck ) { yield return null; }
				}while( bEndCheck );
			}

			m_select_button = AdventureMapView.ButtonType.None;
			{
				switch( _e_result ) {
				// BonusTime needs no click: the selection is preset to Ok and only the "logo_"
				// animation is awaited.
				case NetExploreExecute.eExploreResult.BonusTime:
					m_select_button = AdventureMapView.ButtonType.Ok;
					resultLayout.StartAllAnimGoStop( "logo_" );
					while( resultLayout.IsPlayingAll() ) { yield return null; }
					break;
				default:	// ボタンの出現演出
					{
						resultLayout.StartAllAnimLoop( "logo_" );

						List<SearchResultViewBtn>	activeBtns = new List<SearchResultViewBtn>();

						// EncountNormal offers Battle and RunAway; boss and namako show Ok with
						// the second label; every other result shows Ok with the first label. The
						// indexer throws if no child button has that type.
						switch( _e_result ) {
						case NetExploreExecute.eExploreResult.EncountNormal:
							activeBtns.Add( m_btns[AdventureMapView.ButtonType.Battle] );
							activeBtns.Add( m_btns[AdventureMapView.ButtonType.RunAway] );
							break;
						case NetExploreExecute.eExploreResult.EncountBoss:
						case NetExploreExecute.eExploreResult.EncountNamako:
							this.ImageOneButton.uvRect = m_uvs_onebtn[1];
							activeBtns.Add( m_btns[AdventureMapView.ButtonType.Ok] );
							break;
						default:
							this.ImageOneButton.uvRect = m_uvs_onebtn[0];
							activeBtns.Add( m_btns[AdventureMapView.ButtonType.Ok] );
							break;
						}

						foreach( SearchResultViewBtn btn in activeBtns ) {
							LanbeTix.Gfx.AbsoluteLayout	absBtn = btn.absLyt.Parent as LanbeTix.Gfx.AbsoluteLayout;
							absBtn.StartAnimGoStop( "logo_" );

							// 開始
							btn.SetEnableTouch( true );
							btn.SetVisible( true );
						}

						// Ends only when NotifiedClickButton stores a value other than None.
						while( m_select_button == AdventureMapView.ButtonType.None ) {
							yield return null;
						}

						// ボタン退場
						foreach( SearchResultViewBtn btn in activeBtns ) {
							LanbeTix.Gfx.AbsoluteLayout	absBtn = btn.absLyt.Parent as LanbeTix.Gfx.AbsoluteLayout;
							absBtn.StartAnimOut();
							btn.SetEnableTouch( false );
						}
					}
					break;
				}
			}

			// The item is freed and the callback invoked only after the root result layer's out
			// animation stops.
			m_absLayoutRootSub.StartAllAnimOut();
			{
				bool	bEndCheck = false;
				do{
					bEndCheck = m_absLayoutRootSub.IsPlaying();
					if( bEndCheck ) {
						yield return null;
					}
				}while( bEndCheck );
			}


			// アイテムの解放
			if( null != cmnItem ) {
				yield return StartCoroutine( Co_FreePrefab( UIAssetManager.Type.CmnItemItem, cmnItem.gameObject ) );
			}

			_end_callback.Invoke( (int)m_select_button );
		}

		/// <summary>
		/// 表示ディレイ処理.
		/// </summary>
		private IEnumerator co_view_delay( NetExploreExecute.eExploreResult _e_result ) {
			// Results with no case here keep 0 and show without a wait.
			float	delay = 0.0f;

			switch( _e_result ) {
			case NetExploreExecute.eExploreResult.Treasure:			delay = this.DelayTreasure;			break;
			case NetExploreExecute.eExploreResult.RareTreasure:		delay = this.DelayTreasureRare;		break;
			case NetExploreExecute.eExploreResult.EncountNormal:	delay = this.DelayEnemyNormal;		break;
			case NetExploreExecute.eExploreResult.EncountBoss:		delay = this.DelayEnemyBoss;		break;
			case NetExploreExecute.eExploreResult.EncountNamako:	delay = this.DelayEnemyNamako;		break;
			case NetExploreExecute.eExploreResult.BonusTime:		delay = this.DelayBonusTime;		break;
			case NetExploreExecute.eExploreResult.Cave:				delay = this.DelayCave;				break;
			}

			if( 0.0f < delay ) {
				yield return new WaitForSeconds( delay );
			}
			yield break;
		}


		/// <summary>
		/// Waits PlayDelay first when it is positive. It then plays either a common sound effect or
		/// one from the extra bank set by SetSoundExBank.
		/// </summary>
		private IEnumerator co_play_se( AdventureMap.dataSeDefine _data ) {
			if( _data.PlayDelay > 0.0f ) {
				yield return new WaitForSeconds(_data.PlayDelay);
			}

			if( _data.UseExBank == false ) {
				GameSound.PlaySE( _data.CommonSeID );
			} else {
				if( this.m_use_sound_bank != DySoundManager.Bank.None ) {
					DyScene.Instance.SoundManager.PlayExtraSE( this.m_use_sound_bank, _data.SeID );
				}
			}
		}

		public void NotifiedClickButton( AdventureMapView.ButtonType _type ) {
			// Clicks are ignored until the view is ready and while a transition is playing,
			// leaving the waiting coroutine unchanged.
			if( !this.isReady ) { return; }
			if( this.isPlayTransition ) { return; }
			m_select_button = _type;
		}
	}
}
