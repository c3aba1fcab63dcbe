/*
 * Owns every particle-effect pool in the scene, keyed by an int register. Built-in effects use
 * their eType ordinal as the key and the matching m_prefabList entry as the prefab. Custom effects
 * get the lowest free key from CUSTOM_START upward. Callers create a pool, allocate or clear
 * effects by register, and dispose the pool when done; OnDestroy disposes whatever is left. Awake
 * hands this manager to the DyFxTouch on the same object, which then creates its own touch pool.
 */
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Core;

namespace LandeLor.Game.Dy
{
	public class DyFxManager : MonoBehaviour
	{
		public const int POOL_COUNT = 64;




		/// <summary>
		/// First key for custom pools. eType ordinals stay far below it, so the two key ranges do
		/// not collide.
		/// </summary>
		public const int CUSTOM_START = 1000;




		[SerializeField]
		private DyFxParticleObject[]	m_prefabList;




		private DyFxTouch		m_touch;




		/// <summary>
		/// A null value marks a key reserved by ReservePool with no pool behind it.
		/// </summary>
		private Dictionary<int,Pool<DyFxParticleObject>>	m_dicPool	= new Dictionary<int,Pool<DyFxParticleObject>>( POOL_COUNT );



		public enum eAssetBundle{
			active_touch,	//アクティブモード　シーン－タッチエフェクト
			gacha,		//ガチャモード－ガチャ排出演出
			gacha_result,	//ガチャモード－ガチャ結果
		}

		/// <summary>
		/// CreatePool(eType) uses the ordinal as an index into m_prefabList, so members must stay
		/// in the same order as that array.
		/// </summary>
		public enum eType
		{
			TOUCH_NORMAL,           //! タッチ
			TOUCH_NADE,             //! なで
			TOUCH_TAP,              //! ダブルクリック

			EVENT_3STARS_R,         //! 星　右向き
			EVENT_FLOWER_01,
			EVENT_GURUGURU_B_R,
			EVENT_GURUGURU_W_R,     //! ぐるぐる　白色
			EVENT_IMPACT_01,        //! 衝突
			EVENT_SIGH_L,           //! ため息　左向き
			EVENT_SWEAT_R,          //! 汗粒　右向き
			EVENT_WARAI_L,          //! 笑
			EVENT_WARAI_R,          //! 笑
			EVENT_ANGER_SMOKE_L,    //! 怒り煙　左向き
			EVENT_EXCLAMATION_L,    //! ！
			EVENT_ODOROKI_01_L,     //! 驚き
			TOUCH_FLOWER,           //!  タッチ　花
			TOUCH_HEART,            //!  タッチ　ハート
			TOUCH_SMOKE,            //!  タッチ　煙
			EVENT_3STARS_L,         //! 星　左向き
			EVENT_ANGER_SMOKE_R,    //! 怒り煙　右向き
			EVENT_EXCLAMATION_R,    //! ！
			EVENT_GURUGURU_B_L,     //! ぐるぐる　黒
			EVENT_GURUGURU_W_L,     //! ぐるぐる　白
			EVENT_ODOROKI_01_R,     //! 驚き
			EVENT_SIGH_R,           //! ため息　右向き
			EVENT_SWEAT_L,           //! 汗粒　左向き
			EVENT_CANVERSATION_L_L, //! 会話　左向き　中
			EVENT_CANVERSATION_L_R, //! 会話　右向き　中
			EVENT_CANVERSATION_S_L, //! 会話　左向き　小
			EVENT_CANVERSATION_S_R, //! 会話　右向き　小
			EVENT_ANGER_THUNDER_L_L, //! 怒り　左向き　中　
			EVENT_ANGER_THUNDER_L_R, //! 怒り　右向き　中　
			EVENT_ANGER_THUNDER_S_L, //! 怒り　左向き　小　
			EVENT_ANGER_THUNDER_S_R, //! 怒り　右向き　小
			EVENT_CHATTER_L, //! お喋り　左向き
			EVENT_CHATTER_R, //! お喋り　右向き　
			EVENT_DEPRESSED_L, //! しょんぼり　左向き
			EVENT_DEPRESSED_R, //! しょんぼり　右向き
			EVENT_NOTICE_L, //! 気づき　左向き
			EVENT_NOTICE_R, //! 気づき　右向き
			EVENT_WORRY_L, //! 悩み　左向き
			EVENT_WORRY_R, //! 悩み　右向き
			EVENT_ZZZ_L, //! 眠気　左向き
			EVENT_ZZZ_R, //! 眠気　右向き
			EVENT_DEPRESSED_C, //! しょんぼり　中央向き
			GACHA_RESULT_PRIME,	//! プライム確定演出
			GACHA_RESULT_MID,	//! ミドル確定演出
			GACHA_RESULT_NORMAL,	//! ノーマル演出
			GACHA_RESULT_PRIME_11Shot,	//! プライム確定演出　１１連
			GACHA_RESULT_MID_11Shot,	//! ミドル確定演出　１１連
			GACHA_RESULT_NORMAL_11Shot,	//! ノーマル演出　１１連
			GACHA_RESULT_11Shot_Total_BG,	//! １１連総まとめ演出
			GACHA_SELECT_GLITTER,	//! ガチャ選択画面で文字の周りにキラキラ表示するエフェクト
			EVENT_NAMAKO_LINE,		// なまこイベント！
			EVENT_CHOCO_BANANA,		// チョコ掃除！
			EVENT_PERO_CANDY,		// ペロキャンイベント　紫
			EVENT_SPA_STEAM,		// スパ蒸気イベント　
			EVENT_SPA_STEAM2,		// スパ蒸気イベント　シズカ
			GACHA_CHARA_APPEAR, // ガチャモードで風や波で出てくるキャラのエフェクト
			EVENT_WEATHER_SNOW,
			CUSTOM_0,             //! Resouce/Custom/効果パーティクル
		}




