/*
 * Displays one character's icon tile: a loaded image, a training-target badge, an attendance icon,
 * a layout animation state and a button whose look follows the selection type.
 * InitializeFromLayout must run first, since it builds the badge UV table and finds the animated
 * layout that UpdateDisp relies on. Co_Restart sets up the image, resets every display field to a
 * neutral value and redraws. Co_Clear clears the image and waits for it to finish. An owner sets
 * charaData, isSortie and the three type properties, then calls UpdateDisp to apply them all at
 * once. OnClick_Chara forwards the character ID to onClickChara.
 */
using System;
using System.Collections;
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
    /// <summary>
    /// キャラクターアイテム.
    /// </summary>
    public class CmnCharaItem : UIObject
    {
        /// <summary>
        /// 選択エフェクト表示種別.
        /// </summary>
        public enum SelectType
        {
            None,
            Select,
            Impossible,
        }

        /// <summary>
        /// トレーニングキャラクターの種別.
        /// </summary>
        public enum TrainingTargetType
        {
            None,
            Training,   // 育てるキャラ
            Support,    // パートナー
        }

        /// <summary>
        /// キャラ決定コールバック.
        /// </summary>
        public Action<int> onClickChara { get; set; }

        #region serialize variables

        /// <summary>
        /// キャラクターアイコン.
        /// </summary>
        [SerializeField] private LoadImageIcon m_charaIcon;

        /// <summary>
        /// 選択状態アイコン.
        /// </summary>
        [SerializeField] private RawImageEx m_selectIcon;

        /// <summary>
        /// 出動状態アイコン
        /// </summary>
        [SerializeField] private AttendanceIcon m_attendIcon;

        /// <summary>
        /// ボタンパーツのスクリプト.
        /// </summary>
        [SerializeField] private CmnCharaBtnParts m_button;

        #endregion serialize variables

        /// <summary>
        /// キャラ用レイアウト初期化処理.
        /// </summary>
        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            base.InitializeFromLayout(layout, uvMan);

            // トレーニング状態UV位置情報を生成.
            m_trainingUVRects = new Rect[Utility.EnumCount<TrainingTargetType>()];
            // The table is sized by Utility.EnumCount of TrainingTargetType and indexed by the
            // enum's integer value, so entries must follow the enum order: None at 0, Training at
            // 1, Support at 2. Entry 0 is a zero-sized rect, so an untrained character's badge
            // samples no texture area.
            m_trainingUVRects[0] = new Rect(0.0f, 0.0f, 0.0f, 0.0f);

            // 育てるキャラ.
            TexUVData data = uvMan.GetUVData("chara_icon_training");
            // Each badge rect comes from the layout's UV manager by its atlas entry name and is
            // converted with LayoutUGUIUtility.MakeUnityUVRect, so it can be assigned directly to
            // the RawImageEx uvRect in UpdateDisp.
            m_trainingUVRects[1] = LayoutUGUIUtility.MakeUnityUVRect(data);

            // パートナー.
            data = uvMan.GetUVData("chara_icon_training_sup");
            m_trainingUVRects[2] = LayoutUGUIUtility.MakeUnityUVRect(data);

            // アニメ情報取得.
            m_animStateAbs = layout.FindViewByExId("swtbl_icon_chara_chara_icon") as AbsoluteLayout;

            return true;
        }

        /// <summary>
        /// 再生処理.
        /// </summary>
        public override IEnumerator Co_Restart()
        {
            // AddRefreshCount and SubRefreshCount bracket the whole coroutine as a pair. Every
            // yield happens between them, so the count stays raised while the image is loading.
            AddRefreshCount();
            {
                // Waits for the icon image to be fully set up before the fields are reset, so the
                // UpdateDisp call below draws into a ready icon.
                yield return StartCoroutine(Co_SetupImage());

                // All display inputs return to neutral values: no character (charaID becomes -1),
                // not sortie, no selection, no training badge and Career attendance. This way a
                // reused item shows nothing from its previous character.
                charaData = null;
                isSortie = false;
                selectType = SelectType.None;
                trainigSelectType = TrainingTargetType.None;
                attendType = DyConst.AttendanceType.Career;
                UpdateDisp();
            }
            SubRefreshCount();
        }

        /// <summary>
        /// 停止処理.
        /// </summary>
        public override IEnumerator Co_Clear()
        {
            AddRefreshCount();
            {
                m_charaIcon.Clear();
                // Polls once per frame until the icon finishes its clearing refresh, so the
                // refresh count is not lowered while the icon is still busy.
                while(m_charaIcon.doRefreshing)
                {
                    yield return null;
                }
            }
            SubRefreshCount();
        }

        /// <summary>
        /// 画像設定処理.
        /// </summary>
        private IEnumerator Co_SetupImage()
        {
            // イメージの設定.
            m_charaIcon.Setup(null);
            // The sequence is Setup, wait for isReady, then Restart and wait for the refresh to
            // end. Restart is only called once isReady has turned true.
            while(!m_charaIcon.isReady)
            {
                yield return null;
            }
            m_charaIcon.Restart();
            while(m_charaIcon.doRefreshing)
            {
                yield return null;
            }
        }

        #region property

        /// <summary>
        /// キャラクター情報.
        /// </summary>
        public CharacterStatusData charaData { get; set; }

        /// <summary>
        /// キャラクターID.
        /// </summary>
        public int charaID
        {
            get
            {
                if(charaData != null)
                {
                    return charaData.characterID;
                }

                // -1 marks "no character"; UpdateDisp passes this value to SetCharacterImage
                // unchanged, and OnClick_Chara reports it unchanged.
                return -1;
            }
        }

        /// <summary>
        /// 選択状態の表示種別.
        /// </summary>
        public SelectType selectType
        {
            get { return m_selectType; }
            set
            {
                 m_selectType = value;
            }
        }

        /// <summary>
        /// 状態種別.
        /// </summary>
        public TrainingTargetType trainigSelectType
        {
            get { return m_trainingSelectType; }
            set { m_trainingSelectType = value; }
        }

        /// <summary>
        /// 出動状態種別.
        /// </summary>
        public DyConst.AttendanceType attendType
        {
            get { return m_attendType; }
            set { m_attendType = value; }
        }
        #endregion property

        /// <summary>
        /// 選択状態の有効/無効状態設定処理.
        /// </summary>
        public void SetEnableSelect(bool isEnable)
        {
        }

        /// <summary>
        /// ボタンのタッチ有効/無効状態の設定処理.
        /// </summary>
        public void SetEnableTouch(bool isEnable)
        {
            // The button reference is optional; without it the touch state cannot change and the
            // call does nothing.
            if(m_button != null)
            {
                m_button.SetEnableTouch(isEnable);
            }
        }

        /// <summary>
        /// 表示状態更新処理.
        /// </summary>
        public void UpdateDisp()
        {
            if(m_charaIcon != null)
            {
                m_charaIcon.SetCharacterImage(TextureLoader.CharaPackType.Icon, charaID);
            }

            if(m_selectIcon != null)
            {
                // Casting the enum to int picks the rect built in InitializeFromLayout; for
                // example Support (2) selects the chara_icon_training_sup rect. Calling UpdateDisp
                // before InitializeFromLayout would index a null table.
                m_selectIcon.uvRect = m_trainingUVRects[(int)trainigSelectType];
            }

            if(m_attendIcon != null)
            {
                m_attendIcon.SetAttendance(attendType);
            }

            if(m_animStateAbs != null)
            {
                // The state is chosen by priority: a non-Career attendance beats a training
                // target, which beats isSortie. For example, a Support target that is also sortie
                // gets 2, while a Career, untrained, non-sortie character stays at 0.
                int state = 0;
                if (attendType != DyConst.AttendanceType.Career)
                {
                    // オペレーション出動中のキャラはオペレーションアイテムをミュート表示
                    state = 3;
                }
                else if (trainigSelectType != TrainingTargetType.None)
                {
                    // トレーニング対象者（育成、サポート）はundock表示なし
                    state = 2;
                }
                else if(isSortie)
                {
                    // 出動可能キャラはundock表示
                    state = 1;
                }
                // The animation is started on every UpdateDisp, even when the chosen state has not
                // changed since the last call.
                m_animStateAbs.StartSiblingAnimGoStop(state, state);
            }

            if(m_button != null)
            {
                // Select and Impossible each get their own button look. None goes through
                // ForceOffIdle, so a previous selection or impossible look does not stay on a
                // reused item.
                if(selectType == SelectType.Select)
                {
                    m_button.Selected();
                }
                else if(selectType == SelectType.Impossible)
                {
                    m_button.SetImpossibleTouch();
                }
                else
                {
                    m_button.ForceOffIdle();
                }
            }
        }

        #region ui event function

        /// <summary>
        /// キャラアイコンタップ時のイベントハンドラ.
        /// </summary>
        public void OnClick_Chara()
        {
            if(onClickChara != null)
            {
                // Reports charaID, which is -1 when no character is assigned. The callback is
                // optional and is skipped when unset.
                onClickChara(charaID);
            }
        }

        #endregion  ui event function

        #region private 変数

        /// <summary>
        /// 選択状態の表示種別.
        /// </summary>
        private SelectType m_selectType = SelectType.None;

        /// <summary>
        /// トレーニング選択状態の表示種別. 
        /// </summary>
        private TrainingTargetType m_trainingSelectType = TrainingTargetType.None;

        /// <summary>
        /// 出動状態の表示種別.
        /// </summary>
        private DyConst.AttendanceType m_attendType = DyConst.AttendanceType.Career;

        /// <summary>
        /// トレーニング選択状態UV座標リスト.
        /// </summary>
        private Rect[] m_trainingUVRects;

        /// <summary>
        /// レイアウトアニメ状態管理用.
        /// </summary>
        private AbsoluteLayout m_animStateAbs;

        /// <summary>
        /// Set by the owner before UpdateDisp. It only selects animation state 1, when neither
        /// attendance nor training applies.
        /// </summary>
        public bool isSortie;
        #endregion private 変数
    }
}
