/*
 * Picks and swaps the menu background for the menu being entered. Setup runs co_setup, which waits
 * for a lock shared by every MenuBG instance and maps the menu to a BGType; a reservation from
 * ReserveNextBG overrides that once. It then resolves the type to a UI asset and loads it through
 * TransitionManager only when the asset differs from the one shown. The old background is removed
 * after the new one has loaded, and the new one is parented under this object and plays its
 * in-animation if it is a MenuBGAnimIn. The smaller classes below drive a background layout's
 * animations, set a background image, and create or delete the Back transition.
 */
using UnityEngine;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	public class MenuBG : TransitionRoot 
	{
		/// <summary>
		/// None removes the background, Keep leaves it as it is, ExtBG is resolved per menu by
		/// getExtBGAsset, and the other values map to one asset each in GetBGAssetID.
		/// </summary>
		public enum BGType
		{
			None = 0,
			Keep,
			MenuBG_01,
			MenuBG_02,
			MenuBG_03,
			MenuBG_04,
			ShopBG,
			ShopPTBG,
			BattleBG,
			CharaQuestBG,
			ExtBG
		}

		[SerializeField] private System.Collections.Generic.List<GameObject> m_prefBGList;

		public UIAssetManager.Type bgAssetID { get { return m_bgAssetID; } }
		/// <summary>
		/// Back marks that no background is loaded; Remove restores it, and co_setup compares
		/// against this field to skip reloading the asset already shown.
		/// </summary>
		private UIAssetManager.Type m_bgAssetID = UIAssetManager.Type.Back;

		private MenuBG.BGType	m_bgType;

		/// <summary>
		/// None means nothing is reserved; co_setup consumes any other value once.
		/// </summary>
		private MenuBG.BGType	m_reserveNextBG;

		private GameObject		m_goBG;
		public GameObject		goBG { get { return m_goBG; } }

		/// <summary>
		/// Static, so one lock is shared by all instances: it is 1 while some co_setup runs and 0
		/// otherwise. m_ownSync records that this instance took it, so OnDisable releases the lock
		/// only for its owner and waiting instances can go on.
		/// </summary>
		private static int		syncCnt = 0;
		private bool			m_ownSync = false;
		public bool isExecSetup { get { return 0 < syncCnt; } }

		#region Show/Hide
		public bool isShow
		{
			// Reports false whenever no background object is held.
			get { return (null != m_goBG) ? m_goBG.activeSelf : false; }
			set { if (null != m_goBG) m_goBG.SetActive(value); }
		}
		#endregion

		protected override void Awake()
		{
			base.Awake();
		}

		protected override void OnEnable()
		{
			// Registers with DyScene on enable; OnDisable undoes it.
			if(DyScene.Instance != null) DyScene.Instance.MenuBG = this;
		}
		protected override void OnDisable()
		{
			// Releases the shared lock if this instance holds it. It then clears the registration
			// and sets m_bgType to None, so the next setup treats any real type as a change.
			if (m_ownSync) { syncCnt = 0; m_ownSync = false; }
			Reset();
			if(DyScene.Instance != null) DyScene.Instance.MenuBG = null;
			m_bgType = BGType.None;
		}
		private void OnDestroy()
		{
			Remove();
		}

		public void Setup(UIAssetManager.Type toMenu)
		{
			StartCoroutine(co_setup(toMenu));
		}

		private System.Collections.IEnumerator co_setup(UIAssetManager.Type toMenu)
		{
			while (syncCnt != 0)yield return null;
			// No yield separates the wait above from taking the lock here, so two coroutines on
			// Unity's main thread cannot both get through.
			syncCnt = 1;
			m_ownSync = true;

			//今どのBGを表示すべきか判定
			BGType nextBG = GetMenuBGType(toMenu);

			//予約済みBGタイプ指示を反映
			if (BGType.None != m_reserveNextBG)
			{
				// The reservation wins over the menu's own type and is cleared at once, so it
				// holds for this setup only.
				nextBG = m_reserveNextBG;
				ClearReserveNextBG();
			}

			//変化チェック
			if (nextBG != m_bgType || BGType.ExtBG == nextBG)
			{
				// ExtBG gets past the enclosing check even when the type is unchanged, since two
				// menus of that type can need different assets, for example EvBig1021RootMenu and
				// EvBig1071RootMenu.
				if (BGType.Keep == nextBG)
				{
					//条件により、BGは前のまま
				}
				else if (BGType.None == nextBG)
				{
					//BGを削除
					Remove();
				}
				else
				{
					// Background00 is only a starting value; both branches below overwrite it.
					UIAssetManager.Type nextBgAssetID = UIAssetManager.Type.Background00;
					if (BGType.ExtBG != nextBG)
					{
						nextBgAssetID = this.GetBGAssetID(nextBG);
					}
					else
					{
						nextBgAssetID = getExtBGAsset(toMenu);
					}
					// Equal assets skip the load entirely. Moving from EvBig1051RootMenu to
					// EvBig1051MemberSelectMenu resolves both to EvBig1051CommonBG, so nothing
					// reloads and m_bgType is left as it was.
					if (nextBgAssetID != m_bgAssetID)
					{
						TransitionRoot loadTR = null;
						// Create reports the loaded root through the callback; the loop below
						// polls loadTR until it is set.
						TransitionManager.Create(nextBgAssetID, delegate (TransitionRoot tr)
						{
							loadTR = tr;
						});

						//BGロードが完了するまで待機
						while (null == loadTR) yield return null;

						//BGの表示準備開始
						Remove();

						// Remove, just above, deletes the old background only after the new one
						// has loaded, so the old one stays on screen meanwhile. The fields are set
						// after it because Remove resets them to Back and None.
						m_bgType		= nextBG;
						m_goBG			= loadTR.gameObject;
						m_bgAssetID		= nextBgAssetID;
						DyUtility.SetParent(this.transform, m_goBG.transform, false);

						//BGを表示
						if (null != m_goBG)
						{
							// Only roots built on MenuBGAnimIn get an in-animation; others simply
							// appear.
							if(loadTR is MenuBGAnimIn)
							{
								MenuBGAnimIn trAnim = loadTR as MenuBGAnimIn;
								trAnim.StartAnimIn();
							}
						}
					}
				}
			}
			// After Keep this repeats the current state; after None, Remove has cleared m_goBG, so
			// the setter does nothing.
			this.isShow = (BGType.None != m_bgType);

			// Released at the end of every path, including Keep and unchanged types.
			syncCnt = 0;
			m_ownSync = false;
		}

		public void Remove()
		{
			if (null != m_goBG)
			{
				MenuBGAnimIn trAnim = m_goBG.GetComponent<MenuBGAnimIn>();
				if(null != trAnim)
				{
					trAnim.StartDefault();	//Animを初期状態に戻す
				}

				//描画要素の削除
				TransitionManager.Delete(m_bgAssetID);

				// Resetting to Back and None lets the next setup load any asset, including the one
				// just removed.
				m_bgAssetID		= UIAssetManager.Type.Back;
				m_bgType		= BGType.None;
				m_goBG			= null;
			}
		}

		/// <summary>
		/// 表示する背景を決定する
		/// </summary>
		private UIAssetManager.Type GetBGAssetID(MenuBG.BGType bgType)
		{
			// None, Keep, ExtBG and any other unlisted type fall through to Background00.
			switch (bgType)
			{			
				case MenuBG.BGType.MenuBG_01:							return UIAssetManager.Type.Background01;
				case MenuBG.BGType.MenuBG_02:							return UIAssetManager.Type.Background02;
				case MenuBG.BGType.MenuBG_03:							return UIAssetManager.Type.Background03;
				case MenuBG.BGType.MenuBG_04:							return UIAssetManager.Type.Background04;

				case MenuBG.BGType.ShopBG:								return UIAssetManager.Type.BackgroundShop;
				case MenuBG.BGType.ShopPTBG:                            return UIAssetManager.Type.BackgroundShopPt;

				case MenuBG.BGType.BattleBG:							return UIAssetManager.Type.BattleBackground;
				case MenuBG.BGType.CharaQuestBG:						return UIAssetManager.Type.CharaQuestBackGround;
			}
			return UIAssetManager.Type.Background00;
		}

		/// <summary>
		/// Groups menus by background. None removes it, for example on PvpBattle, while the three
		/// PVP setup screens share BattleBG with stage and quest selection.
		/// </summary>
		private MenuBG.BGType GetMenuBGType(UIAssetManager.Type menu)
		{
			switch (menu)
			{
				case UIAssetManager.Type.Title:					//タイトル（ムービー再生前）
				case UIAssetManager.Type.Home:					//ホーム
				case UIAssetManager.Type.Result:		        //戦闘結果画面（ｸﾘｱ）
				case UIAssetManager.Type.Salary:				//給与受取
				case UIAssetManager.Type.SalaryDirection:		//給与受取演出
				case UIAssetManager.Type.SalaryConfirm:			//給与受取：確認画面
				case UIAssetManager.Type.SalaryDetail:			//給与受取：詳細

				case UIAssetManager.Type.EvBig1071ActivityMenu:	//バレンタイン（集会所）
				case UIAssetManager.Type.EvCmnApBattleMenu:		//体力回復アイテム使用
				case UIAssetManager.Type.EvBig1051BossMenu:		//育成イベント(ポイント指定版・ボス戦)
				case UIAssetManager.Type.EvBig1051WalkingMenu:	//育成イベント(ポイント指定版・歩数)
				case UIAssetManager.Type.EvPic3003RootMenu:		//1003 D4DJ コラボゲーム風ミニゲーム
				case UIAssetManager.Type.EvPic3004RootMenu:		//1004 スクロールWifeゲーム
				case UIAssetManager.Type.EvBig1081WalkingMenu:	//1081 孫ポイント指定版 歩数
				case UIAssetManager.Type.GachaTop:				//ガチャトップ
				case UIAssetManager.Type.GachaResult:			//ガチャ演出&結果
				case UIAssetManager.Type.EventBigDetail:		//イベント詳細
				case UIAssetManager.Type.EvPic3002RootMenu:		//1002 BINGOゲーム
				case UIAssetManager.Type.EvPic3005RootMenu:		//1005 ローグライクゲーム
				case UIAssetManager.Type.EvBig1101ActivityMenu:	//1101　花嫁活動報告
				case UIAssetManager.Type.EvBig1121WalkingMenu:	//1121　メッセージアドベンチャー・歩数確認
				case UIAssetManager.Type.EvBig1141WalkingMenu:	//1141　生徒網羅型・歩数確認
				case UIAssetManager.Type.EvBig1161WalkingMenu:	//1161　大人の陣取り合戦・歩数確認
					return BGType.None;

				case UIAssetManager.Type.Student:							//生徒編成
				case UIAssetManager.Type.StudentCharacterSelect:			//生徒編成：育成対象選択
				case UIAssetManager.Type.CrystalChange:						//限界突破根性注入
				case UIAssetManager.Type.EquipChange:						//装備変更画面
				case UIAssetManager.Type.ClotheChange:						// 応援着せ替え
				case UIAssetManager.Type.MemberList:						//編成済み生徒リスト画面
				case UIAssetManager.Type.MemberConfirm:						//編成選択の生徒情報確認
				case UIAssetManager.Type.MemberComment:						//パーティで動かす生徒のコメント画面
				case UIAssetManager.Type.Album:								//図鑑
				case UIAssetManager.Type.AlbumList:							//図鑑リスト
				case UIAssetManager.Type.AlbumEpisode:						//図鑑エピソード
				case UIAssetManager.Type.AlbumResult:						//図鑑解放演出
					return BGType.MenuBG_01;

				case UIAssetManager.Type.StrategySelect:					//攻略選択画面
				case UIAssetManager.Type.Enhance:                           //強化
				case UIAssetManager.Type.EnhanceSelect:                     //強化選択
				case UIAssetManager.Type.EnhanceConfirm:                    //強化確認
				case UIAssetManager.Type.EnhanceResult:                     //強化結果
				case UIAssetManager.Type.Formation2:                        //編集
					return BGType.MenuBG_02;

				case UIAssetManager.Type.TrainingRoot:						// 育成
				case UIAssetManager.Type.TrainingCharacterSelect:			// 育成対象生徒選択
				case UIAssetManager.Type.TrainingSelect:					// 育成メニュー選択
				case UIAssetManager.Type.TrainingSupportSelect:				// サポーター生徒選択
				case UIAssetManager.Type.TrainingResult:					// 育成演出
					return BGType.MenuBG_03;

				case UIAssetManager.Type.ItemList:							// アイテムボックス
				case UIAssetManager.Type.PresentBox:                        //プレゼントボックス
				case UIAssetManager.Type.Friend:							//フレンド
				case UIAssetManager.Type.Invite:							//招待コード
				case UIAssetManager.Type.UserProfile:						//ユーザープロフィール
				case UIAssetManager.Type.Config:							//環境設定
				case UIAssetManager.Type.CheerComment:						//挨拶
				case UIAssetManager.Type.TermsList:
				case UIAssetManager.Type.TermsInfoWindow:
				case UIAssetManager.Type.Entry:								//ゲーム中の閲覧はここ
				case UIAssetManager.Type.Playback:							//再生：戦闘後に移動する画面
					return BGType.MenuBG_04;

				//バトル用背景
				case UIAssetManager.Type.StageSelect:						// メインエリア
				case UIAssetManager.Type.Formation:                         // 出撃キャラ選択
				case UIAssetManager.Type.QuestSelect:                       // クエスト選択
				case UIAssetManager.Type.FriendSelect:                      //フレンド選択
				case UIAssetManager.Type.EvBig1001AreaSelect:               //イベントマップ選択画面
				case UIAssetManager.Type.EvBig1001AdventureMap:             //冒険マップ
				case UIAssetManager.Type.EvBig1011Select:                   //ダンジョン選択画面
				case UIAssetManager.Type.EvBig1011AreaSelect:               //ダンジョン挑戦確認
					return BGType.BattleBG;
					
				case UIAssetManager.Type.Shop:								//ショップ（通常課金）
				case UIAssetManager.Type.ShopMC:							//ショップMC
				case UIAssetManager.Type.ShopMCConfirmAge:					//年齢確認
					return BGType.ShopBG;

				case UIAssetManager.Type.ShopPtExchange:					//玉交換トップ
				case UIAssetManager.Type.ShopPtTop:						    //玉ショップトップ
					return BGType.ShopPTBG;

				case UIAssetManager.Type.ChrQstSelect:						//キャラクエスト選択
				case UIAssetManager.Type.ChrQstStageSelect:					//キャラクエスト突入可能画面
					return BGType.CharaQuestBG;

				//背景が固定出来ないもの
				case UIAssetManager.Type.EvCmnActivityMemSelectMenu:		//共通イベント：活動作戦選択
				case UIAssetManager.Type.EvBig1071RootMenu:					//1100:バレンタイン
				case UIAssetManager.Type.EvBig1051RootMenu:					//1050:育成イベント(ポイント指定版・COCOBASツアー)
				case UIAssetManager.Type.EvBig1051StageMenu:				//育成イベント(ポイント指定版・ステージメニュー)
				case UIAssetManager.Type.EvBig1051MemberSelectMenu:			//育成イベント(ポイント指定版・メンバー選択)
				case UIAssetManager.Type.EvBig1051StageGrpMenu:				//育成イベント(ポイント指定版・グループ単位表示)
				case UIAssetManager.Type.EvBig1081RootMenu:					//1081孫イベント
				case UIAssetManager.Type.EvBig1021RootMenu:					//1021:育成イベント(クエスト指定版)
				case UIAssetManager.Type.EvBig1041RootMenu:					//1041:育成イベント(学年対抗)
				case UIAssetManager.Type.EvBig1101RootMenu:					//1101　花嫁活動報告
				case UIAssetManager.Type.EvBig1121RootMenu:					//1121　メッセージアドベンチャー
				case UIAssetManager.Type.EvBig1141RootMenu:					//1141　生徒網羅型
				case UIAssetManager.Type.EvBig1161RootMenu:					//1161　大人の陣取り合戦
					return BGType.ExtBG;

				case UIAssetManager.Type.PvpFormation:						//PVP出撃メンバー確認
				case UIAssetManager.Type.PvpMatching:						//PVPマッチング
				case UIAssetManager.Type.PvpResult:							//PVP戦闘結果
					return MenuBG.BGType.BattleBG;

				case UIAssetManager.Type.PvpLockerRoom:						//PVPロッカールーム
				case UIAssetManager.Type.PvpBattleSelect:					//PVP対戦相手選択
				case UIAssetManager.Type.PvpBattle:							//PVP映像再生
					return MenuBG.BGType.None;	//PVPで背景を表示したくないので、BGを削除可能にしておく

			}
			return MenuBG.BGType.Keep;	//何も指定されていない場合、条件により、背景は前のままにする
		}

		private UIAssetManager.Type getExtBGAsset(UIAssetManager.Type _to)
		{
			// Each event root maps to its own common background; EvBig1051 uses a second one for
			// its stage menus.
			switch (_to)
			{
				case UIAssetManager.Type.EvBig1021RootMenu:			return UIAssetManager.Type.EvBig1021CommonBG;
				case UIAssetManager.Type.EvBig1041RootMenu:			return UIAssetManager.Type.EvBig1041CommonBG;
				case UIAssetManager.Type.EvBig1051RootMenu:			
				case UIAssetManager.Type.EvBig1051MemberSelectMenu:	return UIAssetManager.Type.EvBig1051CommonBG;
				case UIAssetManager.Type.EvBig1051StageMenu:
				case UIAssetManager.Type.EvBig1051StageGrpMenu:		return UIAssetManager.Type.EvBig1051CommonBG2;
				case UIAssetManager.Type.EvBig1071RootMenu:			return UIAssetManager.Type.EvBig1071CommonBG;
				case UIAssetManager.Type.EvBig1081RootMenu:			return UIAssetManager.Type.EvBig1081CommonBG;
				case UIAssetManager.Type.EvBig1101RootMenu:			return UIAssetManager.Type.EvBig1101CommonBG;
				case UIAssetManager.Type.EvBig1121RootMenu:			return UIAssetManager.Type.EvBig1121CommonBG;
				case UIAssetManager.Type.EvBig1141RootMenu:			return UIAssetManager.Type.EvBig1141CommonBG;
				case UIAssetManager.Type.EvBig1161RootMenu:			return UIAssetManager.Type.EvBig1161CommonBG;
				case UIAssetManager.Type.EvCmnActivityMemSelectMenu:
					LandeLor.Game.Common.SchoolDatabase db = LandeLor.Game.Common.Database.Instance.school;
					// The activity member-select menu borrows the background of the joined event.
					// EventID 1101 gives EvBig1101CommonBG, while an unlisted ID such as 1051, or
					// no joined event, gives Background00.
					if (null != db.joinOpenEventData && 0 < db.joinOpenEventData.EventID)
					{
						switch (db.joinOpenEventData.EventID)
						{
							case 1071:	return UIAssetManager.Type.EvBig1071CommonBG;
							case 1081:	return UIAssetManager.Type.EvBig1081CommonBG;
							case 1101:	return UIAssetManager.Type.EvBig1101CommonBG;
							case 1121:	return UIAssetManager.Type.EvBig1121CommonBG;
							case 1141:	return UIAssetManager.Type.EvBig1141CommonBG;
							case 1161:	return UIAssetManager.Type.EvBig1161CommonBG;
						}
					}
					return UIAssetManager.Type.Background00;
			}
			return UIAssetManager.Type.Background00;
		}


		/// <summary>
		/// BGを強制的に遷移させる。次回のSetupのみ有効扱い。
		/// </summary>
		public void ReserveNextBG(BGType _next)
		{
			// Reserving None is the same as clearing, since co_setup ignores a None reservation,
			// so removal cannot be forced this way.
			m_reserveNextBG = _next;
		}
		public void ClearReserveNextBG()
		{
			m_reserveNextBG = BGType.None;
		}

		#region TransitionRootの拡張
		public override void PreDelete()
		{
			// Removes the loaded background as part of this root's pre-delete step.
			this.Remove();
		}
		#endregion	
	}

	/// <summary>
	/// Keeps the root of the layout it is built from; StartAnimIn and StartDefault do nothing until
	/// InitializeFromLayout has run.
	/// </summary>
	public class MenuBGAnimIn : TransitionRoot, LanbeTix.Gfx.ILayoutUGUIPaste
	{
		private LanbeTix.Gfx.AbsoluteLayout m_lytRoot;

		public bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
		{
			m_lytRoot = layout.Root;
			return true;
		}
		public void StartAnimIn()
		{
			if(null != m_lytRoot)
			{
				m_lytRoot.StartAllAnimIn();
			}
		}
		public void StartDefault()
		{
			if (null != m_lytRoot)
			{
				m_lytRoot.StartAllAnimDefault();
			}
		}
	}

	/// <summary>
	/// Shows the MenuBg texture with the given id through m_loadImg, or removes and hides it; both
	/// do nothing without an image assigned.
	/// </summary>
	public class MenuBGComp : LanbeTix.Gfx.LayoutUGUIScriptBase
	{
		[SerializeField] private LoadImageIcon	m_loadImg;

		public void SetImage(int _id)
		{
			if(null != m_loadImg)
			{
				m_loadImg.SetImage(LandeLor.Game.Common.TextureLoader.TextureType.MenuBg, _id);
				m_loadImg.isVisible = true;
			}
		}
		public void ClearImage()
		{
			if(null != m_loadImg)
			{
				m_loadImg.RemoveImage();
				m_loadImg.isVisible = false;
			}
		}
	}

	/// <summary>
	/// Setup creates the Back transition only when none exists and then puts it on the canvas;
	/// Remove deletes it only when one exists, so repeated calls of either do no more than the
	/// first.
	/// </summary>
	public class MenuBGSetter : LanbeTix.Gfx.LayoutUGUIScriptBase
	{
		//--------------------------------
		/// <summary>
		/// BGを構築し、各層を追加する
		/// </summary>
		public void Setup()
		{
			if (null != TransitionManager.Get(UIAssetManager.Type.Back))
			{
				return;
			}

			TransitionManager.Create(UIAssetManager.Type.Back, delegate (TransitionRoot tr)
			{
				if (null != tr)
				{
					TransitionManager.SetCanvas(tr.gameObject);
				}
			});
		}
		/// <summary>
		/// BGの削除要求
		/// </summary>
		public void Remove()
		{
			if (null == TransitionManager.Get(UIAssetManager.Type.Back))
			{
				return;
			}

			TransitionManager.Delete(UIAssetManager.Type.Back);
		}
	}

	public class MenuBGSpript : TransitionRoot
	{
	}
}
