/*
 * Runs the spa event as a chain of Unity coroutines. The entry transition builds the member group
 * from one character id, loads texts, setting assets and the guide prefab, starts the scheduler's
 * event script, then picks a single-member or multi-member loop by group size. The single loop
 * interrupts the script when the camera rolls too far; the multi loop moves the camera one step
 * per button press toward an end point, and using up every step leads to a failure ending. The
 * button callbacks and ResultPopup set the shared flags that the loops poll, and both endings go
 * through the scheduler's Finish and then this class's Finish.
 */
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;
using LandeLor.Net;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// アクティブイベント スパ.
	/// </summary>
	public class DyActiveSpa : DyActiveEventBase
	{
		/// <summary>
		/// 汎用ボタンScene
		/// </summary>
		private ActiveSpaButtonMain m_scene = null;

		/// <summary>
		/// ガイドっPrefab
		/// </summary>
		private ActiveSpaGuide m_guide = null;

		/// <summary>
		/// 個別設定！
		/// </summary>
		private DyActiveSpaSetting	m_setting = null;

		/// <summary>
		/// スキップフラグ
		/// </summary>
		private bool m_isSkiped = false;

		/// <summary>
		/// リザルトフラグ
		/// </summary>
		private bool m_isCallResult = false;

		/// <summary>
		/// カメラ操作回数
		/// </summary>
		private int m_moveCount = 0;

		/// <summary>
		/// 進行情報
		/// </summary>
		private DyEventScheduler.ProgressInfo m_progressInfo = new DyEventScheduler.ProgressInfo();

		/// <summary>
		/// イベントINDEX
		/// </summary>
		private int m_bigEventID = 0;

		/// <summary>
		/// 参加人数が1人フラグ
		/// </summary>
		private bool m_isSingle = false;

		/// <summary>
		/// 横移動フラグ
		/// </summary>
		private bool m_isCameraMove = false;

		/// <summary>
		/// キャラ上限
		/// </summary>
		private const int CHARA_MAX = 3;

		protected override IEnumerator ExecuteEntryTransition()
		{
			DyEventScheduler es = DyScene.Instance.TalkManager.Scheduler;
			DyGroupSetting.GroupState group = new DyGroupSetting.GroupState();
			// TransitionArgs[0] must hold a boxed int character id; the cast fails on any other
			// type.
			group.Member = DyActiveSpa.SelectCharacter( (int)TransitionArgs[ 0 ] );

			// From here on the code works with m_group and m_scheduler instead of the locals.
			StartActiveEvent( es, group );

			SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;
			// The id stays 1111 unless the current home big event is 1041; it picks the setting
			// assets and is sent with the result request.
			m_bigEventID = 1111;
			if( sdb.currentHomeBigEventData != null && sdb.currentHomeBigEventData.eventID == 1041 )
			{
				m_bigEventID = 1041;
			}

			GameManager.Instance.fullscreenFader.Fade( 0f, 1f );

			Singleton<IndicatorController>.Instance.Show();

			// This bank is loaded even when the id is 1041, because ResultPopup reads its texts
			// from big_event_1111.
			if( Singleton<MessageManager>.Instance.IsExistBank( "big_event_1111" ) == false )
			{
				SingletonBehaviour<MessageLoader>.Instance.Request( MessageLoader.eSheet.big_event_1111 );
				while( SingletonBehaviour<MessageLoader>.Instance.IsLoading == true ) yield return null;
			}

			OpenEventSettingAssetManager.openEventSettingAssets assets = null;
			// The callback fills assets, and the loop below polls until it is non-null.
			SingletonBehaviour<OpenEventSettingAssetManager>.Instance.LoadStart( m_bigEventID, s => { assets = s; } );
			while( assets == null ) yield return null;
			m_setting = assets.GetAssetObject("DyActiveSpaSetting") as DyActiveSpaSetting;

			// Cleared so the main loops' wait for the button scene finds the new instance.
			m_scene = null;

			GameObject go = null;
			GameManager.Instance.uiAssetManager.LoadPrefab( UIAssetManager.Type.ActiveSpaGuide, loadGO=>{ go = loadGO; } );
			while( go == null ) yield return null;
			m_guide = go.GetComponent<ActiveSpaGuide>();

			TransitionManager.SetCanvas( m_guide.gameObject );

			// A lone member, as AWA alone, uses the washing place; pairs and trios use the
			// bathtub.
			m_isSingle = (m_group.Member.Count <= 1);
			if( m_isSingle == true )
			{
				m_group.Place = DyConst.ePlace.SPA_WASHING_PLACE;
			}
			else
			{
				m_group.Place = DyConst.ePlace.SPA_BATHTUB;
			}

			m_scheduler.Setting( m_group, m_group.CameraTrans, true );

			// The event id comes from the first member only, e.g. YOI for the YOI and COD pair.
			int eventID = EventID.GetActiveEventID( EventID.ActiveEvent.Spa, m_group.Member[0] );
			m_scheduler.Execute( eventID, true );
			// The scheduler calls ResultPopup through this callback.
			m_scheduler.ResultCallback = ResultPopup;

			while( m_scheduler.IsLoading == true ) yield return null;

			Singleton<IndicatorController>.Instance.Hide();

			if( m_isSingle == true )
			{
				StartCoroutine( CoroutineMainSingle() );
			}
			else
			{
				StartCoroutine( CoroutineMainMulti() );
			}
		}

		/// <summary>
		/// 1人時のメイン制御
		/// </summary>
		private IEnumerator CoroutineMainSingle()
		{
			NextChildTransition( UIAssetManager.Type.CmnMovie, true, null, false );
			CmnMovie cm = null;
			// TransitionManager may not return the movie scene yet, so it is polled once per
			// frame.
			while( cm == null )
			{
				cm = TransitionManager.Get( UIAssetManager.Type.CmnMovie ) as CmnMovie;
				yield return null;
			}
			cm.ResetSetting();

			// Buttons appear only after the opening run of the script ends.
			while( m_scheduler.IsExecuting == true )
			{
				yield return null;
			}

			DyScene.Instance.TalkManager.ClearFukidashi( true );

			Init();

			// The single loop hooks only onClickEnd, so only the end button has an effect here.
			NextChildTransition( UIAssetManager.Type.ActiveSpaButton, true, new object[]{ false } );
			while( m_scene == null )
			{
				m_scene = TransitionManager.Get( UIAssetManager.Type.ActiveSpaButton ) as ActiveSpaButtonMain;
				yield return null;
			}
			m_scene.onClickEnd = OnClickEnd;

			while( m_scene.IsExecTransition == true ) yield return null;

			m_guide.SetTexture( ActiveSpaGuide.TexType.Single );
			m_guide.Display( m_setting.guideDisplaySecond );

			m_isSuccess  = true;
			// Cleared before MAIN so a skip from an earlier run cannot block resuming below.
			m_isSkiped = false;
			m_isCallResult = false;

			DyCameraControl cc = DyScene.Instance.CameraControl;
			m_scheduler.ExecuteSectionInMainScript( "MAIN" );
			while( m_scheduler.IsExecuting == true )
			{
				// With the default limit of 160, a roll of -170 gives 170, so the script is
				// interrupted. Progress is copied first so that after DONT_LOOK the script resumes
				// at the same point, unless the end button was pressed meanwhile.
				if( Mathf.Abs( cc.GetRollY ) >= m_setting.singleRollLimit )
				{
					m_scheduler.CopyProgressInfo( m_progressInfo );
					m_scheduler.ExecuteSectionInMainScript( "DONT_LOOK" );
					while( m_scheduler.IsExecuting == true ) yield return null;
					if( m_isSkiped == false )
					{
						m_scheduler.ExecuteSectionInMainScript( m_progressInfo );
					}
				}

				yield return null;
			}

			DyScene.Instance.TalkManager.ClearFukidashi( true );

			NextChildTransition( UIAssetManager.Type.CmnMovie, true, null, false );

			// RESULT00 plays after MAIN ends, whether it ran out or was skipped.
			m_scheduler.ExecuteSectionInMainScript( "RESULT00" );
			while( m_scheduler.IsExecuting == true ) yield return null;

			StartCoroutine( CoroutineFinish() );
		}

		/// <summary>
		/// 複数人時のメイン制御
		/// </summary>
		private IEnumerator CoroutineMainMulti()
		{
			NextChildTransition( UIAssetManager.Type.ActiveSpaButton, true );

			while( m_scene == null )
			{
				m_scene = TransitionManager.Get( UIAssetManager.Type.ActiveSpaButton ) as ActiveSpaButtonMain;
				yield return null;
			}
			// Multi mode hooks the move button as well as the end button.
			m_scene.onClickHear = OnClickMove;
			m_scene.onClickEnd = OnClickEnd;

			while( m_scene.IsExecTransition == true ) yield return null;

			Init();

			m_isSuccess  = true;
			m_isCameraMove = false;
			m_isCallResult = false;

			Transform startCamera = m_scheduler.GetCameraPoint( m_setting.multiStartCamera );
			Transform endCamera   = m_scheduler.GetCameraPoint( m_setting.multiEndCamera );

			DyCameraControl cc = DyScene.Instance.CameraControl;

			m_moveCount = 0;
			float weight = 0;
			Vector3 posPrev = startCamera.position;
			while( m_scheduler.IsExecuting == true )
			{
				if( m_isCameraMove == true )
				{
					m_moveCount++;

					// With the default 30 steps, the first press gives weight 1/30 and the
					// thirtieth press reaches the end camera point.
					weight = (float)m_moveCount / (float)m_setting.multiMoveCount;
					Vector3 posNew = Vector3.Lerp( startCamera.position, endCamera.position, weight );
					cc.MoveCamera( posNew, m_setting.multiMoveSecond );
					while( cc.IsMoving == true ) yield return null;
	
					// Presses that come in while the camera moves are lost when the flag is reset
					// here.
					m_isCameraMove = false;
	
					// When the last step is used while the script still runs and no result popup
					// has begun, play switches to the failure ending and this loop stops.
					if( m_scheduler.IsExecuting == true &&
						m_isCallResult == false &&
						m_moveCount >= m_setting.multiMoveCount )
					{
						StartCoroutine( CoroutineBadEnd() );
						yield break;
					}
					// Only the step just taken, new position minus previous position, is passed
					// on.
					cc.ContinueRollFromCurrent( posNew - posPrev );

					posPrev = posNew;
				}
				else
				{
					yield return null;
				}
			}

			StartCoroutine( CoroutineFinish() );
		}

		/// <summary>
		/// スパ終了
		/// </summary>
		private IEnumerator CoroutineBadEnd()
		{
			// Child scenes are cleared before RESULT00 plays.
			yield return ClearChildTransition();

			m_scheduler.ExecuteSectionInMainScript( "RESULT00" );
			while( m_scheduler.IsExecuting == true ) yield return null;

			m_scheduler.Finish();
			while( m_scheduler.IsFinishing == true )
			{
				yield return null;
			}

			GameManager.Instance.fullscreenFader.Fade( 0f, 0f );

			// With success false, ResultPopup skips the success UI but still sends the result
			// request.
			m_isSuccess  = false;

			yield return StartCoroutine( ResultPopup() );

			Finish();
		}

		/// <summary>
		/// スパ終了
		/// </summary>
		private IEnumerator CoroutineFinish()
		{
			// The fade starts before child scenes are cleared; both are awaited before the
			// scheduler finishes.
			GameManager.Instance.fullscreenFader.Fade( 0.1f, 1f );

			yield return ClearChildTransition();

			while( GameManager.Instance.fullscreenFader.isFading == true ) yield return null;

			m_scheduler.Finish();
			while( m_scheduler.IsFinishing == true )
			{
				yield return null;
			}

			Finish();
		}

		/// <summary>
		///　初期化(遷移直後実行される)
		/// </summary>
		protected override void Init()
		{
			base.Init();
		}

		/// <summary>
		///　終了直前に実行される
		/// </summary>
		protected override void Finish()
		{
			// The guide is freed once and nulled, so a second call does not free it again.
			if( m_guide != null )
			{
				GameManager.Instance.uiAssetManager.FreePrefab( UIAssetManager.Type.ActiveSpaGuide, m_guide.gameObject );
				m_guide = null;
			}

			base.Finish();

			// Returns to the previous scene and resets the fader after the base cleanup.
			DyScene.Instance.PrevTransition( true );
			GameManager.Instance.fullscreenFader.Fade( 0f, 0f );
		}

		private IEnumerator ResultPopup()
		{
			// Set first so the multi loop no longer starts the failure ending once the result is
			// under way.
			m_isCallResult = true;

			if( m_isSuccess == true )
			{
				yield return DisplayResultUIAddSE( UIAssetManager.Type.ActiveWakeupSuccess );
			}

			NetEventActiveResultEvent net = null;
			List<NetGetItemData> itemList = null;

			SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;

			net = new NetEventActiveResultEvent( m_bigEventID, m_group.Member, 0 );
			yield return StartCoroutine( SingletonBehaviour<NetController>.Instance.CoroutineRequest( net ) );

			itemList = net.retItemList;

			StringBuilder str = new StringBuilder( 64 );
			str.Clear();
			// Each name is followed by a newline, so two members give "A\nB\n" as the {0}
			// argument.
			for( int i = 0; i < m_group.Member.Count; ++i )
			{
				str.Append( SingletonBehaviour<Database>.Instance.chara.GetFirstName( m_group.Member[i] ) + "\n" );
			}

			string message = string.Format( Singleton<MessageManager>.Instance.GetMessage( "big_event_1111", "active_result_success" ),
											str.ToString() );

			// When itemName is null only the member message is shown; otherwise the item line is
			// appended.
			yield return CallResultPopup( net, itemList, itemName =>
			     {
					if( itemName != null )
					{
						return message + "\n" + string.Format( Singleton<MessageManager>.Instance.GetMessage( "big_event_1111", "active_result_get" ), itemName );
					}
					return message;
			} );
		}

		private void OnClickEnd()
		{
			// The flag lets the single loop know not to resume after DONT_LOOK.
			m_scheduler.Skip();
			m_isSkiped = true;
		}

		private void OnClickMove()
		{
			// The flag is consumed and reset by the multi loop after one camera step.
			m_isCameraMove = true;
		}

		/// <summary>
		/// 参加キャラ選択
		/// </summary>
		public static List<int> SelectCharacter( int chara )
		{
			List<int> members = new List<int>( DyActiveSpa.CHARA_MAX );

			// No character appears in more than one row.
			Character.Enum[][] combination = new Character.Enum[][] 
			{ 
				new Character.Enum[] { Character.Enum.AWA },
				new Character.Enum[] { Character.Enum.AHO },
				new Character.Enum[] { Character.Enum.KEN },
				new Character.Enum[] { Character.Enum.SEI },
				new Character.Enum[] { Character.Enum.WAF },
				new Character.Enum[] { Character.Enum.NEK },
				new Character.Enum[] { Character.Enum.OTA },
				new Character.Enum[] { Character.Enum.YOI, Character.Enum.COD },
				new Character.Enum[] { Character.Enum.BOY, Character.Enum.TOK },
				new Character.Enum[] { Character.Enum.ODE, Character.Enum.BIN },
				new Character.Enum[] { Character.Enum.FUA, Character.Enum.FUI },
				new Character.Enum[] { Character.Enum.YAN, Character.Enum.NET },
				new Character.Enum[] { Character.Enum.LGD, Character.Enum.ONE, Character.Enum.MEG },
			};

			// Only the row holding chara is added, in table order, so ONE gives LGD, ONE, MEG; an
			// unknown id gives an empty list.
			for( int i = 0; i < combination.GetLength( 0 ); i++ )
			{
				Character.Enum[] group = combination[ i ];

				for( int j = 0; j < group.Length; j++ )
				{
					if( (int)group[ j ] == chara )
					{
						// Restarting at zero adds members listed before the matched one.
						j = 0;
						for(; j < group.Length; j++ )
						{
							members.Add( (int)group[ j ] );
						}
						// This leaves only the inner loop; the outer loop keeps scanning but can
						// match no other row.
						break;
					}
				}
			}

			return members;
		}
	}
}
