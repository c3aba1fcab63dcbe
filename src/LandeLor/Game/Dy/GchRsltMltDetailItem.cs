/*
 * Shows one gacha result in detail: a character background image, a 3D model drawn by its own
 * camera into one render texture shared by all model images, an equipment status panel, a rarity
 * switch and a NEW mark. Co_Restart builds the background, the render texture with its camera, and
 * the status panel in that order, and Co_Clear frees them again. Refresh then fills everything
 * from one result entry and places the camera. AppearMain depends on that data, because it indexes
 * the rarity animations and takes the model from the buffer. It waits for the layout animations
 * before looping the NEW logo, and clicks are passed outward through the three action properties.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Net;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	public class GchRsltMltDetailItem : UIObject
	{
		[SerializeField] RectTransform			m_attachStatus		= null;
		[SerializeField] LoadImageIcon			m_uiCharaImage		= null;
		/// <summary>
		/// Every image in this list is given the same render texture, and the first image's size
		/// decides that texture's size.
		/// </summary>
		[SerializeField] List<LanbeTix.Gfx.RawImageEx>	m_uiModelImages		= null;

		/// <summary>
		/// Stays null when no status anchor is set, so Refresh and Co_Clear check it before use.
		/// </summary>
		CmnEquipStatusItem				m_uiStatus		= null;
		/// <summary>
		/// Created by Co_SetupRenderingData and needed by Refresh, so Co_Restart has to finish
		/// before the first Refresh.
		/// </summary>
		Camera						m_modelCamera		= null;
		RenderTexture					m_modelRenderTexture	= null;

		AbsoluteLayout					m_animSwitchAbs		= null;
		/// <summary>
		/// Holds one layout per rarity, built from five views, so the list index is the rarity and
		/// only rarities 0 to 4 are valid.
		/// </summary>
		List<AbsoluteLayout>				m_animRarityAbsList	= null;
		AbsoluteLayout					m_animNewAbs		= null;

		/// <summary>
		/// Both IDs are -1 until Refresh sets them; the first picks the background image and the
		/// second picks the model from the GachaResult buffer.
		/// </summary>
		int						m_execCharaID		= -1;
		int						m_execDyPlayerCharaID	= -1;

		NetGachaGetData					m_resultData		= null;
		bool						m_isRefreshing		= false;


		public Action		onClickBack			{ get; set; }
		public Action<int, int>	onClickSkillDetail	{ get; set; }
		public Action<int, int>	onClickTrainingDetail	{ get; set; }


		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		//************************************************************
		/*!
		 * @brief レイアウト情報からビューを初期化
		 */
		//************************************************************
		public override bool InitializeFromLayout( Layout layout, TexUVListManager uvMan )
		{
			base.InitializeFromLayout( layout, uvMan );

			// アニメーション付きビュー関係
			m_animInOutAbs		= layout.FindViewByExId( "root_1_result_03_chara_bg" ) as AbsoluteLayout;
			m_animSwitchAbs		= layout.FindViewByExId( "swtbl_result_mov_mov_01" ) as AbsoluteLayout;
			m_animNewAbs		= layout.FindViewByExId( "sw_result_new_new" ) as AbsoluteLayout;
			{
				// One builder is reused for all five names and cleared before each one.
				StringBuilder animView = new StringBuilder( 32 );
				m_animRarityAbsList	= new List<AbsoluteLayout>();
				for( int i = 0; i < 5; ++i ){
					animView.Clear();
					// For example, i = 0 gives "sw_result_mov_01_chara" and i = 4 gives
					// "sw_result_mov_05_chara".
					animView.AppendFormat( "sw_result_mov_{0:D2}_chara", i+1 );
					AbsoluteLayout rtsAbs = layout.FindViewByExId( animView.ToString() ) as AbsoluteLayout;
					rtsAbs.StartSiblingAnimGoStop( "st_wait" );
					m_animRarityAbsList.Add( rtsAbs );
				}
			}
			// Every animated view is parked at st_wait, so nothing plays until AppearMain starts
			// the in animations.
			m_animInOutAbs.StartSiblingAnimGoStop( "st_wait" );
			m_animSwitchAbs.StartSiblingAnimGoStop( "st_wait" );
			m_animNewAbs.StartAllAnimGoStop( "st_wait" );

			return true;
		}


		//************************************************************
		/*!
		 * @brief 画面のセットアップ
		 */
		//************************************************************
		public override IEnumerator Co_Restart()
		{
			// The refresh count is raised around the three setup steps. They run one after another
			// because Refresh later relies on the camera and status panel that they create.
			AddRefreshCount();

			yield return StartCoroutine( Co_SetupBG() );
			yield return StartCoroutine( Co_SetupRenderingData() );
			yield return StartCoroutine( Co_SetupStatus() );

			SubRefreshCount();
		}


		//************************************************************
		/*!
		 * @brief 画面クリア
		 */
		//************************************************************
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			// 背景
			m_uiCharaImage.RemoveImage();
			m_uiCharaImage.Clear();
			// Wait until the image has finished unloading before the model and status resources
			// are freed.
			while( m_uiCharaImage.doRefreshing == true ){ yield return null; }

			// 描画用モデル関係
			if( m_modelCamera != null ){
				// The texture is detached before the camera prefab goes back to the asset manager
				// and the texture is destroyed, so neither object still points at the other.
				m_modelCamera.targetTexture = null;
				yield return StartCoroutine( Co_FreePrefab( UIAssetManager.Type.MenuModelCamera, m_modelCamera.gameObject ) );
				m_modelCamera = null;
			}

			if( m_modelRenderTexture != null ){
				UnityEngine.Object.Destroy( m_modelRenderTexture );
				m_modelRenderTexture = null;
			}


			// ステータス
			if( m_uiStatus != null ){
				// This runs only if Co_SetupStatus built a panel.
				yield return StartCoroutine( Co_FreePrefab( UIAssetManager.Type.CmnEquipStatusItem, m_uiStatus.gameObject ) );
				m_uiStatus = null;
			}

			SubRefreshCount();
		}


		//************************************************************
		/*!
		 * @brief 背景のセットアップ
		 */
		//************************************************************
		IEnumerator Co_SetupBG()
		{
			// キャラ画像
			m_uiCharaImage.Setup( null );
			// The image first waits for isReady after Setup, then waits for Restart to finish its
			// refresh.
			while( m_uiCharaImage.isReady == false ){ yield return null; }
			m_uiCharaImage.Restart();
			while( m_uiCharaImage.doRefreshing == true ){ yield return null; }
		}

		//************************************************************
		/*!
		 * @brief モデル描画用データのセットアップ
		 */
		//************************************************************
		IEnumerator Co_SetupRenderingData()
		{
			// テクスチャを作成
			Vector2 texSize					= ( m_uiModelImages[0].transform as RectTransform ).sizeDelta;
			// The float size is cast to int, which truncates, so a size of 512.7 by 300.2 gives a
			// 512 by 300 texture with a 24-bit depth buffer.
			m_modelRenderTexture				= new RenderTexture( (int)texSize.x, (int)texSize.y, 24 );
			m_modelRenderTexture.enableRandomWrite		= false;

			// テクスチャをセット
			for( int i = 0; i < m_uiModelImages.Count; ++i ){
				m_uiModelImages[i].texture = m_modelRenderTexture;
			}

			yield return null;


			// プレハブカメラを取得
			GameObject go = null;
			// The prefab may arrive on a later frame through the callback, so the loop below polls
			// until go has been set.
			GameManager.Instance.uiAssetManager.LoadPrefab( UIAssetManager.Type.MenuModelCamera, (loadGo) =>{ go = loadGo; });
			while( go == null ){ yield return null; }

			// 取得したゲームオブジェクトを初期化・役割を与える
			m_modelCamera					= go.GetComponent<Camera>();
			m_modelCamera.targetTexture			= m_modelRenderTexture;
			// The camera stays inactive until Refresh turns it on and places it.
			m_modelCamera.gameObject.SetActive( false );
			// The parent is set with worldPositionStays false, so the localPosition set in Refresh
			// is measured from the asset manager's transform.
			m_modelCamera.transform.SetParent( GameManager.Instance.uiAssetManager.transform, false );
		}

		//************************************************************
		/*!
		 * @brief ステータスのセットアップ
		 */
		//************************************************************
		IEnumerator Co_SetupStatus()
		{
			// Without an anchor no status panel is built, and the other methods skip it.
			if( m_attachStatus == null ){ yield break; }

			// 各種コンテンツプレハブを取得
			yield return StartCoroutine( Co_LoadUIObjectPref( UIAssetManager.Type.CmnEquipStatusItem, (loadObj) =>{ m_uiStatus = loadObj.GetComponent<CmnEquipStatusItem>(); }, true ) );
			// Detail clicks on the panel go through this item's OnClick handlers and then out to
			// the public actions.
			m_uiStatus.onClickDetailFinisher	= OnClick_SkillDetail;
			m_uiStatus.onClickDetailTraining	= OnClick_TrainingDetail;

			// レイアウトにステータスをアタッチ
			AbsoluteLayout attachAbs = layoutRuntime.FindViewBase( m_attachStatus ) as AbsoluteLayout;
			DyUtility.SetParent( m_attachStatus, attachAbs, m_uiStatus.transform, false );
		}

		public GachaSetting	gachaSetting	{ get; set; }
		public bool	isRefreshing	{ get { return m_isRefreshing; } }

		//************************************************************
		/*!
		 * @brief 更新
		 */
		//************************************************************
		public void Refresh( NetGachaGetData _resultData, int _charaID, int _dyPlayerCharaID )
		{
			// Co_Refresh has no yield before its end, so all of its work finishes inside this
			// call. It needs the camera from Co_Restart and an assigned gachaSetting.
			StartCoroutine( Co_Refresh( _resultData, _charaID, _dyPlayerCharaID ) );
		}
		IEnumerator Co_Refresh( NetGachaGetData _resultData, int _charaID, int _dyPlayerCharaID )
		{
			m_isRefreshing = true;

			// These values are kept for Co_Appear, isPlayTransition and LeaveMain. The entry's
			// rarity indexes m_animRarityAbsList, and rarity plus one names the switch state, so
			// rarity 2 selects state "3".
			m_resultData		= _resultData;
			m_execCharaID		= _charaID;
			m_execDyPlayerCharaID	= _dyPlayerCharaID;

			// 背景画像
			m_uiCharaImage.SetImage( TextureLoader.TextureType.GachaBG, m_execCharaID );

			// ステータス
			if( m_uiStatus != null ){
				// The panel always shows the drawn item at equipment level 1.
				m_uiStatus.useType	= CmnEquipStatusItem.UseType.Gacha;
				m_uiStatus.equipData	= DyUtility.GetEquipLvData( m_resultData.itemID, 1 );
				m_uiStatus.UpdateDisplay();
			}

			// NEWマーク
			m_animNewAbs.enabled = m_resultData.isFirstGet;

			// レアリティを切り替え
			m_animSwitchAbs.StartSiblingAnimGoStop( ( m_resultData.rarity+1 ).ToString() );

			// モデルカメラ
			m_modelCamera.gameObject.SetActive( true );
			// The result offset is added here and also to the model in Co_Appear, so the camera
			// and the model move together.
			m_modelCamera.transform.localPosition	= gachaSetting.gachaResultModelCamPosition + gachaSetting.gachaResultOffsetPosition;
			m_modelCamera.transform.localRotation	= Quaternion.Euler( gachaSetting.gachaResultModelCamRotation );
			m_modelCamera.fieldOfView		= gachaSetting.gachaResultModelCamFov;
			m_modelCamera.backgroundColor		= gachaSetting.gachaResultModelCamClearColor;

			m_isRefreshing = false;
			yield break;
		}

		//************************************************************
		/*!
		 * @brief 遷移中か
		 */
		//************************************************************
		public override bool isPlayTransition
		{
			get
			{
				// If the in/out layout is disabled, no transition counts as playing.
				if( m_animInOutAbs.enabled ){
					if( m_animInOutAbs.IsPlaying() ){ return true; }
					// The switch animation only counts while the NEW mark is enabled.
					if( m_animNewAbs.enabled && m_animSwitchAbs.IsPlaying() ){ return true; }
					// The null check lets this be polled before any Refresh, and the rarity must
					// be in 0 to 4 to index the list.
					if( m_resultData != null && m_animRarityAbsList[m_resultData.rarity].IsPlaying() ){ return true; }
				}
				return false;
			}
		}

		//************************************************************
		/*!
		 * @brief 遷移状態をリセット
		 */
		//************************************************************
		public void ResetTransition()
		{
			m_animInOutAbs.StartSiblingAnimDefault();
			m_animSwitchAbs.StartSiblingAnimDefault();
			m_animNewAbs.StartSiblingAnimDefault();

			for( int i = 0; i < m_uiModelImages.Count; ++i ){
				// The model images are hidden so the model stays unseen until AppearMain enables
				// them again.
				m_uiModelImages[i].enabled = false;
			}
			GachaResult.instance.ClearDirectFXEffect();
		}

		//************************************************************
		/*!
		 * @brief 演出実行：入場
		 */
		//************************************************************
		public override void AppearMain()
		{
			StartCoroutine( Co_Appear() );
		}
		IEnumerator Co_Appear()
		{
			SchoolDatabase sdb = Database.Instance.school;

			// 基幹レイアウトアニメ
			m_animInOutAbs.StartSiblingAnimIn();
			// This requires Refresh to have run, because m_resultData is read directly without a
			// null check.
			m_animRarityAbsList[m_resultData.rarity].StartSiblingAnimIn();
			if( m_animNewAbs.enabled ){
				m_animNewAbs.StartSiblingAnimIn();
			}


			// モデルを表示・配置 TIPS:トレジャーボックスから取り出したように見せる
			DyConst.EquipmentType	equipType = DyUtility.GetEquipType( m_resultData.itemID );
			// The model is taken from the shared buffer by the player chara ID given to Refresh.
			DyPlayer dyPlayer = GachaResult.GetModelFromBuffer( m_execDyPlayerCharaID );
			dyPlayer.SetActive( true );
			// The weapon is shown only when the drawn item's equipment type is Weapon.
			dyPlayer.SetDisplayWeapon( equipType == DyConst.EquipmentType.Weapon );
			dyPlayer.transform.localPosition	= gachaSetting.gachaResultModelPosition + gachaSetting.gachaResultOffsetPosition;
			dyPlayer.transform.localRotation	= Quaternion.Euler( gachaSetting.gachaResultModelRotation );

			// モーションを再生
			GachaResult.CallGachaMotion( dyPlayer, dyPlayer.CharacterID, equipType );


			// 描画フラグON
			for( int i = 0; i < m_uiModelImages.Count; ++i ){
				// The render texture only shows once these images are enabled, after the model is
				// placed and its motion has started.
				m_uiModelImages[i].enabled = true;
			}

			// エフェクト再生
			GachaResult.instance.PlayDirectFXEffect( (DyConst.Rarity)m_resultData.rarity, true );


			// 演出待ち
			while( isPlayTransition == true ){ yield return null; }

			// NEWマークのループモーション開始
			if( m_animNewAbs.enabled ){
				// The logo loop starts only after every transition checked by isPlayTransition has
				// ended.
				m_animNewAbs.StartSiblingAnimLoop( "logo_" );
			}
		}

		//************************************************************
		/*!
		 * @brief 演出実行：退場
		 */
		//************************************************************
		public override void LeaveMain()
		{
			// 基幹レイアウトアニメ
			if( m_animInOutAbs.enabled ){
				m_animInOutAbs.StartSiblingAnimOut();
				// LeaveMain may run before any Refresh, so the rarity animation is skipped when
				// there is no result data.
				if( m_resultData != null ){
					m_animRarityAbsList[m_resultData.rarity].StartSiblingAnimOut();
				}
				if( m_animNewAbs.enabled ){
					m_animNewAbs.StartSiblingAnimOut();
				}
			}

			// エフェクトを破棄
			GachaResult.instance.ClearDirectFXEffect();
		}


		//************************************************************
		/* !
		 * @brief ボタンが押された時に呼ばれる
		 */
		//************************************************************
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
