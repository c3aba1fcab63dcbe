/*
 * Holds the wing tables as a ScriptableObject, in the same shape as the weapon database: a list of
 * wing records, a version-up table keyed by wing_id and then lv, and a lazily built cache of
 * WingLvData. The Load methods parse a byte-array slice from a DbPackFileInfo's offset to its end,
 * one record per Make call, and the lookups read what those methods loaded.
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
    /// 翼型データベース。
    /// </summary>
    public class WingDatabase : ScriptableObject
    {
        /// <summary>
        /// 翼型データベース。
        /// </summary>
        public List<DbWing> wingDatabase;

        /// <summary>
        /// This stays null until LoadVersionUpDatabase has run with a non-null fileInfo, and
        /// GetVersionUpData reads it without a null check.
        /// </summary>
        public Dictionary<int, Dictionary<int, DbVersionUpWing>> versionUpDatabase;

        private Dictionary<int, Dictionary<int, WingLvData>> m_cacheLvData =
           new Dictionary<int, Dictionary<int, WingLvData>>();

        /// <summary>
        /// データベースをロード
        /// </summary>
        public void LoadDatabase(byte[] bytes, DbPackFileInfo fileInfo)
        {
            if (fileInfo == null)
            {
                return;
            }

            // Replaces any earlier list; the null fileInfo check above returns before this point
            // and keeps the old list.
            wingDatabase = new List<DbWing>();

            int current = fileInfo.offset;
            int end = fileInfo.end;

            while (current < end)
            {
                DbWing data = new DbWing();
                data.Make(bytes, ref current);

                wingDatabase.Add(data);
            }
        }

        public void LoadVersionUpDatabase(byte[] bytes, DbPackFileInfo fileInfo)
        {
            if (fileInfo == null)
            {
                return;
            }

            versionUpDatabase = new Dictionary<int, Dictionary<int, DbVersionUpWing>>();

            int current = fileInfo.offset;
            int end = fileInfo.end;

            while (current < end)
            {
                DbVersionUpWing data = new DbVersionUpWing();
                data.Make(bytes, ref current);

                for (int i = 0; i < data.material_id.Length; i++)
                {
                    // Material ids are converted in place to full item ids with ItemType.Material,
                    // so the stored records never hold the raw values.
                    data.material_id[i] = DyConst.GetItemID(DyConst.ItemType.Material, data.material_id[i]);
                }

                Dictionary<int, DbVersionUpWing> dataLv = null;
                if (versionUpDatabase.TryGetValue(data.wing_id, out dataLv) == false)
                {
                    dataLv = new Dictionary<int, DbVersionUpWing>(1);
                    versionUpDatabase.Add(data.wing_id, dataLv);
                }

                // Throws ArgumentException if a wing_id and lv pair is repeated in the data.
                dataLv.Add(data.lv, data);
            }
        }

        /// <summary>
        /// 翼型データを取得する
        /// </summary>
        public DbWing GetDbData(int id)
        {
            if (wingDatabase != null)
            {
                // GetItemIndex(id) - 1 is the list position, so item index 1 maps to
                // wingDatabase[0]; any result out of range returns null.
                int index = DyConst.GetItemIndex(id) - 1;
                if (0 <= index && index < wingDatabase.Count)
                {
                    return wingDatabase[index];
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first wing, in list order, that matches both grade fields, or null if none
        /// does.
        /// </summary>
        public DbWing GetDbDataByGrade(int _gradeGroupID, int _gradeLv)
        {
            if (wingDatabase != null)
            {
                for (int i = 0; i < wingDatabase.Count; i++)
                {
                    DbWing db = wingDatabase[i];
                    if(db.grade_group_id == _gradeGroupID && db.grade_lv == _gradeLv)
                    {
                        return db;
                    }
                }
            }
            return null;
        }
        public DbVersionUpWing GetVersionUpData(int id, int lv)
        {
            // Uses GetItemIndex(id) as is, without the minus 1, as the wing_id key.
            int wingId = DyConst.GetItemIndex(id);

            Dictionary<int, DbVersionUpWing> dataLv = null;
            if (versionUpDatabase.TryGetValue(wingId, out dataLv))
            {
                DbVersionUpWing data = null;
                // A missing level leaves data null, so both an unknown wing and an unknown level
                // return null.
                dataLv.TryGetValue(lv, out data);
                return data;
            }

            return null;
        }

        /// <summary>
        /// 計算済みの翼Lv別データを参照する
        /// </summary>
        public WingLvData GetLvData(int id, int lv)
        {
            // IDテーブル取得
            Dictionary<int, WingLvData> cacheLvIndex = null;
            if (m_cacheLvData.TryGetValue(id, out cacheLvIndex) == false)
            {
                cacheLvIndex = new Dictionary<int, WingLvData>();
                m_cacheLvData.Add(id, cacheLvIndex);
            }

            // Lvデータ取得
            WingLvData lvData = null;
            if (cacheLvIndex.TryGetValue(lv, out lvData) == false)
            {
                // Built once per id and level, then reused until ClearLvDataCache empties the
                // table.
                lvData = new WingLvData(id, lv);
                cacheLvIndex.Add(lv, lvData);
            }

            return lvData;
        }

        /// <summary>
        /// 計算済みの翼Lv別データキャッシュを空にする
        /// </summary>
        public void ClearLvDataCache()
        {
            // 空にするだけ
            m_cacheLvData.Clear();
        }
    }
}
