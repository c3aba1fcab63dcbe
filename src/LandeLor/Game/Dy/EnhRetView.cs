/*
 * Shows the result of raising an equipment item's version or grade: a status panel comparing
 * before and after, and a short talk event demo played over stage animations. Co_Restart loads the
 * status panel prefab, which has to exist before Refresh because Co_Refresh writes to it. Refresh
 * then loads a short event for the new item, releasing any previous one first. BeginDemo plays the
 * animations and the event, which a screen touch can skip, and EndDemo plays the closing animation
 * and releases the event.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;

namespace LandeLor.Game.Dy
{
	public class EnhRetView : UIObject
	{
		#region serialize members
		[SerializeField]
		private RectTransform m_attachEquipStatus;
		[SerializeField]
		private List<EnhRetViewBtnParts> m_buttonPartsList;
		#endregion

		#region private members
		private CmnEquipStatusItem m_equipStatus;
		private LanbeTix.Gfx.AbsoluteLayout m_retAnimAbsView;
		/// <summary>
		/// Equipment before and after the upgrade, taken from EnhTempDatabase in Co_Refresh; the
		/// short event uses the next item's id and version.
		/// </summary>
		private Common.EquipLvData m_prevEquipData;
		private Common.EquipLvData m_nextEquipData;

		// 新ショートイベントフラグ
		private bool m_isSetupedShortEvent = false;

		private bool m_isSkipDemo = false;
		private bool m_isExecuteDemo = false;
		/// <summary>
		/// One-shot touch handler: Update calls it on a finished touch during a demo, and
		/// OnTouchScreen_TrainingDemo clears it, so only the first touch counts.
		/// </summary>
		private System.Action m_onTouchScreen = null;

		private int m_executorCharaID = -1;
		private bool m_isRefreshing = false;
		#endregion

		#region property

		public bool isPlayingDemo { get { return m_isExecuteDemo; } }

		public System.Action onClickOK{get;set;}
		public System.Action<int,int> onClickSkillDetail{get;set;}
		public System.Action<int,int> onClickTrainingDetail{get;set;}

		#endregion

		protected override void Update()
		{
			base.Update();

			if( !this.isPlayingDemo )
			{
				return;
			}

			// スクリーンタッチの時の処理
			if (0 < LanbeTix.InputManager.Instance.TouchCount)
			{
				// The first touch that ended this frame fires the handler and stops the scan, so
				// several fingers lifting at once trigger it only once.
				for( int i = 0 ; i < LanbeTix.InputManager.Instance.TouchCount ; i++ )
				{
					LanbeTix.TouchInfo info = LanbeTix.InputManager.Instance.GetTouchInfo(i);
					
					if (info.isEnded)
					{
						if( this.m_onTouchScreen != null ) this.m_onTouchScreen();

						break;
					}
				}
			}
		}

		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			// m_animInOutAbs, used for the button in and out animations, is looked up here
			// alongside the stage view.
			this.m_animInOutAbs = layout.FindViewByExId("root_1_result_btn_decide") as LanbeTix.Gfx.AbsoluteLayout;
			this.m_retAnimAbsView = layout.FindViewByExId("sw_mov_mov") as LanbeTix.Gfx.AbsoluteLayout;
			return true;
		}

		public override IEnumerator Co_Restart()
		{
			this.AddRefreshCount();
			yield return this.StartCoroutine(this.Co_SetupEquipStatus());

			this.SubRefreshCount();
		}

		public override IEnumerator Co_Clear()
		{
			this.AddRefreshCount();

			if( this.m_equipStatus != null )
			{
				// The status panel prefab is freed and the reference dropped, so Co_Refresh must
				// not run until Co_Restart loads it again.
				yield return this.StartCoroutine(this.Co_FreePrefab( UIAssetManager.Type.CmnEquipStatusItem ,this.m_equipStatus.gameObject ));
				this.m_equipStatus = null;
			}

			this.SubRefreshCount();
		}



		#region 装備詳細
		private IEnumerator Co_SetupEquipStatus()
		{
			yield return this.StartCoroutine(this.Co_LoadUIObjectPref( UIAssetManager.Type.CmnEquipStatusItem , (loadObj)=>
			{
				this.m_equipStatus = loadObj.GetComponent<CmnEquipStatusItem>();
			} , true ));

			// Uses m_equipStatus as assigned by the load callback, then parents the panel under
			// m_attachEquipStatus.
			m_equipStatus.onClickDetailFinisher = this.OnClick_SkillDetail;
			m_equipStatus.onClickDetailTraining = this.OnClick_TrainingDetail;
			LanbeTix.Gfx.AbsoluteLayout attachAbs = layoutRuntime.FindViewBase(m_attachEquipStatus) as LanbeTix.Gfx.AbsoluteLayout;
			DyUtility.SetParent(m_attachEquipStatus.transform, attachAbs, m_equipStatus.transform , false );
		}

		#endregion

		#region 表示リフレッシュ
		public bool isRefreshing{ get{ return this.m_isRefreshing; } }
		public void Refresh( EnhTempDatabase _tempDatabase )
		{
			this.StartCoroutine( this.Co_Refresh(_tempDatabase) );
		}
		public IEnumerator Co_Refresh( EnhTempDatabase _tempDatabase )
		{
			this.m_isRefreshing = true;
			this.m_executorCharaID = _tempDatabase.executorCharaID;
			this.m_prevEquipData = _tempDatabase.GetSelectEquipData();
			this.m_nextEquipData = _tempDatabase.GetResultEquipData();

			// A matching id means the same item at a higher version, shown as VersionUpResult; a
			// different id means it became another item, shown as GradeUpResult.
			this.m_equipStatus.useType = ( m_prevEquipData.id == m_nextEquipData.id ) ? CmnEquipStatusItem.UseType.VersionUpResult : CmnEquipStatusItem.UseType.GradeUpResult;
			this.m_equipStatus.equipData = this.m_prevEquipData;
			this.m_equipStatus.nextEquipData = this.m_nextEquipData;
			this.m_equipStatus.UpdateDisplay();

			// Co_SetupShortEvent returns at once while an event is loaded, so the previous one is
			// released first to load the event for the new result.
			if( this.m_isSetupedShortEvent )
			{
				yield return this.StartCoroutine( this.Co_ReleaseShortEvent() );
			}
			yield return this.StartCoroutine( this.Co_SetupShortEvent() );

			this.m_isRefreshing = false;
		}
		#endregion Refresh

		#region ショートイベント

		private IEnumerator Co_SetupShortEvent()
		{
			if( this.m_isSetupedShortEvent ) yield break;

			DyTalkManager talkMgr = DyScene.Instance.TalkManager;
			DyTalkManager.eShortEvent eventType = DyTalkManager.eShortEvent.VerionUpWeapon;
			int equipID = this.m_nextEquipData.id;
			int equipLv = this.m_nextEquipData.version;
			// Weapons and dresses pick their own event; any other item type logs an error and
			// falls back to the weapon event.
			switch( DyConst.GetItemType(equipID) )
			{
				case DyConst.ItemType.Weapon:
					eventType = DyTalkManager.eShortEvent.VerionUpWeapon;
					break;
				case DyConst.ItemType.Dress:
					eventType = DyTalkManager.eShortEvent.VerionUpCostume;
					break;
				default:
					UnityEngine.Debug.LogError("dose not execute version up.");
					break;
			}

			List<int> characterList = new List<int>();
			characterList.Add(m_executorCharaID);
			
			talkMgr.LoadShortEvent( eventType, characterList, equipID, equipLv );
			while(talkMgr.IsLoadingShortEvent)
			{
				yield return null;
			}
			this.m_isSetupedShortEvent = true;
		}

		private IEnumerator Co_ReleaseShortEvent()
		{
			if( !this.m_isSetupedShortEvent ) yield break;

			DyTalkManager talkMgr = DyScene.Instance.TalkManager;
			talkMgr.FinishShortEvent();
			while(talkMgr.IsInFinishShortEvent)
			{
				yield return null;
			}
			this.m_isSetupedShortEvent = false;
		}

		#endregion

		#region 演出

		public void BeginDemo()
		{
			this.StartCoroutine(this.Co_BeginDemo());
		}
		public void EndDemo()
		{
			this.StartCoroutine(this.Co_EndDemo());
		}

		private IEnumerator Co_BeginDemo()
		{
			this.m_isExecuteDemo = true;

			// ステージアニメ（IDLE）再開
			this.m_retAnimAbsView.StartSiblingAnimGoStop(LanbeTix.Gfx.ViewBase.ANIMLABEL_DEFAULT, LanbeTix.Gfx.ViewBase.ANIMLABEL_DEFAULT);

			// アニメ開始（ボタン邪魔）
			this.m_animInOutAbs.StartSiblingAnimGoStop("go_in", "st_in");
			while( m_animInOutAbs.IsPlaying() ) yield return null;

			// アニメ開始（ステージアニメ）
			bool doAppearResult = false;
			// The event demo runs in parallel. doAppearResult turns true when the camera motion
			// callback fires, or when a skip calls the callback by hand, and that moment starts
			// the jingle and the result animations.
			Coroutine coEventDemo = StartCoroutine(this.Co_EnhanceDemo(()=>{ doAppearResult = true;}) );
			while( !doAppearResult ) yield return null;

			// BGMの変更
			Common.GameSound.PlayJingle(1002);


			// アニメ開始（ボタン邪魔消し）Go + Stへ遷移
			this.m_animInOutAbs.StartSiblingAnimGoStop(ANIM_GO_HIDE_LABEL, ANIM_ST_HIDE_LABEL );
			
			// アニメ開始（ステージアニメ）（リアクション後の見つめる、に遷移）
			this.m_retAnimAbsView.StartSiblingAnimGoStop("go_in","st_out");
			
			// アニメーション終了
			while( this.m_animInOutAbs.IsPlaying() || this.m_retAnimAbsView.IsPlaying() ) yield return null;
			
			this.m_animInOutAbs.StartSiblingAnimGoStop("go_in_02","st_stop_02");
			while( this.m_animInOutAbs.IsPlaying() ) yield return null;

			yield return coEventDemo;

			this.m_isExecuteDemo = false;
		}

		private IEnumerator Co_EndDemo()
		{
			// isPlayingDemo stays true until the exit animation ends and the short event is
			// released.
			this.m_isExecuteDemo = true;

			this.m_animInOutAbs.StartSiblingAnimGoStop("go_en_02","st_en_02");
			while( this.m_animInOutAbs.IsPlaying() ) yield return null;
			
			// 演出用 short event 削除
			yield return this.StartCoroutine( this.Co_ReleaseShortEvent() );

			this.m_isExecuteDemo = false;
		}


		//演出スキップ用
		
		private IEnumerator Co_EnhanceDemo( System.Action _effectCallback )
		{
			// Each demo starts unskipped and installs the touch handler that requests a skip.
			this.m_isSkipDemo = false;
			this.m_onTouchScreen = this.OnTouchScreen_TrainingDemo;

			// トーク開始要求
			DyTalkManager talkMgr = DyScene.Instance.TalkManager;

			//カメラモーションで処理する場合
			talkMgr.SetCameraMotionEffectCallback( 0, _effectCallback);		//演出結果表示タイミング

			talkMgr.StartShortEvent();
			
			// Waits until the event ends on its own or a touch asks for a skip.
			while( !this.m_isSkipDemo && talkMgr.IsInShortEvent )
			{
				yield return null;
			}

			// SkipShortEvent is called only if the event is still running; if it already ended
			// there is nothing to skip.
			if (this.m_isSkipDemo && talkMgr.IsInShortEvent)
			{
				//IsInShortEventは演出時間なので、
				//演出途中でスキップ判定した場合はスキップ用関数を読んであげる
				//演出がシンクロ済な場合はスキップ処理ない
				talkMgr.SkipShortEvent();
			}
			
			// A skip may stop the camera motion before it reaches its callback, so the callback is
			// invoked here to release the wait in Co_BeginDemo.
			if (this.m_isSkipDemo && _effectCallback != null)
			{
				//演出がスキップされていたらコールバックを呼ぶ
				//MotionのLeanTweenを利用するとスキップ処理を実施しても実行完了しない為手動で入れています
				_effectCallback( );
			}
		}

		public void OnTouchScreen_TrainingDemo()
		{
			this.m_isSkipDemo = true;
			this.m_onTouchScreen = null;
		}

		#endregion

		#region OnClick
		public void OnClick_OK()
		{
			if(this.onClickOK != null ) this.onClickOK();
		}
		public void OnClick_SkillDetail( int _skillID , int _skillLv )
		{
			if(this.onClickSkillDetail != null ) this.onClickSkillDetail( _skillID , _skillLv );
		}
		public void OnClick_TrainingDetail( int _trainingID , int _trainingLv )
		{
			if(this.onClickTrainingDetail != null ) this.onClickTrainingDetail( _trainingID , _trainingLv );
		}

		#endregion


	}

}
