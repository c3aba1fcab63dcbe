/*
 * Abstract base for gacha result views that runs the shared presentation sequence. Refresh picks a
 * talk event type from the highest rarity drawn, loads it and creates the effects. Direct places
 * the field at the origin, plays that event with a jingle, unloads it, places the field again at
 * the result offset, and then runs four virtual hooks that subclasses fill in. Skipping is shared
 * state: Update turns a finished touch into a step skip while the sequence plays, and OnClick_Skip
 * asks to skip everything. Co_Clear unloads the event, releases the effects and the model buffer,
 * and resets every flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Net;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;

namespace LandeLor.Game.Dy
{
	public abstract class GchRsltViewBase : UIObject
	{
		protected bool	m_isRefreshing		= false;
		/// <summary>
		/// This is true only while Co_Direct runs, and through isDirecting it enables touch
		/// skipping in Update.
		/// </summary>
		bool	m_isPlayShortEvent	= false;

		protected bool	m_isFinishing	= false;


		public Action	onClickBack			{ get; set; }
		public Action<int>		onClickGacha		{ get; set; }
		public Action<int, int>	onClickSkillDetail	{ get; set; }
		public Action<int, int>	onClickTrainingDetail	{ get; set; }

		
		protected override void Update()
		{
			// ここではハードスキップ処理のみを行う
			if( isDirecting == false ){ return; }
			// Once any skip is already pending, further touches are ignored until a step resets
			// isSkipStep.
			if( isSkip ){ return; }
			if( isValidSkip == false ){ return; }

			// スキップ
			if( 0 < InputManager.Instance.TouchCount ){
				for( int i = 0; i < InputManager.Instance.TouchCount; i++ ){
					TouchInfo info = InputManager.Instance.GetTouchInfo( i );
					// A touch that ends on this frame requests a step skip, and one is enough.
					if( info.isEnded ){
						isSkipStep = true;
						break;
					}
				}
			}
		}
		public GachaSetting	gachaSetting	{ get; set; }

		/// <summary>
		/// The non-short-circuit OR reads both flags, and a skip counts when either is set.
		/// </summary>
		public bool		isSkip			{ get { return isSkipStep | isSkipAll; } }
		public bool		isSkipStep		{ get; set; }
		public bool		isSkipAll		{ get; set; }
		public bool		isValidSkip		{ get; set; }

		public bool		isRefreshing	{ get { return m_isRefreshing; } }
		public virtual bool	isDirecting		{ get { return m_isPlayShortEvent; } }
		public virtual bool	isFinishing		{ get { return m_isFinishing; } }


		public void Refresh( GchTempDatabase _tempDatabase, List<NetGachaGetData> _getDataList )
		{
			StartCoroutine( Co_Refresh( _tempDatabase, _getDataList ) );
		}
		protected virtual IEnumerator Co_Refresh( GchTempDatabase _tempDatabase, List<NetGachaGetData> _getDataList )
		{
			m_isRefreshing = true;

			// 演出するT2Dイベントを、排出する最も高いレアリティから決定
			int iMaxRarity = 0;
			for( int i = 0; i < _getDataList.Count; ++i ){
				NetGachaGetData getData = _getDataList[i];
				if( iMaxRarity < getData.rarity ){
					iMaxRarity = getData.rarity;
				}
			}
			DyTalkManager.eGachaType gachaType = DyTalkManager.eGachaType.Normal;
			// For rarity 4 or more, Random.Range(0, 100) gives 0 to 99, so there is a 30 in 100
			// chance of Rare and otherwise MaxRare. Rarity 3 always gives Rare, and lower rarities
			// give Normal.
			if( 4 <= iMaxRarity ){
				if( UnityEngine.Random.Range( 0, 100 ) < 30 ){
					gachaType = DyTalkManager.eGachaType.Rare;
				}else{
					gachaType = DyTalkManager.eGachaType.MaxRare;
				}
			}else if( 3 <= iMaxRarity ){
				gachaType = DyTalkManager.eGachaType.Rare;
			}else{
				gachaType = DyTalkManager.eGachaType.Normal;
			}
			yield return StartCoroutine( Co_LoadEvent( gachaType ) );
			

			// エフェクト
			yield return GachaResult.instance.CreateFXEffect();

			// フラグを戻す
			m_isRefreshing = false;
		}

		//************************************************************
		/*!
		 * @brief ガチャコインを更新
		 */
		//************************************************************
		public virtual void RefreshHaveCost()
		{
		}

		//************************************************************
		/*!
		 * @brief クリア
		 */
		//************************************************************
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			// T2Dイベントを終了
			yield return StartCoroutine( Co_UnloadEvent() );

			// エフェクトを削除
			GachaResult.instance.ReleaseFXEffect();

			// モデルバッファを削除
			GachaResult.ClearModelBuffer();


			// フラグクリア
			isSkipStep		= false;
			// Every skip and state flag is reset, so the next Refresh and Direct start with no
			// skip or finish state from the previous run.
			isSkipAll		= false;
			isValidSkip		= false;
			m_isRefreshing		= false;
			m_isPlayShortEvent	= false;
			m_isFinishing		= false;

			SubRefreshCount();
		}

		//************************************************************
		/*!
		 * @brief 演出前初期化(演出くくりでは放置)
		 */
		//************************************************************
		public void Reset()
		{
			StartCoroutine( Co_Reset() );
		}
		protected virtual IEnumerator Co_Reset()
		{
			yield break;
		}

		//************************************************************
		/*!
		 * @brief 演出再生
		 */
		//************************************************************
		public void Direct()
		{
			StartCoroutine( Co_Direct() );
		}
		IEnumerator Co_Direct()
		{
			m_isPlayShortEvent = true;
			// Skip flags from an earlier run are cleared so they cannot cut short this sequence.
			isSkipStep     = false;
			isSkipAll      = false;

			// 基本配置
			yield return StartCoroutine( Co_SetupPlace( Vector3.zero ) );

			// 演出の前半
			yield return StartCoroutine( Co_DirectPrior() );

			// T2Dイベントを終了
			yield return StartCoroutine( Co_UnloadEvent() );

			// 開封演出の配置
			yield return StartCoroutine( Co_SetupPlace( gachaSetting.gachaResultOffsetPosition ) );

			// 開封演出
			yield return StartCoroutine( Co_DrectCoverSetup() );
			yield return StartCoroutine( Co_DirectCover() );
			yield return StartCoroutine( Co_DirectItemSetup() );
			yield return StartCoroutine( Co_DirectItem() );

			// フラグを戻す
			m_isPlayShortEvent = false;
		}

		//************************************************************
		/*!
		 * @brief 演出前半
		 */
		//************************************************************
		protected virtual IEnumerator Co_DirectPrior()
		{
			// 演出用ジングル
			GameSound.PlayJingle( gachaSetting.directJingleID );

			// T2Dイベントを再生
			DyTalkManager talkMgr = DyScene.Instance.TalkManager;
			talkMgr.StartShortEvent();
			// The wait ends either when the event finishes by itself or when a skip is requested.
			while( isSkip == false && talkMgr.IsInShortEvent ){ yield return null; }

			// イベントを強制終了
			if( isSkip && talkMgr.IsInShortEvent ){ talkMgr.SkipShortEvent(); }
			// The jingle is stopped only when the sequence was skipped, so a normal run lets it
			// finish.
			if( isSkip ){ GameSound.StopJingle(); }

			// フラグを戻す
			isSkipStep = false;
		}

		//************************************************************
		/*!
		 * @brief 演出開封カバーの配置
		 */
		//************************************************************
		protected virtual IEnumerator Co_DrectCoverSetup()
		{
			yield break;
		}

		//************************************************************
		/*!
		 * @brief 演出開封カバー
		 */
		//************************************************************
		protected virtual IEnumerator Co_DirectCover()
		{
			yield break;
		}

		//************************************************************
		/*!
		 * @brief 演出開封排出物の配置
		 */
		//************************************************************
		protected virtual IEnumerator Co_DirectItemSetup()
		{
			yield break;
		}

		//************************************************************
		/*!
		 * @brief 演出開封排出物
		 */
		//************************************************************
		protected virtual IEnumerator Co_DirectItem()
		{
			yield break;
		}

		//************************************************************
		/*!
		 * @brief T2Dイベントを読み込む
		 */
		//************************************************************
		IEnumerator Co_LoadEvent( DyTalkManager.eGachaType _type )
		{
			DyTalkManager talkMgr = DyScene.Instance.TalkManager;
			// The event is loaded with an empty ID list, the gacha type as its variant and 0 as
			// its last argument.
			talkMgr.LoadShortEvent( DyTalkManager.eShortEvent.Gacha, new List<int>(), (int)_type, 0 );
			while( talkMgr.IsLoadingShortEvent ){ yield return null; }
		}

		//************************************************************
		/*!
		 * @brief T2Dイベントを終了する
		 */
		//************************************************************
		IEnumerator Co_UnloadEvent()
		{
			DyTalkManager talkMgr = DyScene.Instance.TalkManager;
			talkMgr.FinishShortEvent();
			while( talkMgr.IsInFinishShortEvent ){ yield return null; }
		}

		//************************************************************
		/*!
		 * @brief 演出の配置(フィールドのモデルやカメラなど) : offset = 演出のフィールドの原点
		 */
		//************************************************************
		IEnumerator Co_SetupPlace( Vector3 _offset )
		{
			// モデル
			DyScene.Instance.SchoolManager.SetPlacePos( _offset );
			DyScene.Instance.SchoolManager.SetActive( true );

			// メインカメラ目標
			GameObject mainCameraTrans = new GameObject( "GachaMainCameraTrans" );
			// The temporary object only carries the camera position, including the offset, and its
			// rotation into SetFixCamera, and it is destroyed straight after.
			mainCameraTrans.transform.position = gachaSetting.gachaMainCamPosition + _offset;
			mainCameraTrans.transform.rotation = Quaternion.Euler( gachaSetting.gachaMainCamRotation );

			// 目標トランスフォームをセットアップ
			DyScene.Instance.CameraControl.SetFixCamera( mainCameraTrans.transform );

			// メインカメラ目標を削除
			GameObject.Destroy( (UnityEngine.Object)mainCameraTrans );
			yield break;
		}
		

		// [ボタンが押された時に呼ばれるアクション]
		public void OnClick_Gacha( int _numberOfTimes )
		{
			if( onClickGacha != null ){ onClickGacha( _numberOfTimes ); }
		}
		public void OnClick_Skip()
		{
			// This sets only isSkipAll; Co_Direct and Co_Clear are what reset it.
			isSkipAll = true;
		}
		public void OnClick_Back()
		{
			if( onClickBack != null ){ onClickBack(); }
		}
		public void OnClick_SkillDetail( int _skillID, int _skillLv )
		{
			if( onClickSkillDetail != null ){ onClickSkillDetail( _skillID, _skillLv ); }
		}
		public void OnClick_TrainingDetail( int _trainingID, int _trainingLv )
		{
			if( onClickTrainingDetail != null ){ onClickTrainingDetail( _trainingID, _trainingLv ); }
		}
	}
}
