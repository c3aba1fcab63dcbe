/*
 * Holds skill master records loaded from a byte range of a packed file and serves lookups by skill
 * ID. LoadDatabase clears the list, reads records until the range end, then builds the ID
 * dictionary. FindSkill and GetPassiveSkillMaxLv read that dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LandeLor.Game.Common
{
    public class SkillDatabase : ScriptableObject
    {
        /// <summary>
        /// Set in OnEnable, so the most recently enabled asset becomes the shared instance.
        /// </summary>
        static private SkillDatabase mInstance;

        [SerializeField]
        List<DbSkill> m_dbSkillList;
        Dictionary<int, DbSkill> mDicSkill;

        public static SkillDatabase Instance
        {
            get
            {
                return mInstance;
            }
        }

        void OnEnable()
        {
            mInstance = this;
        }

        public void Initialize()
        {
        }

        public int totalSkillCount
        {
            get
            {
                return m_dbSkillList.Count;
            }
        }

        /// <summary>
        /// データベースをクリアして初期化.
        /// </summary>
        public void ClearDatabase()
        {
            if (m_dbSkillList == null) m_dbSkillList = new List<DbSkill>(32);
            m_dbSkillList.Clear();
        }
        /// <summary>
        /// データベースのロード.
        /// </summary>
        public void LoadDatabase(byte[] bytes, DbPackFileInfo fileInfo)
        {
            if (fileInfo == null) return;

            // Clears earlier records so that reloading does not duplicate entries.
            ClearDatabase();

            int idx = fileInfo.offset;
            while (idx < fileInfo.end)
            {
                DbSkill db = new DbSkill();
                // Make reads one record and moves idx past it; the loop stops once idx reaches
                // fileInfo.end.
                db.Make(bytes, ref idx);
                m_dbSkillList.Add(db);
            }

            // Dictionaryの作成.
            mDicSkill = new Dictionary<int, DbSkill>();
            for ( int i = 0; i < m_dbSkillList.Count; i++ )
            {
                DbSkill db = m_dbSkillList[i];
                // Dictionary.Add throws ArgumentException if two records share a skill_id.
                mDicSkill.Add( db.skill_id, db );
            }
        }

        /// <summary>
        /// スキルデータを検索.
        /// </summary>
        public DbSkill FindSkill(int skillId)
        {
            // Needs LoadDatabase to have run first; until then the dictionary is null.
            if (mDicSkill.ContainsKey(skillId)) return mDicSkill[skillId];
            return null;
        }

        /// <summary>
        /// パッシブスキルの最大スキルレベル取得.
        /// </summary>
        public int GetPassiveSkillMaxLv()
        {
            if (mDicSkill != null)
            {
                foreach (DbSkill db in mDicSkill.Values)
                {
                    // Returns the value derived from the first record enumerated; 1 is returned
                    // only when nothing has been loaded.
                    return db.effect1.Length - 1;
                }
            }
            return 1;
        }
    }

}
