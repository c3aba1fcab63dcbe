/*
 * Runs a timed Christmas minigame in which the player either drags a present box onto a sock or
 * stretches the sock until it grabs the present. ExecuteEntryTransition loads the messages, the
 * settings assets and the scheduler script. CoroutineMain then shows the guide and the scene UI
 * and sets m_update to Update_Play. Each frame, Update_Play advances the timer, handles touch and
 * eases the sock's pose. A chosen m_result or a timeout switches to Update_Idle and runs
 * CoroutineResult, then CoroutineFinish and finally Finish. m_touchMode is shared state that also
 * gates the camera button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using UnityEngine;
using LanbeTix;
using static LanbeTix.Math;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;
using LandeLor.Net;

namespace LandeLor.Game.Dy
{
	public class DyActiveChristmas : DyActiveEventBase
	{
		//=========================================================================
		// Private Types
		//=========================================================================
		private enum Result
		{
			None,	// まだ途中
			Present,// プレゼント
			Socks	// 靴下
		}

		private enum TouchMode
		{
			None,	// 操作中ではない
			Present,// プレゼント
			Socks	// 靴下
		}

		//=========================================================================
		// Private Members
		//=========================================================================
		private StringBuilder m_str = new StringBuilder( 32 );
		private DyActiveChristmasSetting m_setting = null;				// 設定
		private DyEventItemManager.eType m_socksType;					// 靴下タイプ
		private ActiveChristmasScene m_scene = null;					// 画面スクリプト
		private ActiveGuideBase m_guide = null;							// 目的案内スクリプト
		private DyActiveChristmas.Result m_result = Result.None;		// リザルト結果
		private bool m_isCameraMode = false;							// カメラモードであるか
		private TouchMode m_touchMode = TouchMode.None;					// タッチモード
		private DyEventItem m_socks = null;								// 靴下アイテムへの参照
		private DyEventItem m_presentBox = null;						// プレゼントアイテムへの参照
		private Vector3 m_screenInv;									// スクリーン座標逆数
		private Vector3 m_presentInitPos;								// プレゼント初期位置
		private Quaternion m_presentInitRot;							// プレゼント初期回転
		private float m_presentZ;										// プレゼントZ値
		private Quaternion m_socksInitRot;								// 靴下初期回転
		private Vector3 m_socksScreenPos;								// 靴下画面座標
		private Vector3 m_socksDownDir;									// 靴下の下方向
		private float m_socksSize;										// 靴下サイズ
		private Quaternion m_socksRotStart;								// 靴下回転開始値
		private Quaternion m_socksRotEnd;								// 靴下回転終了値
		private Vector3 m_socksScaleStart;								// 靴下拡縮開始値
		private Vector3 m_socksScaleEnd;								// 靴下拡縮終了値
		private float m_socksWeight;									// 靴下補間重み
		private float m_socksWeightOfs;									// 靴下補間重みオフセット
		private int m_socksStreachCount;								// 靴下ストレッチカウント
		private bool m_isSocksStreach;									// 靴下ストレッチ中か
		private bool m_isSocksTryGet;									// 靴下取得を試行するか

		//=========================================================================
		// Override Methods
		//=========================================================================
		protected override IEnumerator ExecuteEntryTransition()
		{
			DyEventScheduler es = DyScene.Instance.TalkManager.Scheduler;
			// TransitionArgs[0] must hold a boxed int character ID, or the unboxing cast throws.
			int charaID = (int)this.TransitionArgs[ 0 ];
			DyGroupSetting.GroupState group = new DyGroupSetting.GroupState( charaID );
			this.StartActiveEvent( es, group );

			// 画面、インジゲーター初期化
			GameManager.Instance.fullscreenFader.Fade( 0.0f, 1.0f );
			Singleton< IndicatorController >.Instance.Show();

			// メッセージ
			if( !LanbeTix.Singleton< LanbeTix.MessageManager >.Instance.IsExistBank( "big_event_1051" ) ) {
				SingletonBehaviour< MessageLoader >.Instance.Request( MessageLoader.eSheet.big_event_1051 );
				while( SingletonBehaviour< MessageLoader >.Instance.IsLoading ) {
					yield return null;
				}
			}

			// アクティブイベント開催設定
			OpenEventSettingAssetManager.openEventSettingAssets assets = null;
			SingletonBehaviour< OpenEventSettingAssetManager >.Instance.LoadStart
				( 1051,
				( OpenEventSettingAssetManager.openEventSettingAssets s ) => { assets = s; } );
			// Polls until the LoadStart callback assigns assets. If the callback never fires, the
			// coroutine waits here indefinitely.
			while( assets == null ) {
				yield return null;
			}
			// 設定
			m_setting = assets.GetAssetObject( "DyActiveChristmasSetting" ) as DyActiveChristmasSetting;
			DySchoolXmasSocksSetting socksSetting = assets.GetAssetObject( "DySchoolXmasSocksSetting" ) as DySchoolXmasSocksSetting;
			// The sock item type depends on the group's first member. InitTouch uses it to fetch
			// the sock item, and ConvertItem uses it to replace the generic sock type.
			m_socksType = socksSetting.typeTable[ m_group.Member[ 0 ] ];

			// 画面参照初期化
			m_scene = null;

			// イベント設定
			m_scheduler.Setting( m_group, m_group.CameraTrans, true );
			int eventID = EventID.GetActiveEventID( EventID.ActiveEvent.Christmas, m_group.Member[ 0 ] );
			m_scheduler.Execute( eventID, true, null );
			// Both callbacks are attached before the loading wait, so they are in place before the
			// script runs any result or item conversion.
			m_scheduler.ResultCallback = this.ResultPopup;
			m_scheduler.ItemConvertCallback = this.ConvertItem;
			while( m_scheduler.IsLoading ) {
				yield return null;
			}

			// カメラフィルタを無効にする
			DyScene.Instance.SchoolManager.CameraFilter.SetActive( false );

			// プレイヤー取得
			m_player = DyScene.Instance.PlayerManager.GetPlayerScript( group.Member[ 0 ] );

			Singleton< IndicatorController >.Instance.Hide();

			// 開始
			base.StartCoroutine( this.CoroutineMain() );
		}

		private IEnumerator CoroutineMain()
		{
			// カメラボタンルーチン開始
			this.NextChildTransition( UIAssetManager.Type.CmnMovie, true, null );
			CmnMovie cm = null;
			// The child transition is created asynchronously, so Get is polled once per frame
			// until it returns the CmnMovie instance.
			while( cm == null ) {
				cm = TransitionManager.Get( UIAssetManager.Type.CmnMovie ) as CmnMovie;
				yield return null;
			}
			cm.ResetSetting();

			// スケジューラー待機
			while( m_scheduler.IsExecuting ) {
				yield return null;
			}

			// フキダシ削除
			DyScene.Instance.TalkManager.ClearFukidashi();

			// Runs only after the opening scheduler script has finished executing, so the items
			// InitTouch looks up come from the state the script left behind.
			this.Init();
			m_result = Result.None;

			// 目的案内
			GameObject go = null;
			GameManager.Instance.uiAssetManager.LoadPrefab
				( UIAssetManager.Type.ActiveChristmasGuide,
					( GameObject loadGO ) => {
					go = loadGO;
				} );
			while( go == null ) {
				yield return null;
			}
			m_guide = go.GetComponent< ActiveGuideBase >();
			TransitionManager.SetCanvas( m_guide.gameObject );

			// 画面作成開始
			this.NextChildTransition( UIAssetManager.Type.ActiveChristmasScene, true, null );
			// Same polling pattern as above: waits until the scene UI object exists, then until
			// its own transition ends.
			while( m_scene == null ) {
				m_scene = TransitionManager.Get( UIAssetManager.Type.ActiveChristmasScene ) as ActiveChristmasScene;
				yield return null;
			}
			m_scene.onClickCamera = this.OnClickCamera;
			while( m_scene.IsExecTransition ) {
				yield return null;
			}

			// 目的案内
			m_guide.Display( m_setting.guideDisplaySecond );

			GameManager.Instance.fullscreenFader.Fade( 0.1f, 0.0f );
			// Play updates begin only once m_scene is assigned, so Update_Play can use it without
			// a null check.
			m_update = Update_Play;
		}

		/// <summary>
		/// The order matters: the screen fades out while child transitions clear, then the
		/// scheduler is finished and awaited, and only then does Finish release resources and leave
		/// the event.
		/// </summary>
		private IEnumerator CoroutineFinish()
		{
			// 画面 フェードアウト
			GameManager.Instance.fullscreenFader.Fade( 0.1f, 1.0f );

			yield return this.ClearChildTransition();

			// 画面フェードアウト 完了待ち
			while( GameManager.Instance.fullscreenFader.isFading ) {
				yield return null;
			}

			// 終了処理
			m_scheduler.Finish();

			// スケジューラー待機
			while( m_scheduler.IsFinishing ) {
				yield return null;
			}
			this.Finish();
		}

		//-------------------------------------------------------------------------
		// 各更新
		//-------------------------------------------------------------------------
		private void Update_Play()
		{
			// タッチ操作中でなければカメラボタンが有効になる
			bool isValidCameraControl = this.IsValidCameraControl();
			m_scene.SetEnableCameraButton( isValidCameraControl );

			// A result set by UpdateTouch on the previous frame is handled here, before the timer
			// advances again.
			if( m_result != Result.None ) {
				// リザルトへ移行
				GotoResult();
				// リザルトへ移行したので、こちらでリターン
				return;
			} else {
				// 制限時間更新
				bool isOvertime = this.UpdateTime();

				// タイマー表示
				m_scene.SetTimer( this.GetDisplayTime() );

				// 時間切れ
				if( isOvertime ) {
					// Running out of time counts as the Present outcome, not a separate failure
					// state.
					m_result = Result.Present;// 時間切れは「プレゼント」の結果で終了
					GotoResult();
					return;
				}
			}

			// カメラモードではない場合はタッチ対応
			if( !m_isCameraMode ) {
				// In camera mode touches drive the camera, so the items cannot be grabbed.
				this.UpdateTouch();
			}

			// 靴下回転、拡縮補間更新
			this.UpdateSocksLerp();
		}

		private void GotoResult()
		{
			this.UpdateSwipeSe( false );
			// Switching to Update_Idle stops further Update_Play calls, so GotoResult runs only
			// once per play.
			m_update = Update_Idle;
			base.StartCoroutine( this.CoroutineResult() );
		}

		/// <summary>
		/// Blocks FX touch actions, shows the result UI, fades out, then plays the shared result
		/// script section followed by the outcome-specific one, and ends by starting
		/// CoroutineFinish.
		/// </summary>
		private IEnumerator CoroutineResult()
		{
			// アクションを一時的に使えなくする
			DyScene.Instance.FxManager.Touch.IsBusy = true;

			UIAssetManager.Type resultType;
			if( m_result == Result.Present ) {
				// 「プレゼント」
				resultType = UIAssetManager.Type.ActiveChristmasPresent;
			} else {
				// 「靴下」
				resultType = UIAssetManager.Type.ActiveChristmasPresent;
			}

			// リザルトUI表示
			yield return base.DisplayResultUIAddSE( resultType );

			// 画面フェードアウト後、カメラフィルタを有効に戻す
			GameManager.Instance.fullscreenFader.Fade( 0.1f, 1.0f );
			while( GameManager.Instance.fullscreenFader.isFading ) {
				yield return null;
			}
			DyScene.Instance.SchoolManager.CameraFilter.SetActive( true );

			// スケールを元に戻す
			m_presentBox.transform.localScale = Vector3.one;

			// 台詞再生 結果前共通
			this.NextChildTransition( UIAssetManager.Type.CmnMovie, true, null );
			m_scheduler.ExecuteSectionInMainScript( "RESULT_COMMON" );
			while( m_scheduler.IsExecuting ) {
				yield return null;
			}

			// 台詞再生
			if( m_result == Result.Present ) {
				// 「プレゼント」
				m_scheduler.ExecuteSectionInMainScript( "RESULT00" );
			} else {
				// 「靴下」
				m_scheduler.ExecuteSectionInMainScript( "RESULT01" );
			}

			// スケジューラー待機
			while( m_scheduler.IsExecuting ) {
				yield return null;
			}

			// 終了
			base.StartCoroutine( this.CoroutineFinish() );
		}

		// 初期化
		protected override void Init()
		{
			base.Init();
			m_playTime = 0.0f;
			// The integer maxTime setting is stored as the float time limit, and m_playTime is
			// reset to zero for the new play.
			m_maxTime = m_setting.maxTime;

			// アクションを使えるようにする
			DyScene.Instance.FxManager.Touch.IsBusy = false;

			// タッチ対応初期化
			this.InitTouch();
		}

		// 終了
		protected override void Finish()
		{
			// 目的案内破棄
			if( m_guide != null ) {
				// The guide prefab is loaded in CoroutineMain, so it is freed here only if that
				// load completed.
				GameManager.Instance.uiAssetManager.FreePrefab
					( UIAssetManager.Type.ActiveChristmasGuide,
						m_guide.gameObject );
				m_guide = null;
			}
			base.Finish();
			// Returns to the previous transition and clears the full-screen fade so the screen is
			// visible again.
			DyScene.Instance.PrevTransition( true );
			GameManager.Instance.fullscreenFader.Fade( 0.0f, 0.0f );
		}

		//-------------------------------------------------------------------------
		// イベント管理
		//-------------------------------------------------------------------------
		// カメラを操作可能か
		private bool IsValidCameraControl()
		{
			// タッチ操作中はカメラ操作不可
			if( m_touchMode != TouchMode.None ) {
				return false;
			}
			return true;
		}

		//-------------------------------------------------------------------------
		// 報酬表示
		//-------------------------------------------------------------------------
		private IEnumerator ResultPopup()
		{
			// Registered as the scheduler's ResultCallback. It sends the Result enum as an int
			// (None 0, Present 1, Socks 2), then builds the popup text.
			NetEventActiveResultEvent net = null;
			List< NetGetItemData > itemList = null;
			SchoolDatabase sdb = Database.Instance.school;

			// ネットワーク非同期処理
			net = new NetEventActiveResultEvent( 1051, m_player.CharacterID, ( int )m_result );
			yield return base.StartCoroutine( NetController.Instance.CoroutineRequest( net ) );
			itemList = net.retItemList;

			// メッセージ
			string label = null;
			if( m_result == Result.Present ) {
				label = "active_result_present";
			} else {
				label = "active_result_socks";
			}

			// The result message's first format slot receives the character's first name.
			string message = string.Format
				( LanbeTix.Singleton< LanbeTix.MessageManager >.Instance.GetMessage( "big_event_1051", label ),
					// キャラ名
					Database.Instance.chara.GetFirstName( m_player.CharacterID ) );
			// 結果ポップアップ呼び出し
			yield return this.CallResultPopup( net, itemList,
				( string itemName ) => {
				// When no item name is given, the popup shows only the outcome message. Otherwise
				// a second line with the item name is appended.
				if ( itemName != null ) {
					return message + "\n" + string.Format( LanbeTix.Singleton< LanbeTix.MessageManager >.Instance.GetMessage( "big_event_1051", "active_result_get" ), itemName );
				} else {
					return message;
				}
			} );
		}

		// アイテム変換
		private DyEventItemManager.eType ConvertItem( DyEventItemManager.eType type, int chara )
		{
			// Only the generic christmas_socks_xm type is swapped for the character-specific sock
			// type. Every other type passes through unchanged.
			if( type == DyEventItemManager.eType.christmas_socks_xm ) {
				type = m_socksType;
			}
			return type;
		}


		//-------------------------------------------------------------------------
		// タッチ対応
		//-------------------------------------------------------------------------
		// 初期化
		private void InitTouch()
		{
			m_presentBox = m_scheduler.GetItemDictionary( 65, -1, 0 );// プレゼントボックスアイテム取得
			m_presentBox.SetEnableHit( true );
			m_socks = m_scheduler.GetItemDictionary( ( int )m_socksType, -1, 0 );// 靴下アイテム取得
			m_socks.SetEnableHit( true );

			m_presentBox.transform.localScale = Vector3.one * m_setting.presentBoxScale;	// プレゼントボックスのスケールをセッティングの値に
			m_presentInitPos = m_presentBox.transform.position;								// プレゼントボックス位置記憶
			m_presentInitRot = m_presentBox.transform.rotation;								// プレゼントボックス回転記憶
			// The present's screen-space depth is stored so that dragging keeps the box at the
			// same distance from the camera.
			m_presentZ = Camera.main.WorldToScreenPoint( m_presentInitPos ).z;				// プレゼントボックスのZ記憶
			m_socksInitRot = m_socks.transform.rotation;									// 靴下の回転記憶
			m_socksDownDir = m_socks.transform.TransformDirection( Vector3.down );			// 靴下の下方向記憶
			m_socksScreenPos = Camera.main.WorldToScreenPoint( m_socks.transform.position );// 靴下のオブジェクト座標からスクリーン座標を算出
			// Multiplying by this converts pixels to 0–1 screen units, with z left unchanged. For
			// example, on a 1920×1080 screen, (960, 540) becomes (0.5, 0.5).
			m_screenInv = new Vector3( 1.0f / Screen.width, 1.0f / Screen.height, 1.0f );	// 画面サイズ1.0をオブジェクトに変換するための係数を記憶
			m_socksScreenPos = Vector3.Scale( m_socksScreenPos, m_screenInv );				// 画面サイズ( X, Y ) 1.0 に変換
			MeshRenderer mesh = m_socks.gameObject.GetComponentInChildren< MeshRenderer >();// 靴下のメッシュ取得
			// The world-space height of the sock's mesh is the divisor for the stretch scale in
			// UpdateTouch.
			m_socksSize = mesh.bounds.size.y;												// 靴下のY軸サイズ記憶
			m_socksStreachCount = 0;														// ストレッチカウント初期化
			m_isSocksStreach = false;														// ストレッチ中じゃない
			m_isSocksTryGet = false;														// 取得しない

			this.InitSocksLerp();
		}

		// タッチ操作更新
		private void UpdateTouch()
		{
			DyPlayerManager dy_player = DyScene.Instance.PlayerManager;

			// m_touchInfo is refreshed every frame before any branch reads it.
			dy_player.CheckTouch( ref m_touchInfo );

			// 操作をしていないとき
			if( m_touchMode == TouchMode.None ) {
				// 操作開始
				if( m_touchInfo.IsHitObj ) {
					DyEventItem target = m_touchInfo.hitObj.GetComponent< DyEventItem >();
					if( target != null ) {
						// Any hit DyEventItem that is not the present box enters Socks mode.
						if( target == m_presentBox ) {
							m_touchMode = TouchMode.Present;	// 操作対象はプレゼント
						} else {
							m_touchMode = TouchMode.Socks;		// 操作対象は靴下
						}
						// The present stops taking hits while either item is held, so the hit test
						// can report the sock beneath a dragged present.
						m_presentBox.SetEnableHit( false );
					}
				}
			} else if( m_touchMode == TouchMode.Present ) {	// プレゼントを触っているとき
				// 靴下に当たった
				if( m_touchInfo.IsHitObj ) {
					DyEventItem target = m_touchInfo.hitObj.GetComponent< DyEventItem >();
					// Touching the sock while holding the present ends the game with the Present
					// result.
					if( target == m_socks ) {
						m_result = Result.Present;			// リザルト結果をプレゼントに
					}
				} else if( m_touchInfo.IsTouch == false ) {	// 離したらプレゼントを元の位置に戻す
					m_presentBox.transform.position = m_presentInitPos;
					m_presentBox.transform.rotation = m_presentInitRot;
					m_presentBox.SetEnableHit( true );
					m_touchMode = TouchMode.None;			// プレゼント操作を解除
				} else {										// プレゼントをタッチ位置に移動
					// Converts the touch position to world space at the stored depth, so the
					// present follows the finger.
					Vector3 screenPos = m_touchInfo.touch.nativePosition;
					screenPos.z = m_presentZ;
					screenPos = Camera.main.ScreenToWorldPoint( screenPos );
					m_presentBox.transform.position = screenPos;
				}
			} else if( m_touchMode == TouchMode.Socks ) {	// 靴下を触っているとき
				// 操作終了
				if( m_touchInfo.IsTouch == false ) {
					// A stretch is counted only on release, and only if the scale reached
					// socksStreachScale during that pull. With socksMinCount 2, the first release
					// gives count 1 and no chance. The second and every later counted release arm
					// a capture chance.
					if( m_isSocksStreach ) {
						++m_socksStreachCount;				// ストレッチカウント数を加算する
						m_isSocksTryGet = ( m_socksStreachCount >= m_setting.socksMinCount );
						m_isSocksStreach = false;			// ストレッチは終わった
					}
					// Eases the sock back to its initial rotation at unit scale.
					this.SetSocksLerp( m_socksInitRot, Vector3.one );
					m_presentBox.SetEnableHit( true );
					m_touchMode = TouchMode.None;			// 靴下操作を解除
				} else {									// 引っ張っている
					Vector3 screenPos = m_touchInfo.touch.nativePosition;						// タッチ位置記憶
					Vector3 touchPos = Vector3.Scale( screenPos, m_screenInv );					// 画面タッチ座標記憶
					touchPos -= m_socksScreenPos;												// スクリーン座標のベクトルを算出
					touchPos.z = 0.0f;
					// Normalized drag length chooses the depth. A length of 0 keeps the sock's own
					// depth, and Lerp clamps any length of 1 or more to the near clip plane, so
					// longer pulls aim the point nearer the camera.
					screenPos.z = Mathf.Lerp( m_socksScreenPos.z, Camera.main.nearClipPlane, touchPos.magnitude );	// 長さに応じたZ算出

					// 靴下の回転算出
					screenPos = Camera.main.ScreenToWorldPoint( screenPos );		// ワールド座標に変換
					touchPos = screenPos - m_socks.transform.position;				// 向かう方向を算出
					// The rotation turns the sock's original down axis toward the touch point and
					// is applied on top of the initial rotation below.
					Quaternion rot = Quaternion.FromToRotation( m_socksDownDir, touchPos );			// 靴下の下方向ベクトルからタッチ方向へのクォータニオン算出
					// 靴下のスケール算出
					float scale = touchPos.magnitude / m_socksSize;					// 靴下のスケール算出
					// The sock is never shrunk lengthwise below its rest size.
					scale = Mathf.Max( scale, 1.0f );
					float scaleX = 1.0f;
					// X軸のスケールをY軸のスケールに応じて算出
					if( m_setting.socksScaleConvertRate > 0.0f ) {
						// The sock narrows as it lengthens. With scale 3 and rate 0.5, scaleX =
						// 1/1.5 ≈ 0.67. A rate of 0 or less keeps X at 1.
						scaleX = 1.0f / ( scale * m_setting.socksScaleConvertRate );
					}
					// 靴下にスケールと回転を設定
					this.SetSocksLerp( rot * m_socksInitRot, new Vector3( scaleX, scale, 1.0f ) );

					// ストレッチ中フラグを立てる
					if( scale >= m_setting.socksStreachScale ) {
						m_isSocksStreach = true;
						// プレゼント獲得チャンス
						if( m_isSocksTryGet ) {
							// There is one roll per armed chance. The default socksGetPercent of
							// 25 succeeds about one time in four.
							if( UnityEngine.Random.Range( 0.0f, 100.0f ) < m_setting.socksGetPercent ) {
								screenPos = m_touchInfo.touch.nativePosition;
								screenPos.z = m_presentZ;
								screenPos = Camera.main.ScreenToWorldPoint( screenPos );
								// The caught sock is placed at the touch point at the present's
								// depth and faces the camera.
								rot = Quaternion.LookRotation( Camera.main.transform.position - screenPos );
								m_socks.transform.position = screenPos;
								m_socks.transform.rotation = rot;
								m_socks.transform.localScale = Vector3.one * m_setting.socksGetScale;
								// Cancels any running ease, which would otherwise overwrite the
								// pose just set.
								this.InvalidSocksLerp();
								m_socks.SetEnableHit( false );
								m_touchMode = TouchMode.None;
								m_result = Result.Socks;
								m_presentBox.gameObject.SetActive( false );
							}
							// The chance is used up whether or not the roll succeeds, so another
							// counted release is needed before the next roll.
							m_isSocksTryGet = false;			// プレゼント獲得チャンス終了
						}
					}
				}
			}
		}

		// 靴下回転、拡縮補間初期化
		private void InitSocksLerp()
		{
			m_socksRotStart = m_socksRotEnd = m_socksInitRot;
			m_socksScaleStart = m_socksScaleEnd = Vector3.one;
			m_socksWeight = 1.0f;
			// The weight rises from 0 to 1 over socksLerpSecond. With the default 0.3, the rate is
			// about 3.33 per second.
			m_socksWeightOfs = 1.0f / m_setting.socksLerpSecond;
		}

		// 靴下回転、拡縮補間更新
		private void UpdateSocksLerp()
		{
			// 補間
			if( m_socksWeight < 1.0f ) {
				m_socksWeight += m_socksWeightOfs * TimeWrapper.deltaTime;
				// OutExpo easing makes the sock snap most of the way toward its target early, then
				// settle.
				float t = Tween.Evaluate( Tween.EasingFunc.OutExpo, 0.0f, 1.0f, m_socksWeight );
				m_socks.transform.rotation = Quaternion.Lerp( m_socksRotStart, m_socksRotEnd, t );
				m_socks.transform.localScale = Vector3.Lerp( m_socksScaleStart, m_socksScaleEnd, t );
			}
		}

		// 靴下回転、スケール設定
		private void SetSocksLerp( Quaternion rot, Vector3 scale )
		{
			// Each new target starts from the sock's current pose, so retargeting in the middle of
			// an ease does not jump.
			m_socksRotStart = m_socks.transform.rotation;
			m_socksScaleStart = m_socks.transform.localScale;
			m_socksRotEnd = rot;
			m_socksScaleEnd = scale;
			m_socksWeight = 0.0f;
		}

		// 靴下回転、拡縮補間無効化
		private void InvalidSocksLerp()
		{
			m_socksWeight = 1.0f;
		}

		//-------------------------------------------------------------------------
		// コールバック
		//-------------------------------------------------------------------------
		// カメラボタンが押されたときに呼び出される
		private bool OnClickCamera()
		{
			// While an item is held, pressing the camera button always leaves camera mode off
			// instead of toggling it.
			if( this.IsValidCameraControl() == false ) {
				m_isCameraMode = false;
			} else {
				// フラグ反転
				m_isCameraMode = !m_isCameraMode;
			}

			// カメラ操作
			DyCameraControl camera = DyScene.Instance.CameraControl;
			if( m_isCameraMode ) {
				// カメラ操作を有効にする
				m_scheduler.ExecuteSectionInMainScript( "CAMERA_ON" );
			} else {
				// カメラ操作を無効にする
				m_scheduler.ExecuteSectionInMainScript( "CAMERA_OFF" );
			}

			// The returned value is the new camera-mode state.
			return m_isCameraMode;
		}
	}
}
