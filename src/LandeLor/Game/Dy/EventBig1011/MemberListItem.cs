/*
 * One row in a member selection list. It shows a character's name, icon, attendance icon,
 * condition, a recovery countdown and a background that reflects selection and availability. The
 * owner sets charaData, isSelect and mode and then calls UpdateDisplay, which depends on the UV
 * arrays built in InitializeFromLayout. While charaData is set, Update polls the countdown every
 * frame; once the recovery time passes, it writes Normal back into charaData and refreshes the
 * condition icon. Presses on the row's button parts come back through the OnClick_ methods, which
 * pass the character ID to the owner's callbacks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1011
{
    /// <summary>
    /// メンバー選択一覧の1要素.
    /// .
    /// </summary>
    public class MemberListItem : UIObject
    {
        /// <summary>
        /// 背景画像種類.
        /// </summary>
        private enum BackType
        {
            /// <summary>非選択</summary>
            NotSelect,

            /// <summary>選択中</summary>
            Select,

            /// <summary>間違い(体力が足りない)</summary>
            Wrong
        }
        
        /// <summary>選択.</summary>
        public Action<int> onClickChara { get; set; }
        
        /// <summary>回復：単品.</summary>
        public Action<int> onClickCureSingle { get; set; }
        
        /// <summary>回復：複数.</summary>
        public Action<int> onClickCureMulti { get; set; }
        
        // キャラ名.
        [SerializeField]
        private Text m_uiCharaName;
        
        // キャラ画像.
        [SerializeField]
        private LoadImageIcon m_uiCharaImage;
        
        // 就業アイコン.
        [SerializeField]
        private RawImageEx m_uiAttendance;

        // 体力表示コンポーネント.
        [SerializeField]
        private ConditionIcon m_uiCondition;

        // 回復までの残り時間.
        [SerializeField]
        private Text m_uiRemainTime;

        // 回復時間背景.
        [SerializeField]
        private RawImageEx m_uiRemainTimeImage;

        // 背景.
        [SerializeField]
        private RawImageEx m_uiBack;
        
        /// <summary>
        /// ボタンパーツ管理リスト.
        /// </summary>
        [SerializeField]
        private List<MemberListItemBtnParts> m_btnParts;
        
        /// <summary>
        /// 就業種類アイコンのUVを格納しておく配列.
        /// </summary>
        private Rect[] m_attendanceUVs;
        
        /// <summary>
        /// 背景のUVを格納しておく配列.
        /// </summary>
        private Rect[] m_backUVs;

        /// <summary>
        /// UIレイアウトの初期化.
        /// </summary>
        /// <param name="layout"    >使用するレイアウト.  </param>
        /// <param name="uvMan"     >UVマネージャー.      </param>
        /// <returns></returns>
        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            // The UV names are numbered from 01 (i + 1 with two-digit padding), so slot 0 is read
            // from the frame ending in 01.
            base.InitializeFromLayout(layout, uvMan);
            
            // 就業アイコン.
            // 必要な画像をUV管理クラスから取得.
            string format = "member_list_icon_state_{0:D2}";
            // The extra 8 is only the initial capacity; the builder grows if a name is longer.
            StringBuilder work = new StringBuilder(format.Length + 8);

            // キャロット、クエストがあるのはこちらに都合が良いが、
            // アルバイトは種類が多いのでアイコンが組み込まれたフレームがある.
            m_attendanceUVs = new Rect[Utility.EnumCount<DyConst.AttendanceType>()];

            // Builds one UV per attendance enum member. attendUV subtracts 1 from the enum value,
            // so value 1 uses slot 0, the "_01" frame.
            for (int i = 0; i < m_attendanceUVs.Length; ++i)
            {
                work.Clear();
                work.AppendFormat(format, i + 1);
                TexUVData uvData = uvMan.GetUVData(work.ToString());
                m_attendanceUVs[i] = LayoutUGUIUtility.MakeUnityUVRect(uvData);
            }

            // 背景.
            // 必要な画像をUV管理クラスから取得.
            format = "member_list_chara_base_{0:D2}";
            work = new StringBuilder(format.Length + 8);
            // Background frames follow BackType order: NotSelect is slot 0 ("_01"), Select is slot
            // 1 ("_02"), Wrong is slot 2 ("_03").
            m_backUVs = new Rect[Utility.EnumCount<BackType>()];

            for (int i = 0; i < m_backUVs.Length; ++i)
            {
                work.Clear();
                work.AppendFormat(format, i + 1);
                TexUVData uvData = uvMan.GetUVData(work.ToString());
                m_backUVs[i] = LayoutUGUIUtility.MakeUnityUVRect(uvData);
            }

            return true;
        }
        
        protected override void Update()
        {
            // A row with no character data does no per-frame work.
            if(charaData == null)
            {
                return;
            }

            UpdateWatchCondition();
            UpdateWatchEventCondition();
        }

        /// <summary>
        /// カウントダウンしている時間経過で状態の変化のないパラメーターの変更を監視する.
        /// .
        /// </summary>
        private void UpdateWatchCondition()
        {
            // Despite its name, this is the time left until recovery; zero or less means recovery
            // is due.
            long elapsedSeconds = charaData.conditionRecoveryTime - TimeUtility.GetCurrentTime();
            
            if (elapsedSeconds <= 0)
            {
                // 回復.
                charaData.condition = DyConst.Condition.Normal;
                
                // 回復時間.
                m_uiRemainTime.text = string.Empty;
                // charaData.condition has been changed in place, so the check at the end of this
                // method sees Normal and refreshes the icon.
                m_uiRemainTimeImage.enabled = false;
            }
            else
            {
                // 回復時間.
                int hour = Mathf.CeilToInt(elapsedSeconds / 3600.0f);
                // Example: with 125 seconds left, minutes is 2 and seconds is 5. Only the
                // under-one-hour branches use these values, so minutes stays below 60.
                int remainMinutes = (int)(elapsedSeconds / 60);
                int remainSeconds = (int)(elapsedSeconds % 60);
                // High tension uses the limit-time messages; every other condition uses the
                // recover-time messages.
                if (charaData.condition == DyConst.Condition.HighTension)
                {
                    if (3600 <= elapsedSeconds)
                    {
                        // XXX 時間以上.
                        m_uiRemainTime.text = Singleton<MessageManager>.Instance.GetMessage("day", "member_list_condition_limit_time_1h_over");
                        // Hours are rounded up. For example, 3725 seconds left gives ceil(1.03),
                        // which is 2.
                        m_uiRemainTime.text = string.Format(m_uiRemainTime.text, Mathf.CeilToInt(elapsedSeconds / 3600.0f));
                    }
                    else
                    {
                        // X分XX秒.
                        m_uiRemainTime.text = Singleton<MessageManager>.Instance.GetMessage("day", "member_list_condition_limit_time");
                        m_uiRemainTime.text = string.Format(m_uiRemainTime.text, remainMinutes, remainSeconds);
                    }
                }
                else
                {
                    if (3600 <= elapsedSeconds)
                    {
                        // XXX 時間以上.
                        m_uiRemainTime.text = Singleton<MessageManager>.Instance.GetMessage("day", "member_list_condition_recover_time_1h_over");
                        m_uiRemainTime.text = string.Format(m_uiRemainTime.text, Mathf.CeilToInt(elapsedSeconds / 3600.0f));
                    }
                    else
                    {
                        // X分XX秒後回復.
                        m_uiRemainTime.text = Singleton<MessageManager>.Instance.GetMessage("day", "member_list_condition_recover_time");
                        m_uiRemainTime.text = string.Format(m_uiRemainTime.text, remainMinutes, remainSeconds);
                    }
                }
                m_uiRemainTimeImage.enabled = true;
            }
            
            // The condition icon is set only when its shown value differs from the current one,
            // which avoids resetting it every frame.
            if (m_uiCondition != null && m_uiCondition.GetCondition() != condition)
            {
                // 表示をリフレッシュ.
                m_uiCondition.SetCondition(condition);
            }
        }
        
        /// <summary>
        /// カウントダウンしている イベント条件 の変更を監視する.
        /// .
        /// </summary>
        public void UpdateWatchEventCondition()
        {
        }
        
        public override IEnumerator Co_Restart()
        {
            AddRefreshCount();

            // リフレッシュ待ちを挟まないとIconのカウントダウンが止まらないため.
            SubRefreshCount();
            yield break;
        }

        public override IEnumerator Co_Clear()
        {
            AddRefreshCount();

            // 念の為ここで画像リークを防いでいます.
            // メニューリフレッシュの対応.
            m_uiCharaImage.RemoveImage();
            
            SubRefreshCount();
            yield break;
        }
        
        /// <summary>
        /// 選択中か.
        /// </summary>
        public bool isSelect { get; set; }
        
        /// <summary>
        /// .
        /// メンバーの選択モード(出撃・回復表示の違いに使用)
        /// </summary>
        public MemberSelectView.Mode mode { get; set; }

        /// <summary>
        /// .
        /// キャラのデータ
        /// </summary>
        public CharacterData charaData { get; set; }
        
        /// <summary>
        /// キャラID.
        /// </summary>
        public int characterID
        {
            get
            {
                // With no data the ID is -1, and the click callbacks pass that on.
                return charaData != null ? charaData.id : -1;
            }
        }
        
        /// <summary>
        /// 名前.
        /// </summary>
        public string characterName
        {
            get
            {
                return Database.Instance != null && Database.Instance.chara != null ? Database.Instance.chara.GetFullName(characterID) : string.Empty;
            }
        }
        
        /// <summary>
        /// 体力状態.
        /// </summary>
        public DyConst.Condition condition
        {
            get
            {
                // With no data, condition defaults to Normal and attendance to Career, so such a
                // row is treated as available in UpdateDisplay.
                return charaData != null ? charaData.condition : DyConst.Condition.Normal;
            }
        }

        /// <summary>
        /// 就業状況(アントレかバイトか).
        /// </summary>
        public DyConst.AttendanceType attendanceType
        {
            get
            {
                return charaData != null ? charaData.attendance : DyConst.AttendanceType.Career;
            }
        }

        /// <summary>
        /// 就業状況アイコンのUV.
        /// </summary>
        public Rect attendUV
        {
            get
            {
                // Assumes attendance enum values start at 1. Career's slot is its value minus 1.
                return m_attendanceUVs[(int)attendanceType - 1];
            }
        }

        /// <summary>
        /// ボタンパーツのタッチ判定の有効/無効を設定する.
        /// </summary>
        /// <param name="_isEnable">タッチ判定を有効にする</param>
        public void SetEnableTouch(bool _isEnable)
        {
            // Applies to every registered button part; a null list leaves touch unchanged.
            if (m_btnParts != null)
            {
                for (int i = 0; i < m_btnParts.Count; i++)
                {
                    m_btnParts[i].SetEnableTouch(_isEnable);
                }
            }
        }

        /// <summary>
        /// 表示を更新する.
        /// </summary>
        public void UpdateDisplay()
        {
            // A character is unavailable when exhausted or down, or when it is not in Career
            // attendance.
            bool isDisableChara = (condition == DyConst.Condition.Exhaustion || condition == DyConst.Condition.Down || attendanceType != DyConst.AttendanceType.Career);

            // キャラ名.
            if (m_uiCharaName != null)
            {
                m_uiCharaName.text = characterName;
            }

            // キャラ画像.
            if (m_uiCharaImage != null)
            {
                m_uiCharaImage.SetCharacterImage(LandeLor.Game.Common.TextureLoader.CharaPackType.IDIcon, characterID);
            }

            // 就業状態.
            if (m_uiAttendance != null)
            {
                m_uiAttendance.uvRect = attendUV;
            }

            // 体力表示コンポーネント.
            if (m_uiCondition != null)
            {
                m_uiCondition.SetCondition(condition);
            }

            // 回復時間.
            if (m_uiRemainTime != null)
            {
                // 一旦空にしておく.
                m_uiRemainTime.text = string.Empty;
                
                // 変更直後に表示を更新.
                Update();
            }

            // 回復時間背景.
            if (m_uiRemainTimeImage != null)
            {
                // Reads the text Update just wrote, so the backing image shows only when there is
                // a countdown to display.
                if (m_uiRemainTime.text == string.Empty)
                {
                    m_uiRemainTimeImage.enabled = false;
                }
                else
                {
                    m_uiRemainTimeImage.enabled = true;
                }
            }

            // 背景.
            if (m_uiBack != null)
            {
                // Selection takes priority: a selected row uses the Select frame even when the
                // character is unavailable.
                if (isSelect)
                {
                    m_uiBack.uvRect = m_backUVs[(int)BackType.Select];
                }
                else
                {
                    if (isDisableChara)
                    {
                        // 派遣・手当不可.
                        m_uiBack.uvRect = m_backUVs[(int)BackType.Wrong];
                    }
                    else
                    {
                        m_uiBack.uvRect = m_backUVs[(int)BackType.NotSelect];
                    }
                }
            }

            // ボタンパーツの表示のOn/Off,.
            if (m_btnParts != null)
            {
                for (int i = 0; i < m_btnParts.Count; i++)
                {
                    var parts = m_btnParts[i];

                    // The Chara button shows only in Patrol mode and only for available
                    // characters. CureMulti shows in Cure mode whatever the condition. Other part
                    // types are left as they are.
                    if (parts.partsType == MemberListItemBtnParts.PartsType.Chara)
                    {
                        bool isVisible = mode == MemberSelectView.Mode.Patrol;
                        isVisible &= !isDisableChara;
                        parts.SetVisible(isVisible);
                        // SetSelect also forces the part back to OffIdle before applying the
                        // selection image.
                        parts.SetSelect(isSelect);
                    }
                    else if (parts.partsType == MemberListItemBtnParts.PartsType.CureMulti)
                    {
                        bool isVisible = mode == MemberSelectView.Mode.Cure;
                        parts.SetVisible(isVisible);
                        parts.SetSelect(isSelect);
                    }
                }
            }
        }

        /// <summary>
        /// 「キャラActiveState」のボタンタップ時のコールバック.
        /// </summary>
        public void OnClick_Chara()
        {
            if (onClickChara != null)
            {
                onClickChara(characterID);
            }
        }
    
        /// <summary>
        /// 単体で行動を止める回復をすることが決定された時に呼ばれる処理.
        /// .
        /// </summary>
        public void OnClick_SingleCure()
        {
            if (onClickCureSingle != null)
            {
                onClickCureSingle(characterID);
            }
        }
        
        /// <summary>
        /// 一緒に行動を止める回復をすることが決定された時に呼ばれる処理.
        /// .
        /// </summary>
        public void OnClick_MultiCure()
        {
            if (onClickCureMulti != null)
            {
                // Sends -1 when the row has no character data.
                onClickCureMulti(this.characterID);
            }
        }
    }
}
