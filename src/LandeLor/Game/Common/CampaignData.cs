/*
 * Turns a campaign string such as "TP_1.5,CEXP_1" into CampaignData entries, each holding a
 * campaign type and an array of parsed values. Analyze splits the string on commas, matches the
 * text before the first underscore against the fixed format table, and parses as many following
 * pieces as that format declares. Values are stored as int, float or string, whichever parse
 * succeeds first. Callers then read them back by position with GetContent or GetContentText, or
 * build a display label with GetCampaignTitle.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace LandeLor.Game.Common
{
    /// <summary>
    /// キャンペーンデータ.
    /// </summary>
    public class CampaignData
    {
        /// <summary>
        /// Only TP through DropRate have rows in the format table, so Analyze never produces Num or
        /// None.
        /// </summary>
        public enum CampaignType
        {
            TP = 0,
            CharaExp,
            DropNum,
            Exp,
            AP,
            SP,
            DropRate,
            Num,
            None,
        }

        /// <summary>
        /// One row of the format table: the id text before the first underscore, the type it maps
        /// to, and how many underscore-separated values follow it.
        /// </summary>
        private struct CampaginFormat
        {
            public CampaignType campaginType;
            public string campaignID;
            public int numContent;

            public CampaginFormat(CampaignType _campaignType, string _campaignID, int _numContent)
            {
                this.campaginType = _campaignType;
                this.campaignID = _campaignID; 
                this.numContent = _numContent;
            }
        }

        #region キャンペーンフォーマット
        /// <summary>
        /// キャンペーンフォーマット
        /// campaignID_content...,campaignID_content...といった形でかく
        /// (例)"TP_1.5","CEXP_1","DROPNUM_1" CampaignType enum順
        /// </summary>
        private static readonly ReadOnlyCollection<CampaginFormat> CAMPAIGN_FORMATS = System.Array.AsReadOnly(new CampaginFormat[] {
            new CampaginFormat(CampaignType.TP, "TP", 1),
            new CampaginFormat(CampaignType.CharaExp, "CEXP", 1),
            new CampaginFormat(CampaignType.DropNum, "DROPNUM", 1),
            new CampaginFormat(CampaignType.Exp, "EXP", 1),
            new CampaginFormat(CampaignType.AP, "AP", 1),
            new CampaginFormat(CampaignType.SP, "SP", 1),
            new CampaginFormat(CampaignType.DropRate, "DROPRATE", 1)
        });
        #endregion

        /// <summary>
        /// Only Analyze sets this, so an instance built any other way keeps the default TP, whose
        /// value is 0.
        /// </summary>
        public CampaignType campaignType { get; private set; }
        
        public int contentCount
        {
            // Zero when the instance did not come from Analyze.
            get { return m_contentList != null ? m_contentList.Length : 0; }
        }

        /// <summary>
        /// キャンペーンコンテンツを取得.
        /// </summary>
        public T GetContent<T>(int idx, T defaultValue)
        {
            // An out-of-range index or a missing array returns defaultValue. The cast unboxes, so
            // T must be exactly the stored type: "TP_1" stores int 1, and GetContent<float> on it
            // throws InvalidCastException, while "TP_1.5" needs GetContent<float>.
            if (m_contentList != null && 0 <= idx && idx < m_contentList.Length)
            {
                return (T)m_contentList[idx];
            }
            return defaultValue;
        }

        public string GetContentText(int idx)
        {
            if (m_contentList != null && 0 <= idx && idx < m_contentList.Length)
            {
                // Missing or out-of-range content gives an empty string rather than null.
                return m_contentList[idx].ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// キャンペーン文字列を解析.
        /// </summary>
        public static bool Analyze(string campaignStr, List<CampaignData> campaignList)
        {
            // The list is cleared first, so on return it holds only entries from this string and
            // the result reflects this string alone.
            campaignList.Clear();

            // "TP_1.5,CEXP_2" becomes "TP_1.5" and "CEXP_2"; an empty string gives one empty item
            // that matches no format.
            string[] datum = campaignStr.Split(',');

            for (int i = 0; i < datum.Length; i++)
            {
                // "TP_1.5" splits into "TP" and "1.5"; items whose id matches no format are
                // skipped without an error.
                string[] dataset = datum[i].Split('_');
                // 対象のキャンペーンフォーマットを探す.
                for (int j = 0; j < CAMPAIGN_FORMATS.Count; j++)
                {
                    // string.Equals compares ordinally and case-sensitively, so "tp" does not
                    // match "TP".
                    if (CAMPAIGN_FORMATS[j].campaignID.Equals(dataset[0]))
                    {
                        CampaignData data = new CampaignData();
                        // The content array's length comes from the format's numContent, not from
                        // how many pieces the item has.
                        data.campaignType = CAMPAIGN_FORMATS[j].campaginType;
                        // キャンペーンフォーマットに定義されているコンテンツ数分文字列を解析していく.
                        data.m_contentList = new object[CAMPAIGN_FORMATS[j].numContent];

                        for (int k = 0; k < data.m_contentList.Length; k++)
                        {
                            // Pieces beyond numContent are ignored, and an item with too few
                            // pieces, such as a bare "TP", throws IndexOutOfRangeException here.
                            string val = dataset[1 + k];
                            int ival;
                            float fval;
                            // int is tried before float, so "2" is stored as int 2 and "1.5" as
                            // float 1.5; float.TryParse follows the current culture's decimal
                            // separator.
                            if (int.TryParse(val, out ival))
                            {
                                data.m_contentList[k] = ival;
                            }
                            else if (float.TryParse(val, out fval))
                            {
                                data.m_contentList[k] = fval;
                            }
                            else
                            {
                                // Text that parses as neither number is kept as the raw string.
                                data.m_contentList[k] = val;
                            }
                        }
                        // 解析に通ったキャンペーンデータに追加する.
                        campaignList.Add(data);
                        // Stops at the first matching format so an item yields at most one entry.
                        break;
                    }
                }
            }
            // True only when at least one item was recognized.
            return 0 < campaignList.Count;
        }

        /// <summary>
        /// 指定したキャンペーンデータのタイトル用文字列を取得.
        /// </summary>
        public static string GetCampaignTitle(CampaignData campaignData)
        {
            // キャンペーン名.
            string title = System.Enum.GetName(typeof(CampaignType), campaignData.campaignType);
            // コンテンツ(0番目固定).
            if (0 < campaignData.m_contentList.Length)
            {
                // The label uses the enum name, not the id text: "CEXP_2" gives "CharaExp 2". Only
                // the first value is shown.
                title += " " + campaignData.m_contentList[0].ToString();
            }
            return title;
        }
        
        /// <summary>
        /// Filled only by Analyze, with its length fixed by the matched format.
        /// </summary>
        private object[] m_contentList;

    }
}
