/*
 * Shows the PvP versus screen for the user's and the enemy's formations. Both SortieData objects
 * are created in InitializeFromLayout. Callers fill them and set the player manager before the
 * window opens. Co_Open loads the VersusSetting asset through the asset manager's callback,
 * restarts and fills the view, waits for its refresh, then shows it and starts a timer that closes
 * the window after the setting's wait time. A finished touch closes it sooner. Co_Close stops the
 * timer, tears the view down, unloads the asset and empties both formations.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LandeLor.Game.Dy.Pvp {


	/// <summary>
	/// ＰＶＰ　vs. ウィンドウ.
	/// </summary>
	public class VersusWindow : LandeLor.Game.Common.WindowBase
	{
		//----------------------------------------------------------------
		// クラス定義
		//----------------------------------------------------------------

		public class SortieData
		{
			//----------------------------------------------------------------
			// プロパティ
			//----------------------------------------------------------------

			/// <summary>
			/// メンバーリストを取得する.
			/// </summary>
			public List<LandeLor.Game.Common.CharacterStatusData> memberList{get; private set;}

			/// <summary>
			/// ユーザー名.
			/// </summary>
			public string userName = string.Empty;
			/// <summary>
			/// リーダーのキャラＩＤ.
			/// </summary>
			public int leaderCharaID = -1;

			//----------------------------------------------------------------
			// クラスメソッド
			//----------------------------------------------------------------

			/// <summary>
			/// コンストラクタ
			/// </summary>
			public SortieData()
			{
				// The list must exist before Clear runs, because Clear empties it.
				memberList = new List<LandeLor.Game.Common.CharacterStatusData>();
				Clear();
			}

			/// <summary>
			/// 編成データを追加.
			/// </summary>
			/// <param name="_data"></param>
			public void AddMember( LandeLor.Game.Common.CharacterStatusData _data )
			{
				LandeLor.Game.Common.CharacterStatusData addData = new LandeLor.Game.Common.CharacterStatusData();
				// The list gets a new instance filled by CopyTo, not the passed object. A null
				// argument throws here.
				_data.CopyTo( addData );
				memberList.Add( addData );
			}

			/// <summary>
			/// 編成データを追加.
			/// </summary>
			/// <param name="_data"></param>
			public void AddMember( LandeLor.Game.Common.PvpCharacterData _data )
			{
				// Only the character, level, weapon and dress fields are set. Other fields such as
				// wearDressOwnerID, which the view reads when loading models, keep their defaults.
				LandeLor.Game.Common.CharacterStatusData addData = new LandeLor.Game.Common.CharacterStatusData();
				addData.characterID = _data.characterId;
				addData.characterLv = _data.Lv;
				addData.equipWeaponID = _data.equipmentWeaponId;
				addData.equipWeaponLv = _data.equipmentWeaponLv;
				addData.wearDressID = _data.wearingDressId;
				addData.wearDressLv = _data.wearingDressLv;
				memberList.Add( addData );
			}

			/// <summary>
			/// リーダーキャラのステータス情報を取得.
			/// </summary>
			/// <returns></returns>
			public LandeLor.Game.Common.CharacterStatusData GetLeaderCharaStatusData()
			{
				// After Clear the leader ID is -1, so this returns null unless a member has ID -1.
				return GetCharaStatusData( leaderCharaID );
			}

			/// <summary>
			/// キャラのステータス情報を取得.
			/// </summary>
			/// <param name="_id"></param>
			/// <returns></returns>
			public LandeLor.Game.Common.CharacterStatusData GetCharaStatusData( int _id )
			{
				// This is a linear search, and if IDs repeat the first match is returned.
				for( int i = 0; i < memberList.Count; i ++ )
				{
					if( memberList[i].characterID == _id ) {
						return memberList[i];
					}
				}
				return null;
			} 

			/// <summary>
			/// クリア.
			/// </summary>
			public void Clear()
			{
				userName = string.Empty;
				leaderCharaID = -1;
				memberList.Clear();
			}
		}

		//----------------------------------------------------------------
		// Serialize変数
		//----------------------------------------------------------------

		/// <summary>
		/// 自分のビューへの参照.
		/// </summary>
		[SerializeField()]
		VersusWindowView	m_myView;

		//----------------------------------------------------------------
		// メンバ変数
		//----------------------------------------------------------------

		// プレイヤーマネージャ.
		DyPlayerManager			m_playerMgr;
		// アセットのロードのためのハッシュ値.
		int						m_loadassetHash;

		// ロード済みのアセット群.
		Dictionary<string, UnityEngine.Object>	m_loadedAssets;

		// 表示コルーチン.
		System.Collections.IEnumerator				m_workWait;

		//----------------------------------------------------------------
		// コンストラクタ
		//----------------------------------------------------------------

		public VersusWindow()
		{
		}

		//----------------------------------------------------------------
		// プロパティ
		//----------------------------------------------------------------

		// アセットで取り出したVersusSettingの参照
		private VersusSetting versusSetting
		{
			get
			{
				// This is null before the asset callback has run and after Close has emptied the
				// dictionary.
				if( m_loadedAssets != null && m_loadedAssets.ContainsKey("VersusSetting") ) {
					return m_loadedAssets["VersusSetting"] as VersusSetting;
				}
				return null;
			}
		}

		/// <summary>
		/// ユーザー編成情報を取得する.
		/// </summary>
		public SortieData userSortieData{get; private set;}

		/// <summary>
		/// 敵編成データを取得する.
		/// </summary>
		public SortieData enemySortieData{get; private set;}

		//================================================================
		// メソッド
		//================================================================

		public override bool InitializeFromLayout( LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan )
		{
			base.InitializeFromLayout( layout, uvMan );
			// Both objects are created once here and reused on every open, because Close only
			// empties them.
			userSortieData = new SortieData();
			enemySortieData = new SortieData();
			return true;
		}

		//----------------------------------------------------------------
		// Public メソッド

		/// <summary>
		/// プレイヤー取得する.
		/// </summary>
		/// <param name="_playerMgr"></param>
		public void SetPlayerManager( DyPlayerManager _playerMgr )
		{
			m_playerMgr = _playerMgr;
		}

		//----------------------------------------------------------------
		// ウィンドウ遷移メソッドオーバーライド

		/// <summary>
		/// Opening処理時のコルーチン.
		/// </summary>
		protected override System.Collections.IEnumerator Co_Open()
		{
			// The prior indicator state is recorded so the indicator is hidden afterwards only if
			// it was not already showing.
			bool isShowIndicator = LanbeTix.Singleton<LandeLor.Game.Common.IndicatorController>.Instance.IsShowIndicator();
			LanbeTix.Singleton<LandeLor.Game.Common.IndicatorController>.Instance.Show();

			// The setting must load first, because the view reads versusSetting when it positions
			// models.
			yield return StartCoroutine( Co_LoadSettingAsset() );

			// The restart creates the view's render cameras, which the model loading needs.
			yield return StartCoroutine( Co_RestartView( m_myView ) );

			// These must be set before Refresh, because the view's refresh coroutine reads them.
			m_myView.SetPlayerManager( m_playerMgr );
			m_myView.SetUserSortieData( userSortieData );
			m_myView.SetEnemySortieData( enemySortieData );

			m_myView.Refresh();
			// The view clears this flag at the end of its refresh coroutine.
			while( m_myView.isRefreshing_ ){
				yield return null;
			}

			if( !isShowIndicator ) {
				LanbeTix.Singleton<LandeLor.Game.Common.IndicatorController>.Instance.Hide();
			}
			yield return StartCoroutine( Co_AppearView( m_myView ) );

			// 待機コルーチン.
			m_workWait = Co_WaitClose();
			// The handle is kept so Co_Close can stop the timer.
			StartCoroutine( m_workWait );
		}

		/// <summary>
		/// Closing処理時のコルーチン.
		/// </summary>
		protected override System.Collections.IEnumerator Co_Close()
		{
			// 表示コルーチン終了.
			if( m_workWait != null ){
				// Stopping the timer keeps it from calling CloseOwn again while the window is
				// closing.
				StopCoroutine( m_workWait );
				m_workWait = null;
			}
			yield return StartCoroutine( Co_LeaveView( m_myView ) );

			yield return StartCoroutine( Co_ClearView( m_myView ) );

			// The asset is only unloaded if it was loaded. The view's reference is cleared first
			// so the view does not hold the unloaded setting.
			if( versusSetting != null ) {
				m_myView.versusSetting = null;

				m_loadedAssets.Clear();
				// The hash returned by Load identifies which load to release.
				LanbeTix.SingletonBehaviour<LandeLor.Game.Common.GameAssetManager>.Instance.Unload( m_loadassetHash, true );
			}

			m_playerMgr = null;;
			// The formations are emptied but kept, so the next open can refill them.
			userSortieData.Clear();
			enemySortieData.Clear();
		}

		//----------------------------------------------------------------
		// コルーチン

		/// <summary>
		/// 演出終了待ち.
		/// </summary>
		/// <returns></returns>
		IEnumerator Co_WaitClose()
		{
			// This needs versusSetting to be loaded. The window closes itself after waitTime
			// seconds.
			yield return new WaitForSeconds( versusSetting.waitTime );
			// 自分を閉じる.
			CloseOwn();
		}

		/// <summary>
		/// 設定情報のロードコルーチン.
		/// </summary>
		private IEnumerator Co_LoadSettingAsset()
		{
			// The load callback slot is shared, so another load in progress is allowed to finish
			// first.
			while( LanbeTix.SingletonBehaviour<LandeLor.Game.Common.GameAssetManager>.Instance.isLoading )		// ロード中なら待つ.
			{
				yield return null;
			}

			// Null marks the asset as not yet loaded. The callback's assignment is what ends the
			// wait below.
			m_loadedAssets = null;
			// アセット群ロード終了時に呼ばれるメソッドのデリゲートを設定
			LanbeTix.SingletonBehaviour<LandeLor.Game.Common.GameAssetManager>.Instance.loadedCallback = Co_AssetloadCallback;

			// アセットのロード処理
			m_loadassetHash = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.GameAssetManager>.Instance.Load( LandeLor.Game.Common.GameAssetManager.FileType.MenuSetting, LandeLor.Game.Common.MenuSettingAssetLabel.VersusMenu );

			// アセットが準備できるまで待つ.(アセットリストが準備できるまで)
			while( m_loadedAssets == null ) {
				// The wait polls once per frame until Co_AssetloadCallback builds the dictionary.
				yield return null;
			}

			m_myView.versusSetting = versusSetting;
		}

		/// <summary>
		/// アセットロード後に呼ばれる.
		/// </summary>
		/// <param name="_loaded"></param>
		IEnumerator Co_AssetloadCallback( UnityEngine.Object[] _loaded )
		{
			// Assets are keyed by object name, and Dictionary.Add throws if two assets share a
			// name.
			m_loadedAssets = new Dictionary<string, UnityEngine.Object>();
			foreach( UnityEngine.Object obj in _loaded ){
				m_loadedAssets.Add( obj.name, obj );
			}
			yield break;
		}

		/// <summary>
		/// タッチされた時.
		/// </summary>
		/// <param name="_state"></param>
		/// <param name="_touchInfo"></param>
		/// <param name="_results"></param>
		public override void CallbackTouch(
			LandeLor.Game.Common.UITouchManager.State _state
			, LanbeTix.TouchInfo _touchInfo
			, List<GameObject> _results) {

			// Touches only count when this window is the current one, visible and not
			// mid-transition.
			if( LanbeTix.SingletonMonoBehaviour<LandeLor.Game.Common.WindowManager>.Instance.currentWindow != this ) {
				return;
			}
			if( !isVisible ) {
				return;
			}
			if( isTransition ) {
				return;
			}

			// Releasing a touch closes the window before the timer runs out.
			if( _state == LandeLor.Game.Common.UITouchManager.State.End ) {
				// 自分自身を閉じる.
				CloseOwn();
			}
		}
	}
}