		/// <summary>
		/// Casts the index to eAssetBundle and returns the member name, so 1 gives "gacha".
		/// </summary>
		public static string GetAssetBundleName( int index )
		{
			var e = (eAssetBundle) index;
			return e.ToString();
		}




		#region Propaty

		public DyFxTouch Touch		{ get { return m_touch; } }




		public int PoolCount		{ get { return m_dicPool.Count; } }

		#endregion




		#region Monobehaviour
		//================================================================================
		// Monobehaviour
		//================================================================================
		private void Awake()
		{
			m_touch = GetComponent<DyFxTouch>();
			m_touch.FxManager = this;
		}




		private void Start()
		{
			if ( DyScene.Instance != null ) { DyScene.Instance.FxManager = this; }
		}




		private void OnDestroy()
		{
			// Release removes the touch pool from m_dicPool, so it runs before the loop. Removing
			// an entry while the dictionary is being enumerated would throw.
			m_touch.Release();
			foreach ( var kvp in m_dicPool )
			{
				if ( kvp.Value != null ) { kvp.Value.Dispose(); }
			}
			m_dicPool.Clear();
		}
		#endregion




		#region Pool
		/// <summary>
		/// Scans upward from CUSTOM_START for the first unused key and reuses gaps: with 1000 and
		/// 1002 taken, it returns 1001.
		/// </summary>
		private int GetRegister()
		{
			int reg = CUSTOM_START;
			while ( m_dicPool.ContainsKey( reg ) ) { ++reg; }
			return reg;
		}




		public int ReservePool()
		{
			int reg = GetRegister();
			m_dicPool.Add( reg, null );	// タグだけ。実データはなし。
			return reg;
		}




		/// <summary>
		/// Dictionary.Add throws if this type already has a pool, so each type can be created only
		/// once until it is disposed.
		/// </summary>
		public int CreatePool( eType type, int capacity )
		{
			int reg = (int) type;
			var pool = new Pool<DyFxParticleObject>();
			pool.prefab = m_prefabList[ reg ];
			pool.capacity = capacity;
			pool.Create( type.ToString() + "_", gameObject );
			m_dicPool.Add( reg, pool );
			return reg;
		}




		public int CreatePool( DyFxParticleObject eff, int capacity, int reg=-1 )
		{
			if ( reg < 0 ) { reg = GetRegister(); }

			var pool = new Pool<DyFxParticleObject>();
			pool.prefab = eff;
			pool.capacity = capacity;
			pool.Create( reg.ToString() + "_", gameObject );

			// Removing before adding lets a caller pass a key from ReservePool, whose placeholder
			// is null, without Add throwing.
			m_dicPool.Remove( reg );
			m_dicPool.Add( reg, pool );
			return reg;
		}




		public void DisposePool( int register )
		{
			if ( m_dicPool.ContainsKey( register ) )
			{
				if ( m_dicPool[ register ] != null ) { m_dicPool[ register ].Dispose(); }
				m_dicPool.Remove( register );
			}
		}




		public void DisposePool( eType type )
		{
			DisposePool( (int) type );
		}




		public List<int> CreatePool( DyFxCustomList customList, List<int> capaList )
		{
			var regList = new List<int>( customList.Count );

			// Each CreatePool call adds its key before the next GetRegister runs, so the entries
			// get distinct keys in list order.
			for ( int i=0; i<customList.Count; ++i )
			{
				int reg = CreatePool( customList.Get( i ), capaList[ i ] );
				regList.Add( reg );
			}
			return regList;
		}




		public List<int> CreatePool( DyFxCustomList customList, int capacity=1 )
		{
			var capaList = new List<int>( customList.Count );
			
			for ( int i=0; i<customList.Count; ++i )
			{
				capaList.Add( capacity );
			}
			return CreatePool( customList, capaList );
		}




		public void DisposePool( List<int> register )
		{
			for ( int i=0; i<register.Count; ++i )
			{
				DisposePool( register[ i ] );
			}
		}




		public DyFxParticleObject Alloc( int register )
		{
			// The register must name a created pool; a missing key throws KeyNotFoundException.
			return m_dicPool[ register ].Alloc();
		}




		public DyFxParticleObject Alloc( eType type )
		{
			return Alloc( (int) type );
		}




		public DyFxParticleObject AllocForce( int register )
		{
			return m_dicPool[ register ].AllocForce();
		}




		public DyFxParticleObject GetOrigin( eType type )
		{
			return m_dicPool[ (int) type ].prefab;
		}



		public void ForEach( int register, System.Action<DyFxParticleObject> action )
		{
			Pool<DyFxParticleObject> pool;
			// Missing keys, reserved placeholders and pools not yet created are skipped silently.
			if ( m_dicPool.TryGetValue( register, out pool ) && pool != null && pool.IsCreated )
			{
				pool.ForEach( action );
			}
		}




		public void Clear( int register )
		{
			// Each effect the pool visits is deactivated and then returned with Free.
			ForEach( register, eff => { eff.gameObject.SetActive( false ); eff.Free(); } );
		}




		public void Clear( eType type )
		{
			Clear( (int) type );
		}




		public void Clear()
		{
			// Clear(int) only touches pooled objects, not the dictionary, so enumerating the keys
			// here leaves the collection unchanged.
			foreach ( var kvp in m_dicPool )
			{
				Clear( kvp.Key );
			}
		}
		#endregion
	}
}
