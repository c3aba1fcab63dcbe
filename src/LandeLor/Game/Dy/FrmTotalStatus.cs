/*
 * Adds up the stats of the team members and the selected partner's support stats, and writes the
 * totals into the status number widgets. The add, remove and clear methods keep the members in a
 * list without duplicates, and the partner is set directly through partnerData. Totals are worked
 * out fresh on each read and nothing redraws by itself, so UpdateDisplay must run after the
 * members or the partner change.
 */
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
    /// <summary>表示クラス：合計ステータス</summary>
    public class FrmTotalStatus : UIObject
    {
        /// <summary>
        /// Each widget's mode decides which total it shows.
        /// </summary>
        [SerializeField] private List<StatusParam> m_uiParamList;

        private List<CharacterStatusData> m_charaStatusList = new List<CharacterStatusData>();

        public void AddTeamMemberStatus(CharacterStatusData _status)
        {
            // Duplicates, as judged by List.Contains, are ignored, so a member is never counted
            // twice.
            if (!m_charaStatusList.Contains(_status))
            {
                m_charaStatusList.Add(_status);
            }
        }

        public void RemoveTeamMemberStatus(CharacterStatusData _status)
        {
            // Removing a member that was never added does nothing.
            if (m_charaStatusList.Contains(_status))
            {
                m_charaStatusList.Remove(_status);
            }
        }

        public void ClearCharacterStatus()
        {
            m_charaStatusList.Clear();
        }

        /// <summary>
        /// Setting this does not refresh the widgets; FrmPrtnrSelView.RefreshPartner calls
        /// UpdateDisplay right after setting it.
        /// </summary>
        public OtherUserData partnerData { get; set; }


        public int totalHP
        {
            get
            {
                int sum = 0;

                for (int i = 0; i < m_charaStatusList.Count; ++i)
                {
                    // Each value is cast to int before it is added, so any fraction is dropped per
                    // member. For example, members with 1200 and 900 plus a partner support of 300
                    // give 2400.
                    sum += (int)m_charaStatusList[i].totalHP;
                }

                // With no partner, the total is the team alone; the other four totals follow the
                // same pattern.
                if (partnerData != null)
                {
                    sum += (int)partnerData.characterStatus.supportHP;
                }
                return sum;
            }
        }

        public int totalAttack
        {
            get
            {
                int sum = 0;

                for (int i = 0; i < m_charaStatusList.Count; ++i)
                {
                    sum += (int)m_charaStatusList[i].totalAttack;
                }
                if (partnerData != null)
                {
                    sum += (int)partnerData.characterStatus.supportAttack;
                }
                return sum;
            }
        }

        public int totalDefense
        {
            get
            {
                int sum = 0;

                for (int i = 0; i < m_charaStatusList.Count; ++i)
                {
                    sum += (int)m_charaStatusList[i].totalDefense;
                }
                if (partnerData != null)
                {
                    sum += (int)partnerData.characterStatus.supportDefense;
                }
                return sum;
            }
        }

        public int totalEvasion
        {
            get
            {
                int sum = 0;

                for (int i = 0; i < m_charaStatusList.Count; ++i)
                {
                    sum += (int)m_charaStatusList[i].totalEvasion;
                }
                if (partnerData != null)
                {
                    sum += (int)partnerData.characterStatus.supportEvasion;
                }
                return sum;
            }
        }

        public int totalPrecision
        {
            get
            {
                int sum = 0;

                for (int i = 0; i < m_charaStatusList.Count; ++i)
                {
                    sum += (int)m_charaStatusList[i].totalPrecision;
                }
                if (partnerData != null)
                {
                    sum += (int)partnerData.characterStatus.supportPrecision;
                }
                return sum;
            }
        }

        public void UpdateDisplay()
        {
            if (m_uiParamList != null)
            {
                for (int i = 0; i < m_uiParamList.Count; ++i)
                {
                    StatusParam obj = m_uiParamList[i];

                    // Modes without a case below leave their widget unchanged.
                    switch (obj.mode)
                    {
                        case StatusParam.Param.HP:
                            obj.SetNumber(totalHP);
                            break;
                        case StatusParam.Param.Attack:
                            obj.SetNumber(totalAttack);
                            break;
                        case StatusParam.Param.Defense:
                            obj.SetNumber(totalDefense);
                            break;
                        case StatusParam.Param.Evasion:
                            obj.SetNumber(totalEvasion);
                            break;
                        case StatusParam.Param.Precision:
                            obj.SetNumber(totalPrecision);
                            break;
                    }
                }
            }
        }
    }
}
