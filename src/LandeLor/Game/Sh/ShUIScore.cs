/*
 * Score and item-count HUD built from digit sprites. Callers write the public score and itemCount
 * fields, and Update redraws a value only when it differs from the last one drawn. Both values are
 * clamped before drawing, to 0–9999999 and 0–99, and the clamp is written back to the field. Score
 * digits fill m_scoreImages starting from the ones digit, and unused leading slots show a dark
 * zero. Item digits fill m_itemImages from the first digit on, and unused slots are hidden.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LandeLor.Game.Sh
{
    public class ShUIScore : MonoBehaviour
    {
        #region Const
        /// <summary>
        /// Seven digits, so m_scoreImages needs at least seven entries.
        /// </summary>
        private const int SCORE_MAX = 9999999; // 最大値９９９９９９９
        /// <summary>
        /// Two digits, so m_itemImages needs at least two entries.
        /// </summary>
        private const int ITEM_MAX = 99; // 最大値９９ 
        #endregion

        #region Enum
        /// <summary> スコア位置種別 </summary>
        public enum ScoreTitle
        {
            Score = 0,
            /// <summary>
            /// Value 1, which SetScoreTitle uses as an index into m_scoreTitleSprites.
            /// </summary>
            EventPoint
        }
        #endregion

        #region Field
        /// <summary>
        /// 数値画像.
        /// </summary>
        [SerializeField] Sprite[] m_numberSprites = null;
        /// <summary>
        /// スコア画像.
        /// </summary>
        [SerializeField] Image[] m_scoreImages = null;
        /// <summary>
        /// スコア数値色.
        /// </summary>
        [SerializeField] Color m_scoreDarkColor;
        /// <summary>
        /// 残機画像.
        /// </summary>
        [SerializeField] Image[] m_itemImages = null;
        /// <summary>
        /// スコア位置イメージ
        /// </summary>
        [SerializeField] Image m_scoreTitleImage = null;
        /// <summary>
        /// スコア位置切り替え用スプライト一覧
        /// </summary>
        [SerializeField] Sprite[] m_scoreTitleSprites = null;
        /// <summary>
        /// 現在のスコア.
        /// </summary>
        public long score;
        /// <summary>
        /// 現在のアイテム所持数.
        /// </summary>
        public int itemCount;

        /// <summary>
        /// 前回のスコア.
        /// </summary>
        private long prevScore
        {
            get;
            set;
        }

        /// <summary>
        /// 前回のアイテム所持数.
        /// </summary>
        private int prevItemCount
        {
            get;
            set;
        }
        #endregion

        #region public func
        /// <summary>
        /// Unity.Awake.
        /// </summary>
        private void Awake()
        {
            // A previous value of -1 never equals the starting 0, so the first Update draws both
            // displays.
            prevScore = -1;
            score = 0;

            prevItemCount = -1;
            itemCount = 0;
        }

        /// <summary>
        /// Unity.Update.
        /// </summary>
        private void Update()
        {
            //スコアとアイテムの数を更新.
            UpdateScore();
            UpdateItem();
        }

        /// <summary>
        /// スコア表示位置決め
        /// </summary>
        /// <param name="title"></param>
        public void SetScoreTitle(ScoreTitle title)
        {
            if (null == m_scoreTitleImage) { return; }
            m_scoreTitleImage.sprite = m_scoreTitleSprites[(int)title];
            // Resizes the label to the sprite's rect width and height so it keeps the sprite's own
            // pixel size.
            m_scoreTitleImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, m_scoreTitleImage.sprite.rect.width);
            m_scoreTitleImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, m_scoreTitleImage.sprite.rect.height);
        }
        #endregion

        #region private func
        /// <summary>
        /// アイテム表示の更新.
        /// </summary>
        private void UpdateItem()
        {
            //差分が無い時は更新不要
            if (itemCount == prevItemCount) return;

            // The field itself is clamped, so writing 120 leaves itemCount at 99.
            if (ITEM_MAX < itemCount) itemCount = ITEM_MAX;
            else if (0 > itemCount) itemCount = 0;

            // Recorded after the clamp, so next frame's comparison matches and no redraw happens.
            prevItemCount = itemCount;

            //桁毎に表示数を設定.            
            string num = itemCount.ToString();
            for (int i = 0; i < num.Length; i++)
            {
                m_itemImages[i].enabled = true;
                // Subtracting '0' turns each character into 0–9, which indexes m_numberSprites;
                // that array needs ten entries.
                int scoreData = num[i] - '0';
                m_itemImages[i].sprite = m_numberSprites[scoreData];
            }
            //空側は非表示
            for (int i = num.Length; i < m_itemImages.Length; i++)
            {
                // For example, itemCount 7 shows image 0 as "7" and hides image 1.
                m_itemImages[i].enabled = false;
            }
        }

        /// <summary>
        /// スコア表示の更新.
        /// </summary>
        private void UpdateScore()
        {
            //差分が無い時は更新不要
            if (score == prevScore) return;

            if (SCORE_MAX < score) score = SCORE_MAX;
            else if (0 > score) score = 0;

            prevScore = score;

            //桁毎に表示数を設定.            
            string num = score.ToString();
            for (int i = 0; i < num.Length; i++)
            {
                // The string is read backwards, so image 0 gets the ones digit. A score of 305
                // sets images 0, 1 and 2 to 5, 0 and 3, and all later images show a dark zero.
                int num_i = num.Length - 1 - i;
                int scoreData = num[num_i] - '0';
                m_scoreImages[i].sprite = m_numberSprites[scoreData];
                //通常色
                m_scoreImages[i].color = Color.white;
            }
            //空側はゼロを表示
            for (int i = num.Length; i < m_scoreImages.Length; i++)
            {
                m_scoreImages[i].sprite = m_numberSprites[0];
                //最大桁以下は**暗**色
                m_scoreImages[i].color = m_scoreDarkColor;
            }
        }
        #endregion
    }
}
