/*
 * Shows the two leaders as 3D models inside UI images, and fills each side's panel. Co_Restart
 * makes one camera, rendering to a texture, per parameter panel. Refresh runs Co_Refresh, which
 * updates the panels' text and then runs Co_LoadModel. Co_LoadModel loads both leaders through the
 * player manager, shows each camera's texture in its panel, and places the camera and character
 * using versusSetting. The player manager, both formations and versusSetting must be set, and
 * Co_Restart must have run, before Refresh. Co_Clear stops loading, destroys the textures and
 * frees the cameras.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LandeLor.Game.Dy.Pvp {
	/// <summary>
	/// PvP Versusウィンドウビュー.
	/// </summary>
	public class VersusWindowView : UIObject
	{
		//----------------------------------------------------------------
		// Serialize変数
		//----------------------------------------------------------------
		//----------------------------------------------------------------
		// private
		[SerializeField()]	List<VsPlayerParamParts>	m_paramCompList;
		//----------------------------------------------------------------

		//----------------------------------------------------------------
		// メンバ変数
		//----------------------------------------------------------------

		/// <summary>
		/// プレイヤーマネージャ参照.
		/// </summary>
		DyPlayerManager m_playerMgr;

		/// <summary>
		/// 使用カメラリスト.
		/// </summary>
		List<Camera> m_cameraList = new List<Camera>();

		/// <summary>
		/// ロード済みのプレイヤーリスト.
		/// </summary>
		List<DyPlayer> m_loadedPlayerList = new List<DyPlayer>();

		/// <summary>
		/// ロード・表示コルーチンのワーク.
		/// </summary>
		IEnumerator m_workLoad;

		/// <summary>
		/// ユーザー編成データ参照.
		/// </summary>
		VersusWindow.SortieData m_userSortieData;

		/// <summary>
		/// 敵編成データ参照.
		/// </summary>
		VersusWindow.SortieData m_enemySortieData;

		/// <summary>
		/// 表示ワーク.
		/// </summary>
		IEnumerator m_work;

		//----------------------------------------------------------------
		// コンストラクタ
		//----------------------------------------------------------------
		public VersusWindowView()
		{
		}

		//----------------------------------------------------------------
		// プロパティ
		//----------------------------------------------------------------

		/// <summary>
		/// 演出設定変数.
		/// </summary>
		/// <returns></returns>
		public VersusSetting versusSetting{get; set;}

		//================================================================
		// メソッド
		//================================================================
		/// <summary>
		/// XmlによるUI情報設定
		/// </summary>
		public override bool InitializeFromLayout( LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan )
		{
			base.InitializeFromLayout( layout, uvMan );

			// This root drives the view's in and out animation.
			m_animInOutAbs = ( layout.FindViewByExId( "root_1_vs_name_player" ) as LanbeTix.Gfx.AbsoluteLayout );

			return true;
		}

		/// <summary>
		/// リスタートコルーチン.
		/// </summary>
		public override System.Collections.IEnumerator Co_Restart()
		{
			AddRefreshCount();

			//---
			for( int i = 0; i < m_paramCompList.Count; i ++ ) {				
				// キャラクター表示テクスチャ作成.
				Vector2 texSize = m_paramCompList[0].modelImage.rectTransform.sizeDelta;

				// The render texture has a 24-bit depth buffer.
				RenderTexture renderTex = new RenderTexture( (int)texSize.x, (int)texSize.y, 24 );
				renderTex.enableRandomWrite = false;

				Camera cam = null;
				// The camera is assigned inside the load callback and used only after the load
				// coroutine has finished.
				yield return StartCoroutine( Co_LoadUIObjectPref(LandeLor.Game.Common.UIAssetManager.Type.MenuModelCamera, ( GameObject loadGo )=>{
					cam = loadGo.GetComponent<Camera>();
				}, true));

				LandeLor.Game.Common.SchoolDatabase sdb = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.school;

				cam.targetTexture = renderTex;

				// Each camera stays inactive until its model is loaded in Co_LoadModel.
				cam.gameObject.SetActive( false );
				cam.transform.SetParent( GameManager.Instance.uiAssetManager.transform, false );

				// Camera list indices match panel indices, and Co_LoadModel relies on that
				// pairing.
				m_cameraList.Add( cam );
			}

			SubRefreshCount();
		}
		/// <summary>
		/// パーツのクリア.
		/// </summary>
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			// Loading is stopped first so it cannot use cameras that are being freed.
			ForceKillLoadModelTask();

			{
				for( int i = 0; i < m_paramCompList.Count; i ++ ){
					VsPlayerParamParts param = m_paramCompList[i];
					param.modelImage.enabled = false;
					param.modelImage.texture = null;
				}
			}

			//---
			if( m_cameraList != null ){
				for( int i = 0; i < m_cameraList.Count; i ++ ){
					Camera cam = m_cameraList[i];

					// The texture is detached from the camera before it is destroyed.
					if( cam.targetTexture != null ) {
						RenderTexture tex = cam.targetTexture;
						cam.targetTexture = null;
						Object.DestroyImmediate( tex );
					}

					yield return StartCoroutine( Co_FreePrefab(LandeLor.Game.Common.UIAssetManager.Type.MenuModelCamera, cam.gameObject) );
				}
				// The list is emptied only after every camera is freed, so a later Co_Restart
				// starts fresh.
				m_cameraList.Clear();
			}

			m_playerMgr = null;
			m_loadedPlayerList.Clear();

			SubRefreshCount();
		}

		/// <summary>
		/// ロードタスクを中止する.
		/// </summary>
		public void ForceKillLoadModelTask()
		{
			if( m_workLoad != null ){
				StopCoroutine( m_workLoad );
				m_workLoad = null;
			}
		}

		//--------------------------------------------------------
		// プレイヤー取得
		public void SetPlayerManager( DyPlayerManager _playerMgr )
		{
			m_playerMgr = _playerMgr;
		}

		/// <summary>
		/// ユーザー編成データのセット.
		/// </summary>
		/// <param name="_data"></param>
		public void SetUserSortieData( VersusWindow.SortieData _data )
		{
			m_userSortieData = _data;
		}

		/// <summary>
		/// 敵編成データのセット.
		/// </summary>
		/// <param name="_data"></param>
		public void SetEnemySortieData( VersusWindow.SortieData _data )
		{
			m_enemySortieData = _data;
		}

		//--------------------------------------------------------
		// UI更新.

		/// <summary>
		/// 更新.
		/// </summary>
		public void Refresh()
		{
			// A refresh that is still running is replaced, and isRefreshing_ stays true until the
			// new one ends.
			if( m_work != null ) {
				StopCoroutine( m_work );
			}
			m_work = Co_Refresh();
			StartCoroutine( m_work );
		}

		/// <summary>
		/// 更新コルーチン.
		/// </summary>
		IEnumerator Co_Refresh()
		{
			// 更新中.
			isRefreshing_ = true;

			// ロード・表示コルーチン強制終了.
			ForceKillLoadModelTask();

			// 表示更新.
			RefreshUI();

			// キャラのUI更新.
			m_workLoad = Co_LoadModel();

			// The load coroutine's handle is kept so ForceKillLoadModelTask can stop it from
			// outside.
			yield return StartCoroutine( m_workLoad );

			// 終了.
			m_work = null;
			isRefreshing_ = false;
		}

		/// <summary>
		/// UIの更新.
		/// </summary>
		void RefreshUI()
		{
			for( int i = 0, count = m_paramCompList.Count; i < count; i ++ ){
				VsPlayerParamParts param = m_paramCompList[i];
				if( i == 0 ){
					// Panel 0 shows the user, and every other panel shows the enemy.
					param.userSortieData = m_userSortieData;
				} else {
					param.userSortieData = m_enemySortieData;
				}
				param.UpdateDisplay();
			}
		}

		IEnumerator Co_LoadModel()
		{
			int statusCount = m_paramCompList.Count;
			{
				for( int statusIdx = 0; statusIdx < statusCount; statusIdx ++ ){
					VsPlayerParamParts param = m_paramCompList[statusIdx];
					// All images and cameras are hidden before loading so earlier models do not
					// stay on screen.
					param.modelImage.enabled = false;

					Camera cam = m_cameraList[statusIdx];
					cam.gameObject.SetActive( false );
				}
			}

			// Loads already running in the manager are allowed to finish first.
			while( m_playerMgr.IsLoading ){
				yield return null;
			}

			List<DyPlayerManager.CharaLoadInfo>	loadInfoList = new List<DyPlayerManager.CharaLoadInfo>();
			List<int> loadIDList = new List<int>();

			LandeLor.Game.Common.CharacterStatusData[] charaDataList =
				new LandeLor.Game.Common.CharacterStatusData[]
				{
					m_userSortieData.GetLeaderCharaStatusData(),
					m_enemySortieData.GetLeaderCharaStatusData(),
				};

			for( int charaIdx = 0; charaIdx < charaDataList.Length; charaIdx ++ )
			{
				LandeLor.Game.Common.CharacterStatusData status = charaDataList[charaIdx];
				if( status == null ){
					continue;
				}

				DyPlayerManager.CharaLoadInfo loadInfo = new DyPlayerManager.CharaLoadInfo();
				// Adding charaIdx*100 gives the enemy leader a distinct ID even when it is the
				// same character. For example, character 12 becomes 12 for the user and 112 for
				// the enemy, and the later % 100 gives 12 back. This round trip works only for IDs
				// below 100.
				loadInfo.charaId = (int)status.characterID + (charaIdx*100);
				loadInfo.ownerId = status.wearDressOwnerID;
				loadInfo.weaponId = status.equipWeaponID;
				loadInfo.weaponLv = status.equipWeaponLv;
				loadInfo.costumeId = status.wearDressID;
				loadInfo.costumeLv = status.wearDressLv;

				loadInfoList.Add( loadInfo );
				loadIDList.Add( loadInfo.charaId );
			}

			// Both leaders are requested in one call. Leaders that were null are absent from the
			// list.
			m_playerMgr.Load(
				loadInfoList,
				LandeLor.Game.Dy.Battle.DyDefine.LayerType.Character1,
				-1 );


			while( m_playerMgr.IsLoading ){
				yield return null;
			}

			{
				// Slots follow loadInfoList. If the user leader was null, the enemy model uses
				// slot 0's image, camera and transforms.
				for( int statusIdx = 0; statusIdx < loadInfoList.Count; statusIdx ++ ){
					DyPlayerManager.CharaLoadInfo loadInfo = loadInfoList[statusIdx];

					DyPlayer player = m_playerMgr.GetPlayerScript( loadInfo.charaId );
					if( player != null ){
						m_loadedPlayerList.Add(player);

						VsPlayerParamParts param = m_paramCompList[statusIdx];
						param.modelImage.enabled = true;

						Camera cam = m_cameraList[statusIdx];
						cam.gameObject.SetActive( true );

						param.modelImage.texture = cam.targetTexture;

						// 各値は演出設定から取る.
						TransformInfo charaTransInfo = versusSetting.charaTransList[statusIdx];
						TransformInfo camTransInfo = versusSetting.cameraTransList[statusIdx];
						float camFov = versusSetting.cameraFov;
						string motionNameFormat = versusSetting.motionNameFomat;

						// カメラを動かす
						cam.transform.localPosition = camTransInfo.position;
						// The rotate values are Euler angles in degrees.
						cam.transform.localRotation = Quaternion.Euler( camTransInfo.rotate );
						cam.fieldOfView = camFov;

						// キャラクター位置.
						player.SetActive( true );
						player.SetDisplayWeapon( true );
						player.transform.localPosition = charaTransInfo.position;
						player.transform.localRotation = Quaternion.Euler( charaTransInfo.rotate );
						// モーションセット.
						int charaID = loadInfo.charaId % 100;
						string motionName = string.Format( motionNameFormat, charaID );
						// The motion name is the setting's format filled with the character ID
						// once the side offset is removed.
						player.SetMotion( motionName, 0.01f, true, 1f );
					}
				}
			}

			// Clearing the handle turns a later ForceKillLoadModelTask into a no-op.
			m_workLoad = null;
		}
	}
}
