/*
 * Builds, when the component wakes, a list pairing each qualifying direct child transform with a
 * range power rank parsed from its name, and exposes that list by index. Awake keeps children
 * whose name contains "eval" and whose last underscore-separated segment, upper-cased, is a member
 * name of PvpConst.RangePowerRank. nodeCount and GetNode then read the list in child order.
 */
using System;
using LandeLor.Game.Common;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Menu;
using LandeLor.Game.Dy.EventCommon;

namespace LandeLor.Game.Dy.Pvp
{
    /// <summary>
    /// pvp 決戦用 range 項目.
    /// </summary>
    public class FormRangeItem : MonoBehaviour
    {
        /// <summary>
        /// RangeRank と Node の定義.
        /// </summary>
        [System.Serializable]
        public class RangeRankNode
        {
            public PvpConst.RangePowerRank rank;
            public Transform               node;
        }

        [SerializeField]
        private List<RangeRankNode> m_rankNodeList;

        private void Awake()
        {
            // Any list assigned in the Inspector is replaced here, so the list reflects only the
            // children present when Awake runs.
            m_rankNodeList = new List<RangeRankNode>();

            for (int i = 0; i < transform.childCount; ++i)
            {
                Transform tr = transform.GetChild(i);
                // The test is case-sensitive and matches "eval" anywhere in the name.
                if (!tr.name.Contains("eval")) { continue; }

                string[] array = tr.name.Split('_');
                // For a child named "a_eval_b" the last segment "b" becomes "B"; a name with no
                // '_' uses the whole name.
                string enum_str = array[array.Length - 1].ToUpper();
                // Names whose segment is not a rank name are skipped.
                if (Enum.IsDefined(typeof(PvpConst.RangePowerRank), enum_str))
                {
                    m_rankNodeList.Add(
                            new RangeRankNode()
                            {
                                rank = (PvpConst.RangePowerRank)Enum.Parse(typeof(PvpConst.RangePowerRank), enum_str),
                                node = tr,
                            }
                        );
                }
            }
        }

        /// <summary>
        /// 配下にある Node 数.
        /// </summary>
        public int nodeCount { get { return (m_rankNodeList != null) ? m_rankNodeList.Count : 0; } }

        /// <summary>
        /// Node 取得.
        /// </summary>
        /// <param name="_index"></param>
        /// <returns></returns>
        public RangeRankNode GetNode(int _index)
        {
            // Negative or too-large indices return null instead of throwing, as does any index
            // when the list is null.
            if((0 <= _index) && (_index < nodeCount))
            {
                return m_rankNodeList[_index];
            }
            return null;
        }
    }
}
