/*
 * Holds the weapon tables as a ScriptableObject: a list of weapon records, a list of bullet
 * records, a version-up table keyed by weapon_id and then lv, and a lazily built cache of
 * per-level data objects. Each Load method walks the slice of a shared byte array given by a
 * DbPackFileInfo, from offset up to end. It creates one record per pass and lets that record's
 * Make advance the cursor. The lookups then read these collections, so they rely on the matching
 * Load having run first. The MakeCurrent helpers turn a weapon's parameter arrays into values for
 * a given level through DataUtility.CalcLvValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LandeLor.Core;
using LandeLor.Game.Dy;
using LandeLor.Game.Menu;

namespace LandeLor.Game.Common
{
    /// <summary>
    /// 武器型データベース。
    /// </summary>
    public class WeaponDatabase : ScriptableObject
    {
        /// <summary>
        /// 武器データベース。
        /// </summary>
        [SerializeField]
        public List<DbWeapon> m_weaponDatabase;

        /// <summary>
        /// 弾丸キャラデータ。
        /// </summary>
        [SerializeField]
        public List<DbBulletChara> m_bulletChara;

        /// <summary>
        /// This stays null until LoadVersionUpDatabase runs with a non-null fileInfo, and
        /// GetVersionUpData reads it without a null check.
        /// </summary>
        public Dictionary<int, Dictionary<int, DbVersionUpWeapon>> versionUpDatabase;

        /// <summary>
        /// Caches WeaponLvData keyed first by the id passed to GetLvData and then by level, and it
        /// keeps entries until ClearLvDataCache is called.
        /// </summary>
        private Dictionary<int, Dictionary<int, WeaponLvData>> m_cacheLvData =
                           new Dictionary<int, Dictionary<int, WeaponLvData>>();

        /// <summary>
        /// データベースをロード
        /// </summary>
        public void LoadDatabase(byte[] bytes, DbPackFileInfo fileInfo)
        {
            // A null fileInfo leaves the existing list untouched, even if that list is still null.
            if (fileInfo == null)
            {
                return;
            }

            // The list is replaced, not appended to, so a second load discards the records from
            // the first.
            m_weaponDatabase = new List<DbWeapon>();

            int current = fileInfo.offset;
            int end = fileInfo.end;

            // Each Make call advances current, and the loop stops once current reaches or passes
            // end.
            while (current < end)
            {
                DbWeapon data = new DbWeapon();
                data.Make(bytes, ref current);

                m_weaponDatabase.Add(data);
            }
        }

        /// <summary>
        /// 弾丸キャラデータをロード
        /// </summary>
        public void LoadBulletChara(byte[] bytes, DbPackFileInfo fileInfo)
        {
            if (fileInfo == null)
            {
                return;
            }

            // Starts with room for 256 entries, and the List grows beyond that if the slice holds
            // more.
            m_bulletChara = new List<DbBulletChara>(256);

            int current = fileInfo.offset;
            int end = fileInfo.end;

            while (current < end)
            {
                DbBulletChara b = new DbBulletChara();
                b.Make(bytes, ref current);

                m_bulletChara.Add(b);
            }
        }

        /// <summary>
        /// Groups version-up records by weapon_id and then by lv, converting each material id to a
        /// full item id as it reads.
        /// </summary>
        public void LoadVersionUpDatabase(byte[] bytes, DbPackFileInfo fileInfo)
        {
            if (fileInfo == null)
            {
                return;
            }

            versionUpDatabase = new Dictionary<int, Dictionary<int, DbVersionUpWeapon>>();

            int current = fileInfo.offset;
            int end = fileInfo.end;

            while (current < end)
            {
                DbVersionUpWeapon data = new DbVersionUpWeapon();
                data.Make(bytes, ref current);

                for (int i = 0; i < data.material_id.Length; i++)
                {
                    // Rewrites the array in place through DyConst.GetItemID with
                    // ItemType.Material, so the stored records hold converted ids rather than the
                    // raw values.
                    data.material_id[i] = DyConst.GetItemID(DyConst.ItemType.Material, data.material_id[i]);
                }

                Dictionary<int, DbVersionUpWeapon> dataLv = null;
                if (versionUpDatabase.TryGetValue(data.weapon_id, out dataLv) == false)
                {
                    // A new weapon's level table starts with capacity 1 and grows as more levels
                    // for that weapon arrive.
                    dataLv = new Dictionary<int, DbVersionUpWeapon>(1);
                    versionUpDatabase.Add(data.weapon_id, dataLv);
                }

                // Dictionary.Add throws ArgumentException if the same weapon_id and lv pair
                // appears twice in the data.
                dataLv.Add(data.lv, data);
            }
        }

        /// <summary>
        /// 型データを取得する
        /// </summary>
        public DbWeapon GetDbData(int id)
        {
            if (m_weaponDatabase != null)
            {
                // An item id maps to a list position through GetItemIndex minus 1, so the record
                // whose index is 1 sits at position 0, and the list must be stored in that order.
                // A result out of range gives null.
                int index = DyConst.GetItemIndex(id) - 1;
                if (0 <= index && index < m_weaponDatabase.Count)
                {
                    return m_weaponDatabase[index];
                }
            }

            return null;
        }
        public DbWeapon GetDbDataByIndex(int index)
        {
            // Takes a zero-based list position directly, with no id conversion.
            if (m_weaponDatabase != null && 0 <= index && index < m_weaponDatabase.Count)
            { 
                 return m_weaponDatabase[index];
            }
            return null;
        }

    /// <summary>
    /// 武器データの総数を取得する
    /// </summary>
    public int GetDbTotalCount()
    {
        // There is no null check here, so this needs LoadDatabase to have filled the list first.
        return m_weaponDatabase.Count;
    }



        /// <summary>
        /// Scans the list in order and returns the first weapon whose grade_group_id and grade_lv
        /// both match, or null if none do.
        /// </summary>
        public DbWeapon GetDbDataByGrade(int _gradeGroupID, int _gradeLv)
        {
            if (m_weaponDatabase != null)
            {
                for (int i = 0; i < m_weaponDatabase.Count; i++)
                {
                    DbWeapon db = m_weaponDatabase[i];
                    if (db.grade_group_id == _gradeGroupID && db.grade_lv == _gradeLv)
                    {
                        return db;
                    }
                }
            }
            return null;
        }
        public DbVersionUpWeapon GetVersionUpData(int id, int lv)
        {
            // The key is GetItemIndex(id) without the minus 1 that GetDbData uses, and it is
            // compared against weapon_id as stored.
            int weaponId = DyConst.GetItemIndex(id);

            Dictionary<int, DbVersionUpWeapon> dataLv = null;
            if (versionUpDatabase.TryGetValue(weaponId, out dataLv))
            {
                DbVersionUpWeapon data = null;
                // A missing level leaves data null, so the method returns null for an unknown
                // level as well as for an unknown weapon.
                dataLv.TryGetValue(lv, out data);
                return data;
            }

            return null;
        }

        /// <summary>
        /// 計算済みの武器Lv別データを参照する
        /// </summary>
        public WeaponLvData GetLvData(int id, int lv)
        {
            // IDテーブル取得
            Dictionary<int, WeaponLvData> cacheLvIndex = null;
            // Builds the per-id level table the first time that id is requested.
            if (m_cacheLvData.TryGetValue(id, out cacheLvIndex) == false)
            {
                cacheLvIndex = new Dictionary<int, WeaponLvData>();
                m_cacheLvData.Add(id, cacheLvIndex);
            }

            // Lvデータ取得
            WeaponLvData lvData = null;
            if (cacheLvIndex.TryGetValue(lv, out lvData) == false)
            {
                // WeaponLvData is constructed only on the first request for a given id and level,
                // and later calls return that same instance.
                lvData = new WeaponLvData(id, lv);
                cacheLvIndex.Add(lv, lvData);
            }

            return lvData;
        }

        /// <summary>
        /// 計算済みの武器Lv別データキャッシュを空にする
        /// </summary>
        public void ClearLvDataCache()
        {
            // 空にするだけ
            m_cacheLvData.Clear();
        }

        /// <summary>
        /// 弾丸キャラデータを取得する
        /// </summary>
        public DbBulletChara GetBulletChara(int bullet_id)
        {
            // Indexes the list by bullet_id directly, so an id outside 0..Count-1 throws
            // ArgumentOutOfRangeException.
            return m_bulletChara[bullet_id];
        }

        /// <summary>
        /// 特定レベルでの値を算出する
        /// </summary>
        private int MakeCurrentLevelValue(int level, int[] param)
        {
            // Passes the array elements in reverse order, param[2], param[1], param[0], so param
            // needs at least three entries.
            int value = DataUtility.CalcLvValue(level, param[2], param[1], param[0]);
            return value;
        }

        /// <summary>
        /// 現在ある近接攻撃の威力
        /// </summary>
        public int MakeCurrentNearPower(DbWeapon db, int level)
        {
            // Each MakeCurrent method feeds a different DbWeapon array through this same level
            // calculation.
            return this.MakeCurrentLevelValue(level, db.nearPower);
        }

        public int MakeCurrentFarPower(DbWeapon db, int level)
        {
            return this.MakeCurrentLevelValue(level, db.farPower);
        }
        public int MakeCurrentBulletCount(DbWeapon db, int level)
        {
            return this.MakeCurrentLevelValue(level, db.bulletCount);
        }
        public int MakeCurrentReload(DbWeapon db, int level)
        {
            return this.MakeCurrentLevelValue(level, db.reload);
        }
        public int MakeCurrentPiercing(DbWeapon db, int level)
        {
            return this.MakeCurrentLevelValue(level, db.piercing);
        }
        public int MakeCurrentRapid(DbWeapon db, int level)
        {
            return this.MakeCurrentLevelValue(level, db.rapid);
        }
        public int MakeCurrentSpPower(DbWeapon db, int level)
        {
            return this.MakeCurrentLevelValue(level, db.spPower);
        }
        public int MakeCurrentCritical(DbWeapon db, int level)
        {
            return this.MakeCurrentLevelValue(level, db.critical);
        }
    }
}
