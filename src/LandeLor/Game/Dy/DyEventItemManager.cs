/*
 * Loads event item prefabs from asset bundles and keeps a pool of DyEventItem instances for each
 * item type. CreatePool loads the type table on its first call, maps the type to its bundle and
 * prefab name, then either loads that bundle or raises its reference count. It then builds a pool
 * and calls OnCreate on each item. Every load waits until GameAssetManager is idle, sets its
 * single loadedCallback and lets the callback store the result; m_loadAb tells LoadedData which
 * slot to fill. Unload and Release lower or force the bundle counts and hand bundles back to
 * GameAssetManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LandeLor.Core;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	public class DyEventItemManager : MonoBehaviour
	{
		/// <summary>アセットバンドルタイプ</summary>
		public enum eAssetBundle
		{
			/// <summary>
			/// Each value is both an index into m_abData and the bundle index passed to Load;
			/// type_table is the bundle that holds the type table itself.
			/// </summary>
			type_table = 0,
			normal,
			training,
			summer,
			sp_bg,
			school_festival,
			halloween,
			enemy,
			boss22_00,
			boss22_01,
			spa,
			christmas,
			boss25_01,
			cleaning,
			cooking,
			sengokunabe,
			boss28_00,
			boss28_01,
			valentine,
			boss29_00,
			pvp_locker,
			boss30_00,
			boss30_01,
			alice,
			hanami,
			boss31_00,
			boss31_01,
			boss32_00,
			boss32_01,
			enemy42,
			enemy43,
			enemy44,
			boss33_00,
			boss33_01,
			temp00,
			temp01,
			temp02,
			temp03,
			temp04,
		}

		/// <summary>イベントアイテムタイプ</summary>
		public enum eType
		{
			/// <summary>
			/// Item types serve as pool keys and as indices into the type table.
			/// </summary>
			normal_lunch_box = 0,
			normal_chopsticks,
			normal_portable_phone,
			training_kawara_00,
			training_kawara_01,
			training_ponpon,
			training_target,
			normal_pencil,
			normal_book_red,
			normal_sandwich,
			normal_dan_box,
			normal_lunch_box_good_0,
			normal_lunch_box_good_1,
			normal_lunch_box_poor_0,
			normal_book_brown,
			sp_bg_princess,
			normal_bread_poor_0,
			normal_bread_good_0,
			normal_bread_good_1,
			normal_salad,
			normal_fish,
			lunch_item_0,
			lunch_item_1,
			training_stick,
			training_watermelon_00,
			training_blind,
			training_watermelon_01,
			lunch_tableware,
			summer_frappe,
			summer_frappe_spoon,
			summer_yakisoba,
			summer_waribashi,
			summer_ramen,
			summer_map_bottle,
			summer_shell,
			summer_treature_map,
			summer_namako,
			summer_namako_don,
			training_tea_cup,
			training_tea_pot,
			training_tea_saucer,
			school_festival_omurice,
			school_festival_omurice_1,
			school_festival_omurice_2,
			school_festival_omurice_3,
			school_festival_spoon_on,
			school_festival_spoon_off,
			school_festival_choco_banana,
			school_festival_set_wood,
			school_festival_set_bush,
			halloween_candy,
			halloween_candybox,
			halloween_pumpkinhead,
			halloween_sewing_cloth,
			training_microphone,
			training_sensu,
			enemy_peeping,
			normal_cake_whole,
			boss22_00_body,
			boss22_01_body,
			spa_iwakage,
			spa_sponge,
			spa_oke,
			spa_monkey,
			normal_hero_drink,
			christmas_presentbox,
			christmas_socks_xm,
			christmas_socks_mi,
			christmas_socks_wh,
			christmas_socks_tb,
			christmas_socks_bl,
			christmas_socks_pa,
			christmas_socks_bo,
			christmas_handwarmer_L,
			christmas_handwarmer_R,
			training_xmas_tree,
			training_xmas_tree_deco,
			boss25_01_body,
			training_xmas_tree_ball,
			training_xmas_presentbox,
			christmas_desk,
			christmas_whisk,
			christmas_bowl,
			cleaning_zoukin,
			cooking_osechi,
			cooking_chopstick_off,
			cooking_cuttingboard,
			cooking_kitchenknife,
			cooking_shrimp,
			training_flyingdisc,
			cooking_chopstick_on,
			training_kuji_box,
			training_kuji_daikichi,
			training_kuji_kichi,
			cooking_kagamimochi,
			sengokunabe_food_mt_0,
			sengokunabe_food_mt_1,
			sengokunabe_food_mt_2,
			sengokunabe_food_sea_0,
			sengokunabe_food_sea_1,
			sengokunabe_food_sea_2,
			sengokunabe_food_suppon,
			sengokunabe_food_poison_0,
			sengokunabe_food_poison_1,
			sengokunabe_nabe,
			training_namako_top,
			training_namako_bottom,
			boss28_00_body,
			boss28_01_body,
			sengokunabe_chop_mt_0,
			sengokunabe_chop_mt_1,
			sengokunabe_chop_mt_2,
			sengokunabe_chop_sea_0,
			sengokunabe_chop_sea_1,
			sengokunabe_chop_sea_2,
			sengokunabe_chop_suppon,
			sengokunabe_chop_poison_0,
			sengokunabe_chop_poison_1,
			sengokunabe_kotatu,
			sengokunabe_suppon_home,
			valentine_choco_01,
			valentine_choco_02,
			valentine_choco_03,
			valentine_fondue,
			boss29_00_body,
			pvp_locker_manjuu,
			pvp_locker_table,
			pvp_locker_ground,
			boss30_00_body,
			boss30_01_body,
			alice_card_ace,
			alice_card_joker,
			alice_card_select,
			alice_table,
			alice_rabbit,
			training_futon,
			training_bin,
			training_sakazuki,
			hanami_blue_sheet_hit,
			boss31_00_body,
			boss31_01_body,
			boss32_00_body,
			boss32_01_body,
			enemy42_body,
			enemy43_body,
			enemy44_body,
			training_sword,
			boss33_00_body,
			boss33_01_body,
			/// <summary>
			/// COUNT is one past the last real type.
			/// </summary>
			COUNT,
			NONE = -1
		}

		/// <summary>アセットバンドルデータ</summary>
		private class AssetBundleData
		{
			/// <summary>
			/// Maps each loaded object's name to the object as a GameObject; non-GameObject assets
			/// map to null, and Add throws on duplicate names.
			/// </summary>
			private Dictionary<string, GameObject> m_dicObject = null;
			/// <summary>
			/// Starts at 0 on the first load and rises by one for each later CreatePool on the same
			/// bundle. Unload lowers it and releases the bundle once it drops below zero: two pools
			/// give 1, then the first Unload gives 0 and keeps the bundle, and the second gives -1
			/// and releases it.
			/// </summary>
			private int m_loadCount = 0;

			public AssetBundleData(Object[] objlist)
			{
				m_dicObject = new Dictionary<string, GameObject>(objlist.Length);

				for (int i = 0; i < objlist.Length; i++)
				{
					m_dicObject.Add(objlist[i].name, objlist[i] as GameObject);
				}

				m_loadCount = 0;
			}

			/// <summary>
			/// Load handle, set after loading and read only when the bundle is released.
			/// </summary>
			public int hash
			{
				private get;
				set;
			}

			public GameObject GetPrefab(string name)
			{
				GameObject result = null;
				if (m_dicObject.TryGetValue(name, out result))
				{
					return result;
				}
				return null;
			}

			public AssetBundleData Unload(bool isForce = false)
			{
				// Forcing sets the count to 0, so the decrement that follows always drops below
				// zero and releases the bundle.
				if (isForce)
				{
					m_loadCount = 0;
				}

				if (--m_loadCount < 0)
				{
					SingletonBehaviour<GameAssetManager>.Instance.Unload(hash, true);
					// Returns null once released, so the caller clears the slot.
					return null;
				}
				return this;
			}

			public void LoadCountUp()
			{
				++m_loadCount;
			}
		}

		/// <summary>
		/// Number of bundle kinds, which sizes m_abData.
		/// </summary>
		public static readonly int ASSET_BUNDLE_COUNT = LanbeTix.Utility.EnumCount<eAssetBundle>();
		public static string GetAssetBundleName(int index)
		{
			eAssetBundle ab = (eAssetBundle)index;
			// The bundle name is the enum identifier, such as "summer" for index 3.
			return ab.ToString();
		}

		/// <summary>昼食アイテムかどうか</summary>
		public static bool IsLunchItem(eType type)
		{
			bool result = type == eType.lunch_item_0 || type == eType.lunch_item_1 || type == eType.lunch_tableware;
			return result;
		}

		private const int SPARE_COUNT = 8;  // 配置に余裕を持たせるための指標
		/// <summary>
		/// Equal to the number of real item types; TYPE_COUNT adds 8 spare and is used as the
		/// initial capacity of m_pool.
		/// </summary>
		public const int TYPE_INNER_COUNT = (int)eType.boss33_01_body + 1;    // 中部座標リストタイプの数
		public const int TYPE_COUNT = TYPE_INNER_COUNT + SPARE_COUNT;    // リストタイプの数

		/// <summary>
		/// Bundle currently being loaded; set before Load so that LoadedData stores into the right
		/// slot.
		/// </summary>
		private eAssetBundle m_loadAb = eAssetBundle.type_table;
		private AssetBundleData[] m_abData = new AssetBundleData[ASSET_BUNDLE_COUNT];
		private Transform m_transform = null;
		private DyEventItemTypeTable m_typeTable = null;
		private Dictionary<int, Pool<DyEventItem>> m_pool = new Dictionary<int, Pool<DyEventItem>>(TYPE_COUNT);

		private void Awake()
		{
			m_transform = transform;
			m_typeTable = null;
		}

		private void Start()
		{
			// Registers with the scene only when one exists.
			if (DyScene.Instance != null)
			{
				DyScene.Instance.EventItemManager = this;
			}
		}

		/// <summary>プールを作る</summary>
		public IEnumerator CreatePool(int type, int capacity, System.Action<eAssetBundle> callback = null)
		{
			if (m_typeTable == null)
			{
				// Waits for any load in progress, because loadedCallback is one shared slot on
				// GameAssetManager.
				while (GameAssetManager.Instance.isLoading)
				{
					yield return null;
				}
				GameAssetManager.Instance.loadedCallback = LoadedTable;
				int hash = SingletonBehaviour<GameAssetManager>.Instance.Load(GameAssetManager.FileType.SchoolItem, (int)eAssetBundle.type_table);
				while (GameAssetManager.Instance.isLoading)
				{
					yield return null;
				}
				// LoadedTable has stored the table by now; its hash is kept for Release.
				m_typeTable.Hash = hash;
			}

			DyEventItemTypeTable.TypeTable typeTable = m_typeTable.Get(type);
			AssetBundleData abData = m_abData[(int)typeTable.assetBundle];
			if (abData == null)
			{
				while (GameAssetManager.Instance.isLoading)
				{
					yield return null;
				}
				m_loadAb = typeTable.assetBundle;
				GameAssetManager.Instance.loadedCallback = LoadedData;
				int hash = SingletonBehaviour<GameAssetManager>.Instance.Load(GameAssetManager.FileType.SchoolItem, (int)typeTable.assetBundle);
				while (GameAssetManager.Instance.isLoading)
				{
					yield return null;
				}
				abData = m_abData[(int)typeTable.assetBundle];
				abData.hash = hash;
			}
			else
			{
				// The bundle is already held, so raise its count, keeping one Unload for each
				// CreatePool.
				abData.LoadCountUp();
			}

			GameObject prefab = abData.GetPrefab(typeTable.prefabName);
			DyEventItem ei = prefab.GetComponent<DyEventItem>();
			Pool<DyEventItem> pool = new Pool<DyEventItem>();
			// Pool object names start with the type number and "_", for example "3_" for type 3.
			pool.Create(type.ToString() + "_", gameObject, ei, capacity);
			// Dictionary.Add throws when a pool for this type already exists, so DisposePool must
			// come before a second CreatePool for the same type.
			m_pool.Add(type, pool);

			ForEach(type, (DyEventItem item) => { item.OnCreate(); });
			if (callback != null)
			{
				// Hands back the bundle, so the caller can later Unload it.
				callback(typeTable.assetBundle);
			}
		}

		/// <summary>データアセットバンドルのロード完了通知</summary>
		private IEnumerator LoadedData(Object[] objlist)
		{
			AssetBundleData abData = new AssetBundleData(objlist);
			m_abData[(int)m_loadAb] = abData;
			yield return null;
		}

		/// <summary>テーブルロード完了通知</summary>
		private IEnumerator LoadedTable(Object[] objlist)
		{
			// The table is taken as the first loaded object.
			DyEventItemTypeTable table = objlist[0] as DyEventItemTypeTable;
			m_typeTable = table;
			yield return null;
		}

		/// <summary>プールを破棄する</summary>
		public void DisposePool(int type)
		{
			Pool<DyEventItem> pool;
			// A type without a pool is ignored.
			if (!m_pool.TryGetValue(type, out pool))
			{
				return;
			}
			pool.Dispose();
			m_pool.Remove(type);
		}
		/// <summary>割り当て</summary>
		public DyEventItem Alloc(int type)
		{
			// Needs a pool already created for this type; Dictionary indexing throws
			// KeyNotFoundException otherwise.
			return m_pool[type].Alloc();
		}
		/// <summary>強制割り当て</summary>
		public DyEventItem AllocForce(int type)
		{
			return m_pool[type].AllocForce();
		}

		/// <summary>
		/// 登録された物を調査する
		/// </summary>
		public void ForEach(int type, System.Action<DyEventItem> action)
		{
			Pool<DyEventItem> pool;
			if (!m_pool.TryGetValue(type, out pool))
			{
				return;
			}
			// Pools that aren't created yet are skipped.
			if (pool.IsCreated)
			{
				pool.ForEach(action);
			}
		}

		/// <summary>消去</summary>
		public void Clear(int type)
		{
			ForEach(type, (DyEventItem item) =>
			{
				if (item != null)
				{
					item.Kill();
				}
			});
		}

		/// <summary>全消去</summary>
		public void Clear()
		{
			// Kills the items of every pool but keeps the pools themselves.
			foreach (KeyValuePair<int, Pool<DyEventItem>> pair in m_pool)
			{
				Clear(pair.Key);
			}
		}

		/// <summary>アンロード</summary>
		public void Unload(bool isForce = false)
		{
			for (int i = 0; i < ASSET_BUNDLE_COUNT; i++)
			{
				Unload((eAssetBundle)i, isForce);
			}
		}

		/// <summary>アンロード</summary>
		public void Unload(eAssetBundle ab, bool isForce = false)
		{
			AssetBundleData abData = m_abData[(int)ab];
			if (abData != null)
			{
				// Stores null once the bundle has been released, so the next CreatePool loads it
				// again.
				m_abData[(int)ab] = abData.Unload(isForce);
			}
		}

		/// <summary>開放</summary>
		public void Release()
		{
			// 種類テーブルを開放する
			if (m_typeTable != null)
			{
				// Releases the type table so that the next CreatePool reloads it.
				SingletonBehaviour<GameAssetManager>.Instance.Unload(m_typeTable.Hash, true);
				m_typeTable = null;
			}
			// Force-unloads every bundle whatever its count.
			Unload(true);
		}
	}
}
