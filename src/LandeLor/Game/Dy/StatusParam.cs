/*
 * Displays one status value as an icon plus digits, with the icon set chosen by m_useType.
 * GenerateTexNameList builds one texture name per Param index for that use type, and always fills
 * in the four training entries. InitializeFromLayout resolves these names to UVs, with a zero rect
 * for a null or missing name, then applies the serialized m_mode and shows 0. SetNumber is virtual
 * so that StatusParamVar can extend it.
 */
using System;
using UnityEngine;
using LanbeTix.Gfx;
using LanbeTix;


namespace LandeLor.Game.Dy
{
    public class StatusParam : LayoutUGUIScriptBase
    {
        /// <summary>
        /// The value of each member is the index into the texture name array and into m_iconUVs, so
        /// the order matters.
        /// </summary>
        public enum Param
        {
            Lv = 0,           // 0 レベル
            Attack,           // 1 攻撃力
            Defense,          // 2 防御力
            Evasion,          // 3 回避力
            Weapon,           // 4 装備(武器)
            Version,          // 5 初期版
            HP,               // 6 HP
            Precision,        // 7 ハイエンドパフォーマンス(精密度)
            Condition,        // 8 体調
            Remain,           // 9 残存
            Power,            // 10 BASIC_TRAINING_POWER
            Physical,         // 11
            GirlPower,        // 12
            Mental,           // 13
        }

        /// <summary>
        /// Selects which of the non-training Param entries receive texture names in
        /// GenerateTexNameList.
        /// </summary>
        public enum UseType
        {
            CharacterParam = 0,
            TrainingParam,
            CommonParam,
            CharacterParam2,
        }


        [SerializeField]
        private UseType m_useType;

        [SerializeField]
        private ManualNumberDigit m_number;
        [SerializeField]
        private LanbeTix.Gfx.RawImageEx m_icon;
        [SerializeField]
        private StatusParam.Param m_mode = StatusParam.Param.Attack;

        private Rect[] m_iconUVs;
        private ViewBase m_view;


        /// <summary>
        /// 表示モード
        /// </summary>
        public StatusParam.Param mode { get { return m_mode; } }


        /// <summary>
        /// レイアウトから初期化.
        /// </summary>
        /// <param name="layout"></param>
        /// <returns></returns>
        public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
        {
            var lytRuntime = LayoutUGUIUtility.GetParentComponent<LayoutUGUIRuntime>(this.transform);
            m_view = lytRuntime.FindViewBase(this.transform as RectTransform);

            string[] texs = GenerateTexNameList();
            // The same count that GenerateTexNameList uses for its array, so texs[i] is always in
            // range here.
            m_iconUVs = new Rect[Utility.EnumCount<Param>()];
            for (int i = 0; i < m_iconUVs.Length; ++i)
            {
                int param = i;

                // トレーニング用に特別処理
                param -= (m_useType == UseType.TrainingParam) ? 9 : 0;

                string key = texs[i];

                TexUVData texUV = null;
                // Entries that the current use type does not name stay null and end up as a zero
                // rect.
                if (key != null)
                {
                    texUV = uvMan.GetUVData(key);
                }

                if (texUV != null)
                {
                    m_iconUVs[i] = LayoutUGUIUtility.MakeUnityUVRect(texUV);
                }
                else
                {
                    m_iconUVs[i] = new Rect(0.0f, 0.0f, 0.0f, 0.0f);
                }
            }
            SetParamType(m_mode);
            SetNumber(0);
            return true;
        }

        private string[] GenerateTexNameList()
        {
            var length = Utility.EnumCount<Param>();
            var texs = new string[length];
            // Entries not assigned for the chosen use type stay null. For example, CharacterParam2
            // leaves Lv, HP and Condition without an icon.
            switch (m_useType)
            {
                case UseType.CharacterParam:
                    texs[(int)Param.HP] = "chara_prm_list00";
                    texs[(int)Param.Attack] = "chara_prm_list01";
                    texs[(int)Param.Defense] = "chara_prm_list02";
                    texs[(int)Param.Evasion] = "chara_prm_list03";
                    texs[(int)Param.Precision] = "chara_prm_list04";
                    break;
                // No base entries are set for this use type, so only the training entries assigned
                // after the switch get icons.
                case UseType.TrainingParam:
                    // コード内で実際に入っているのは+トレーニング項目分
                    break;
                case UseType.CommonParam:
                    texs[(int)Param.Lv] = "kirikae_icon_00";
                    texs[(int)Param.Attack] = "kirikae_icon_01";
                    texs[(int)Param.Defense] = "kirikae_icon_02";
                    texs[(int)Param.Evasion] = "kirikae_icon_03";
                    texs[(int)Param.Weapon] = "kirikae_icon_04";
                    texs[(int)Param.Version] = "kirikae_icon_05";
                    texs[(int)Param.HP] = "kirikae_icon_06";
                    texs[(int)Param.Precision] = "kirikae_icon_07";
                    texs[(int)Param.Condition] = "kirikae_icon_08";
                    texs[(int)Param.Remain] = "kirikae_icon_09";
                    break;
                case UseType.CharacterParam2:
                    texs[(int)Param.Attack] = "chara_prm_item_list01";
                    texs[(int)Param.Defense] = "chara_prm_item_list02";
                    texs[(int)Param.Evasion] = "chara_prm_item_list03";
                    texs[(int)Param.Precision] = "chara_prm_item_list04";
                    break;
            }

            // トレーニング項目分は常に設定しておく
            texs[(int)Param.Power] = "chara_prm_list_training_01";
            // These assignments run after the switch for every use type, so Power through Mental
            // are always named.
            texs[(int)Param.Physical] = "chara_prm_list_training_02";
            texs[(int)Param.GirlPower] = "chara_prm_list_training_03";
            texs[(int)Param.Mental] = "chara_prm_list_training_04";

            return texs;
        }

        /// <summary>
        /// 表示しているUIオブジェクトに紐づいてるXeSys.Gfx.ViewBaseを返す
        /// </summary>
        public ViewBase view { get { return m_view; } }


        /// <summary>
        /// 数値セット.
        /// </summary>
        /// <param name="number">表示する数値</param>
        public virtual void SetNumber(int number)
        {
            // Virtual so that StatusParamVar can also pass the value to its variation item.
            // Without a digit component the number is ignored.
            if (m_number != null)
            {
                m_number.SetNumber(number, false);
            }
        }


        /// <summary>
        /// 表示するパラメータの種類をセット
        /// </summary>
        private void SetParamType(StatusParam.Param param)
        {
            if (m_iconUVs == null)
            {
                return;
            }

            // The icon is optional. When it is missing, the chosen mode has no visible effect.
            if ( m_icon == null )
            {
                return;
            }

            var index = (int)param;
            if (0 <= index && index < m_iconUVs.Length)
            {
                m_icon.uvRect = m_iconUVs[index];
            }
        }
    }
}
