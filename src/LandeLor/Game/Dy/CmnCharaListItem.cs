/*
 * Builds one entry of a character list. It loads three child prefabs (a CmnCharaItem icon, a
 * CmnCharaFriendshipItem and a CmnNewItem) into serialized attach frames, then drives them and a
 * set of layout views from its data. InitializeFromLayout finds the views. Co_Restart loads the
 * children, resets every setting and redraws; Co_Clear hands the children back through
 * Co_FreePrefab. In between, an owner fills characterData or userData, useType, showMode and the
 * flags, then calls UpdateDisplay, which reads the derived properties and pushes the results to
 * every part. useType decides both the data source (userData for Friend, characterData otherwise)
 * and which parts are shown.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
    /// <summary>
    /// 共通キャラリストアイテム.
    /// </summary>
    public class CmnCharaListItem : UIObject
    {
        /// <summary>
        /// 利用用途の種別.
        /// </summary>
        public enum UseType
        {
            Normal,         // 通常リスト
            Result,         // リザルト時のリスト
            Training,       // 育成専用
            Friend,         // フレンド情報削除用
			/// <summary>
			/// Dy_Decide and Other share Formation's value, so every check for UseType.Formation
			/// below is also true for them; at run time the three cannot be told apart.
			/// </summary>
			Formation,		// ジェネレーションアーチファクト編成用
			Dy_Decide = Formation,	// 編成画面 (出撃メンバー決定)
			Other = Formation,		// 編成画面 (メニューからの編成)
		}
        #region serialize variables

        /// <summary>
        /// CmnCharaItem用のアタッチワク.
        /// </summary>
        [SerializeField] private RectTransform m_attachCharaItem;

        /// <summary>
        /// CmnFriendshipItem用のアタッチワク.
        /// </summary>
        [SerializeField] private RectTransform m_attachFriendshipItem;

        /// <summary>
        /// NEWアイコン用のアタッチワク
        /// </summary>
        [SerializeField] private RectTransform m_attachNewItem;

        /// <summary>
        /// キャラ名.
        /// </summary>
        [SerializeField] private Text m_uiCharacterName;

        /// <summary>
        /// ステータス表示種別のアイコン.
        /// </summary>
        [SerializeField] private ParamIcon m_uiParamIcon;

        /// <summary>
        /// 汎用数字.
        /// </summary>
        [SerializeField] private ManualNumberDigit m_uiParamNum;

        /// <summary>
        /// 絆UI用の選択中アイコン.
        /// </summary>
        [SerializeField] private RawImageEx m_uiFriendshipSelect;

        /// <summary>
        /// 武器カテゴリ.
        /// </summary>
        [SerializeField] private WeaponCategoryIcon m_uiWeaponCategory;

        /// <summary>
        /// コンディション.
        /// </summary>
        [SerializeField] private ConditionIcon m_uiCondition;

        /// <summary>
        /// イベント限定のコンディション.
        /// </summary>
        [SerializeField] private EventConditionIcon m_uiEventCondition;

        /// <summary>
        /// 友情アイコンアイコン.
        /// </summary>
        [SerializeField] private RawImageEx m_uiFriendIcon;

        /// <summary>
        /// 達人アイコン.
        /// </summary>
        [SerializeField] private TrnExpertIcon m_uiExpertIcon;

        #endregion serialize variables

        /// <summary>
        /// キャラ用レイアウト初期化処理.
        /// </summary>
        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            base.InitializeFromLayout(layout, uvMan);

            // 絆ベース選択状態View情報取得.
            if (m_uiFriendshipSelect != null)
            {
                // The selection marker is resolved to its runtime layout view through its
                // RectTransform, so UpdateDisplay can switch it via the view's enabled flag.
                m_friendshipSelectView = layoutRuntime.FindViewBase(m_uiFriendshipSelect.GetComponent<RectTransform>());
            }

            // パラメーター表示レイアウト.
            m_paramRootView = layout.FindViewByExId("root_charalist_s_chara_prm");

            // UpdateDisplay null-checks each of these views, so a layout that lacks one of these
            // IDs simply leaves that part unmanaged.
            m_newView = layout.FindViewByExId("root_charalist_s_new");

            m_nameBaseView = layout.FindViewByExId("sw_chara_prm_s_name_base");
            m_nameView = layout.FindViewByExId("sw_chara_prm_s_nametxt");
            m_friendView = layout.FindViewByExId("sw_chara_prm_s_love_icon");
            m_cureBtnView = layout.FindViewByExId("sw_chara_prm_s_btn_kaihuku");

            // 奥義Lvのみアップ表示アイコン
            m_arousalView = layout.FindViewByExId("chara_prm_power_up_anim_power_up");

            // 固有エフェクト表示アイコン
            m_specialEffectView = layout.FindViewByExId("root_charalist_s_icon_ev_up_equipment_tc");
            // Falls back to a second ID when the first is not found, so either of two layouts can
            // supply the special-effect icon.
            if(m_specialEffectView == null)
            {
                m_specialEffectView = layout.FindViewByExId("root_charalist_l_icon_ev_up_tc");
            }
            return true;
        }

        /// <summary>
        /// 再生処理.
        /// </summary>
        public override IEnumerator Co_Restart()
        {
            AddRefreshCount();
            {
                // The three child prefabs load one after another, each waiting for the previous
                // one. All of them must exist before the UpdateDisplay call below so it can push
                // data into them.
                yield return StartCoroutine(Co_SeupCharacterIcon());
                yield return StartCoroutine(Co_SetupLoveIcon());
                yield return StartCoroutine(Co_SetupNewIcon());

                // Resets every display input so a pooled item shows no leftover character. With
                // both data sources null, charaID becomes -1 and charaName empty, and eventID 0
                // keeps the special-effect check off.
                characterData = null;
                friendshipBaseCharacterData = null;
                userData = null;
                useType = UseType.Normal;
                showMode = DyConst.ParamDispMode.Start;
                isLeader = false;
                isFriend = false;
                trainingID = -1;
                isShowNew = false;
                isForceShowCondition = false;
                isSortie = false;
                selectType = CmnCharaItem.SelectType.None;
                trainingType = CmnCharaItem.TrainingTargetType.None;
                eventID = 0;

                UpdateDisplay();
                // Touch is re-enabled after the redraw, undoing any SetEnableTouch(false) from the
                // item's previous use.
                SetEnableTouch(true);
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
                if (m_charaItem != null)
                {
                    // Each child goes back under the same asset type it was loaded with, and its
                    // field is nulled so later display and touch calls skip it. Co_Restart must
                    // run again to reload the children.
                    yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnCharaItem, m_charaItem.gameObject));
                    m_charaItem = null;
                }

                if( m_friendshipItem != null)
                {
                    yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnFriendshipItem, m_friendshipItem.gameObject));
                    m_friendshipItem = null;
                }

                if (m_newItem != null)
                {
                    yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnNewItem, m_newItem.gameObject));
                    m_newItem = null;
                }

            }
            SubRefreshCount();
        }

        /// <summary>
        /// キャラアイコン設定コルーチン.
        /// </summary>
        private IEnumerator Co_SeupCharacterIcon()
        {
            if (m_attachCharaItem != null)
            {
                // The load callback only captures the CmnCharaItem component; the code after the
                // yield assumes it is already set, so loading must have completed by then.
                yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnCharaItem,
                    (GameObject loadObj) => 
                    {
                        m_charaItem = loadObj.GetComponent<CmnCharaItem>();
                    }, true));

                // The position is zeroed before reparenting. The child's tap is routed through
                // OnClick_Character to onClickCharacter, so list owners subscribe on this item
                // rather than on the child.
                m_charaItem.rectTransform.anchoredPosition = Vector2.zero;

                // キャラ決定コールバック.
                m_charaItem.onClickChara = OnClick_Character;

                // 選択状態を親に持つアタッチ座標取得.
                var attachAbs = layoutRuntime.FindViewBase(m_attachCharaItem) as AbsoluteLayout;
                // The attach frame is passed both as a transform and as its runtime AbsoluteLayout
                // view when the loaded child is parented under it.
                DyUtility.SetParent(m_attachCharaItem.transform, attachAbs, m_charaItem.transform, false);
            }
        }

        /// <summary>
        /// 絆アイコン設定処理.
        /// </summary>
        private IEnumerator Co_SetupLoveIcon()
        {
            if (m_attachFriendshipItem != null)
            {
                yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnFriendshipItem,
                    (GameObject loadObj) =>
                    {
                        m_friendshipItem = loadObj.GetComponent<CmnCharaFriendshipItem>();
                    }, true));

                var attachAbs = layoutRuntime.FindViewBase(m_attachFriendshipItem) as AbsoluteLayout;
                // Uses the same load-and-attach pattern as the character icon, without a position
                // reset or callback. Whether it shows is decided later in UpdateDisplay through
                // isShowFriendship.
                DyUtility.SetParent(m_attachFriendshipItem.transform, attachAbs, m_friendshipItem.transform, false);
            }

        }

        /// <summary>
        /// NEWアイコンの設定処理.
        /// </summary>
        private IEnumerator Co_SetupNewIcon()
        {
            if (m_attachNewItem != null)
            {
                yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnNewItem,
                    (GameObject loadObj) =>
                    {
                        m_newItem = loadObj.GetComponent<CmnNewItem>();
                    }, true));

                var attachAbs = layoutRuntime.FindViewBase(m_attachNewItem) as AbsoluteLayout;
                // Attached the same way; its visibility is decided in UpdateDisplay from
                // isShowNew.
                DyUtility.SetParent(m_attachNewItem.transform, attachAbs, m_newItem.transform, false);
            }
        }

        #region proeprty

        /// <summary>
        /// キャラクターアイテム参照.
        /// </summary>
        public CmnCharaItem charaItem { get { return m_charaItem; } }

        /// <summary>
        /// 表示しているキャラクター情報.
        /// </summary>
        public CharacterData characterData { get; set; }

        /// <summary>
        /// フレンドシップベースキャラクター.
        /// </summary>
        public CharacterData friendshipBaseCharacterData { get; set; }

        /// <summary>
        /// 表示しているフレンドのデータ.
        /// </summary>
        public OtherUserData userData { get; set; }

        /// <summary>
        /// キャラクターのステータス情報.
        /// </summary>
        public CharacterStatusData charaStatusData
        {
            get
            {
                // Friend entries read status from userData; all other use types read
                // characterData.status. Null is returned when the source for the current use type
                // is missing, even if the other source is set.
                switch (useType)
                {
                    case UseType.Friend:
                        if (userData != null)
                        {
                            return userData.characterStatus;
                        }
                        break;

                    default:
                        if (characterData != null)
                        {
                            return characterData.status;
                        }
                        break;
                }

                return null;
            }
        }

        /// <summary>
        /// 表示モード.
        /// </summary>
        public DyConst.ParamDispMode showMode
        {
            get { return m_showMode; }
            set { m_showMode = value; }
        }

        /// <summary>
        /// キャラクターID.
        /// </summary>
        public int charaID
        {
            get
            {
                // Uses the same source choice as charaStatusData, but non-Friend entries read
                // characterData.id. The -1 fallback is what charaName and trainingGoodType test
                // for "no character".
                switch (useType)
                {
                    case UseType.Friend:
                        {
                            if (userData != null)
                            {
                                return userData.characterStatus.characterID;
                            }
                            break;
                        }
                    default:
                        {
                            if (characterData != null)
                            {
                                return characterData.id;
                            }
                            break;
                        }
                }

                return -1;
            }
        }

        /// <summary>
        /// キャラクター名.
        /// </summary>
        public string charaName
        {
            get
            {
                if (charaID != -1)
                {
                    // The database lookup is skipped for -1, so an empty item shows an empty name.
                    return Database.Instance.chara.GetFirstName(charaID);
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// リーダーキャラかどうか.
        /// </summary>
        public bool isLeader { get; set; }

        /// <summary>
        /// フレンド編成中かどうか.
        /// </summary>
        public bool isFriend { get; set; }

        /// <summary>
        /// トレーニングID(ある場合のみ設定可).
        /// </summary>
        public int trainingID { get; set; }

        /// <summary>
        /// 武器カテゴリの取得.
        /// </summary>
        public LandeLor.Game.Common.WeaponType weaponCategory
        {
            get
            {
                // Looks up the character's initial weapon and returns its weapon_type. If either
                // lookup finds nothing (for example when charaID is -1), the result is Revolver,
                // so the category icon always gets a value.
                var charaDB = Database.Instance.chara.GetDbData(charaID);
                if (charaDB != null)
                {
                    var weaponDB = Database.Instance.weapon.GetDbData(charaDB.initial_weapon_id);
                    if (weaponDB != null)
                    {
                        return (WeaponType)weaponDB.weapon_type;
                    }
                }

                return WeaponType.Revolver;
            }
        }

        /// <summary>
        /// コンディションの取得.
        /// </summary>
        public DyConst.Condition condition
        {
            get
            {
                // Friend entries and items without characterData report Normal. eventCondition
                // (None) and attendance (Career) follow the same pattern, so friend data never
                // shows these states.
                switch (useType)
                {
                    case UseType.Friend:
                        break;
                    default:
                        if (characterData != null)
                        {
                            return characterData.condition;
                        }
                        break;
                }
                return DyConst.Condition.Normal;
            }
        }

        /// <summary>
        /// イベント限定コンディションの取得.
        /// </summary>
        public DyConst.EventCondition eventCondition
        {
            get
            {
                switch (useType)
                {
                    case UseType.Friend:
                        break;
                    default:
                        if (characterData != null)
                        {
                            return characterData.eventCondition;
                        }
                        break;
                }
                return DyConst.EventCondition.None;
            }
        }

        /// <summary>
        /// 出動状態の取得.
        /// </summary>
        public DyConst.AttendanceType attendance
        {
            get
            {
                switch (useType)
                {
                    case UseType.Friend:
                        break;
                    default:
                        if (characterData != null)
                        {
                            return characterData.attendance;
                        }
                        break;
                }
                return DyConst.AttendanceType.Career;
            }
        }

        /// <summary>
        /// 育成トレーニング達人種別.
        /// </summary>
        public DyConst.TrainingGoodType trainingGoodType
        {
            get
            {
                if (charaID != -1)
                {
                    // trainingID is passed as is; Co_Restart resets it to -1 and leaves it so
                    // until the owner sets one.
                    return DyUtility.GetTrainingGoodBad(trainingID, charaID);
                }

                return DyConst.TrainingGoodType.Nomal;
            }
        }

        /// <summary>
        /// 絆の課題ベースキャラとして表示するかどうか.
        /// </summary>
        public bool isShowFriendshipBase
        {
            get
            {
                switch (useType)
                {
                    case UseType.Friend:
                        break;
                    default:
                        if (characterData != null)
                        {
                            // Compared with ==, while isShowFriendship uses != on the same pair.
                            // So with a base set and characterData present, exactly one of the two
                            // is true: the base character's own entry shows the selection marker.
                            return friendshipBaseCharacterData != null && 
                                (characterData == friendshipBaseCharacterData);
                        }
                        break;
                }
                return false;
            }
        }

        /// <summary>
        /// 絆アイテムを表示するかどうか.
        /// </summary>
        public bool isShowFriendship
        {
            get
            {
                switch (useType)
                {
                    case UseType.Friend:
                        break;
                    default:
                        if (characterData != null)
                        {
                            // Non-base entries show the friendship item instead, which then
                            // displays this character's level toward the base. With no base set,
                            // neither the item nor the base marker shows.
                            return friendshipBaseCharacterData != null &&
                                (characterData != friendshipBaseCharacterData);
                        }
                        break;
                }
                return false;
            }
        }

        /// <summary>
        /// NEWアイコンを表示するかどうか.
        /// </summary>
        public bool isShowNew { get; set; }

        /// <summary>
        /// 強制でコンディションの表示を行うかどうか.
        /// </summary>
        public bool isForceShowCondition { get; set; }

        /// <summary>
        /// 選択タイプの種別.
        /// </summary>
        public CmnCharaItem.SelectType selectType { get; set; }

        /// <summary>
        /// トレーニングキャラクターの種別.
        /// </summary>
        public CmnCharaItem.TrainingTargetType trainingType { get; set; }

        /// <summary>
        /// 表示モードで引数した最終的に表示する値.
        /// </summary>
        public int paramerterValue
        {
            get
            {
                switch (useType)
                {
                    case UseType.Friend:
                        break;

                    default:
                        if (characterData != null)
                        {
                            var csd = characterData.status;
                            // Friend entries and items without characterData show 0. Start shows
                            // the character level, and the stat modes pick a value per use type as
                            // below. Modes with no case here, such as WeaponCategory or Condition,
                            // fall through to 0.
                            switch (showMode)
                            {
                                case DyConst.ParamDispMode.Start:
                                    {
                                        return csd.characterLv;
                                    }
                                case DyConst.ParamDispMode.HP:
                                    {
                                        // Formation entries (including Dy_Decide and Other) read
                                        // the status total directly. Other use types sum the
                                        // character, equip and boost parts and cast the sum to
                                        // int; for example charaHP 1200 + equipHP 300 + boostHP 50
                                        // shows 1550.
                                        if (useType == UseType.Formation)
                                        {
                                            //ジェネアチのキャラステータスは直接ジェネアチによって加算されたボーナスを持つ
                                            return (int)(csd.totalHP);
                                        }
                                        else
                                        {
                                            return (int)(csd.charaHP + csd.equipHP + csd.boostHP);
                                        }
                                    }
                                case DyConst.ParamDispMode.Attack:
                                    {
                                        if (useType == UseType.Formation)
                                        {
                                            //ジェネアチのキャラステータスは直接ジェネアチによって加算されたボーナスを持つ
                                            return (int)(csd.totalAttack);
                                        }
                                        else
                                        {
                                            return (int)(csd.charaAttack + csd.equipAttack + csd.boostAttack);
                                        }
                                    }
                                case DyConst.ParamDispMode.Defense:
                                    {
                                        if (useType == UseType.Formation)
                                        {
                                            //ジェネアチのキャラステータスは直接ジェネアチによって加算されたボーナスを持つ
                                            return (int)(characterData.status.totalDefense);
                                        }
                                        else
                                        {
                                            return (int)(csd.charaDefense + csd.equipDefense + csd.boostDefense);
                                        }
                                    }
                                case DyConst.ParamDispMode.Evasion:
                                    {
                                        if (useType == UseType.Formation)
                                        {
                                            //ジェネアチのキャラステータスは直接ジェネアチによって加算されたボーナスを持つ
                                            return (int)(characterData.status.totalEvasion);
                                        }
                                        else
                                        {
                                            return (int)(csd.charaEvasion + csd.equipEvasion + csd.boostEvasion);
                                        }
                                    }
                                case DyConst.ParamDispMode.Precision:
                                    {
                                        if (useType == UseType.Formation)
                                        {
                                            //ジェネアチのキャラステータスは直接ジェネアチによって加算されたボーナスを持つ
                                            return (int)(characterData.status.totalPrecision);
                                        }
                                        else
                                        {
                                            return (int)(csd.charaPrecision + csd.equipPrecision + csd.boostPrecision);
                                        }
                                    }
                            }
                        }
                        break;
                }

                return 0;
            }
        }

        /// <summary>
        /// アプラクシア状態かどうか.
        /// </summary>
        public bool isApraxiaCondition
        {
            get
            {
                switch (useType)
                {
                    case UseType.Friend:
                        break;
                    default:

                        if (characterData != null)
                        {
                            return characterData.isApraxiaCondition;
                        }
                        break;
                }

                return false;
            }
        }

        /// <summary>
        /// 選択可能かどうか.
        /// </summary>
        public bool isSelectable
        {
            get
            {

                // An entry is selectable only when none of these hold: apraxia condition, any
                // selection or training mark, sortie, or an attendance other than Career. Friend
                // entries pass the apraxia and attendance checks because those read as neutral for
                // Friend.
                if (isApraxiaCondition
                    || selectType != CmnCharaItem.SelectType.None
                    || trainingType != CmnCharaItem.TrainingTargetType.None
                    || isSortie
                    || attendance != DyConst.AttendanceType.Career)
                {
                    return false;
                }

                return true;
            }
        }

        public bool isArousal
        {
            get
            {
                // Reads characterData regardless of useType, unlike the properties above.
                // UpdateDisplay only uses it for Formation entries.
                return (characterData != null && characterData.status.isArousal) ? true : false;
            }
        }

        public bool isSpecialEffect
        {
            get
            {
                // Needs both a status and a positive eventID, so the eventID of 0 set by
                // Co_Restart keeps the effect icon off until the owner sets one.
                if(charaStatusData != null && 0 < eventID)
                {
                    return charaStatusData.IsExistAnyEquipEffect(eventID);
                }
                return false;
            }
        }

        /// <summary>
        /// 出動中かどうか.
        /// </summary>
        public bool isSortie;
        /// <summary>
        /// Read by isSpecialEffect; it stays 0 after Co_Restart until the owner assigns it.
        /// </summary>
        public int eventID;
        #endregion property

        /// <summary>
        /// 選択状態の設定処理.
        /// </summary>
        public void SetEnableSelect(bool isEnable)
        {
            if (m_charaItem != null)
            {
                m_charaItem.SetEnableSelect(isEnable);
            }
        }

        /// <summary>
        /// タッチ有効状態の設定処理.
        /// </summary>
        public void SetEnableTouch(bool isEnable)
        {
            if (m_charaItem != null)
            {
                m_charaItem.SetEnableTouch(isEnable);
            }
        }

        /// <summary>
        /// 表示状態更新処理.
        /// </summary>
        public void UpdateDisplay()
        {
            // キャラ名.
            if (m_uiCharacterName != null)
            {
                m_uiCharacterName.text = charaName;
            }

            // ステータス表示種別のアイコン.
            if (m_uiParamIcon != null)
            {
                m_uiParamIcon.SetParam(showMode);
            }

            // 汎用数字.
            if (m_uiParamNum != null)
            {
                // The number is hidden in WeaponCategory and Condition modes, where the weapon and
                // condition icons take its place. paramerterValue is only computed when the number
                // is shown.
                m_uiParamNum.SetEnable(showMode != DyConst.ParamDispMode.WeaponCategory &&
                    showMode != DyConst.ParamDispMode.Condition);

                if(m_uiParamNum.GetEnable())
                {
                    m_uiParamNum.SetNumber(paramerterValue, false);
                }
            }

            // 絆の課題ベースキャラ表示.
            if (m_friendshipSelectView != null)
            {
                // The marker shows only on the entry whose characterData is the friendship base
                // character.
                m_friendshipSelectView.enabled = isShowFriendshipBase;
            }

            // キャラアイコン.
            if (m_charaItem != null)
            {
                // Copies this item's state into the child icon. Result entries then get
                // attendance, sortie, training and selection reset to neutral, so result lists
                // draw plain icons while this item's own properties keep their values.
                m_charaItem.charaData = charaStatusData;
                m_charaItem.attendType = attendance;
                m_charaItem.isSortie = isSortie;
                m_charaItem.trainigSelectType = trainingType;
                m_charaItem.selectType = selectType;
                m_charaItem.trainigSelectType = trainingType;
                if (useType == UseType.Result)
                {
                    // リザルト時、出動キャラや状態をなくす.
                    m_charaItem.attendType = DyConst.AttendanceType.Career;
                    m_charaItem.isSortie = false;
                    m_charaItem.trainigSelectType = CmnCharaItem.TrainingTargetType.None;
                    m_charaItem.selectType = CmnCharaItem.SelectType.None;
                    m_charaItem.trainigSelectType = CmnCharaItem.TrainingTargetType.None;
                }
                // Runs only after all assignments, since the child reads them once per call.
                m_charaItem.UpdateDisp();
            }

            // 絆アイテム.
            if (m_friendshipItem != null)
            {
                // Visibility is set first. Data is passed and redrawn only while the item is
                // active, so a hidden friendship item keeps its previous references.
                m_friendshipItem.SetEnable(isShowFriendship);
                if (m_friendshipItem.GetEnable())
                {
                    m_friendshipItem.characterData = characterData;
                    m_friendshipItem.friendshipBaseCharacterData = friendshipBaseCharacterData;
                    m_friendshipItem.UpdateDisp();
                }
            }

            // NEWアイコン.
            if (m_newItem != null)
            {
                m_newItem.SetEnable(isShowNew);
            }

            // 武器カテゴリ.
            if (m_uiWeaponCategory != null)
            {
                m_uiWeaponCategory.SetEnable(showMode == DyConst.ParamDispMode.WeaponCategory);
                // The category is set even when the icon is hidden, so weaponCategory's database
                // lookups run on every redraw.
                m_uiWeaponCategory.SetCategory(WeaponCategoryIcon.Type.Normal, weaponCategory);
            }

            // コンディション.
            if (m_uiCondition != null)
            {
                // isForceShowCondition shows the condition regardless of showMode. The event
                // condition icon below follows the same rule.
                m_uiCondition.isEnabled = (isForceShowCondition || showMode == DyConst.ParamDispMode.Condition);

                if (m_uiCondition.isEnabled)
                {
                    m_uiCondition.SetCondition(condition);
                }
            }

            // イベント限定のコンディション.
            if (m_uiEventCondition != null)
            {
                m_uiEventCondition.isEnabled = (isForceShowCondition || showMode == DyConst.ParamDispMode.Condition);

                if (m_uiEventCondition.isEnabled)
                {
                    m_uiEventCondition.SetCondition(eventCondition);
                }
            }

            // 友情アイコン.
            if (m_uiFriendIcon != null)
            {
                m_uiFriendIcon.enabled = isFriend;
            }

            // 達人アイコン.
            if(m_uiExpertIcon != null)
            {
                // The expert icon is enabled only for Training entries, but its type is assigned
                // on every redraw.
                m_uiExpertIcon.isEnable = (useType == UseType.Training);
                m_uiExpertIcon.SetType(trainingGoodType);
            }

            // フレンド以外で表示
            if(m_paramRootView != null)
            {
                // From here on, views depend only on useType. Because Dy_Decide and Other equal
                // Formation, they get Formation's layout.
                m_paramRootView.enabled = useType != UseType.Friend;
            }

            if (m_newView != null)
            {
                m_newView.enabled = (useType == UseType.Normal);
            }

            // 使用用途によりレイアウトを調整
            if (m_nameBaseView != null)
            {
                m_nameBaseView.enabled = (useType == UseType.Normal) || (useType == UseType.Formation);
            }

            if (m_nameView != null)
            {
                m_nameView.enabled = (useType == UseType.Normal) || (useType == UseType.Formation);
            }

            if (m_friendView != null)
            {
                // The friend-view icon is also kept for Training entries, unlike the name and
                // cure-button views.
                m_friendView.enabled = (useType == UseType.Normal) || (useType == UseType.Training) || (useType == UseType.Formation);
            }

            if (m_cureBtnView != null)
            {
                // OnClick_Cure is triggered from CmnCharaListItemBtnParts set to the Cure type.
                m_cureBtnView.enabled = (useType == UseType.Normal) || (useType == UseType.Formation);
            }

            // Shown only for Formation entries whose status has isArousal set.
            if (m_arousalView != null)
            {
                // ジェネアチかつ奥義Lvのみアップしたなら
                m_arousalView.enabled = (useType == UseType.Formation) && (isArousal == true);
            }

            if(m_specialEffectView != null)
            {
                // ジェネアチかつ固有エフェクトをもってるなら
                m_specialEffectView.enabled = (useType == UseType.Formation) && (isSpecialEffect == true);
            }
        }

        #region コールバック処理

        /// <summary>
        /// キャラタップ処理.
        /// </summary>
        /// <param name="id">キャラクターID</param>
        public void OnClick_Character(int id)
        {
            // Receives the ID from the child icon's callback and forwards it unchanged; nothing
            // happens if no handler is assigned.
            if(onClickCharacter != null)
            {
                onClickCharacter(id);
            }
        }

        /// <summary>
        /// 回復ボタンを押した際の処理.
        /// </summary>
        public void OnClick_Cure()
        {
            if (onClickCure != null)
            {
                // Reports this item's charaID, which may be -1 if no character is set.
                onClickCure(charaID);
            }
        }

        #endregion コールバック処理

        /// <summary>
        /// 表示タップ時のコールバック処理.
        /// </summary>
        public System.Action<int> onClickCharacter { get; set; }

        /// <summary>
        /// 回復ボタンを押した際のコールバック処理.
        /// </summary>
        public System.Action<int> onClickCure { get; set; }

        /// <summary>
        /// 利用用途.
        /// </summary>
        public UseType useType;

        #region private 変数

        /// <summary>
        /// キャラクターアイテム.
        /// </summary>
        private CmnCharaItem m_charaItem;

        /// <summary>
        /// 絆アイテム
        /// </summary>
        private CmnCharaFriendshipItem m_friendshipItem;

        /// <summary>
        /// NEWアイテム.
        /// </summary>
        private CmnNewItem m_newItem;

        /// <summary>
        /// 絆ベース選択状態View.
        /// </summary>
        private ViewBase m_friendshipSelectView;

        /// <summary>
        /// パラメータールート表示View.
        /// </summary>
        private ViewBase m_paramRootView;

        /// <summary>
        /// NEW利用用途ごとのViewオブジェクト.
        /// </summary>
        private ViewBase m_newView;

        /// <summary>
        /// These views are found in InitializeFromLayout and switched by useType in UpdateDisplay.
        /// </summary>
        private ViewBase m_nameBaseView;

        private ViewBase m_nameView;

        private ViewBase m_friendView;

        private ViewBase m_cureBtnView;

        private ViewBase m_arousalView;

        private ViewBase m_specialEffectView;

        /// <summary>
        /// 表示モード.
        /// </summary>
        private DyConst.ParamDispMode m_showMode = DyConst.ParamDispMode.Start;

        #endregion private 変数
    }
}
