/*
 * Draws a number with per-digit image slots tinted for neutral, increase or decrease, plus an
 * arrow image, and plays animations that match the digit count. InitializeFromLayout builds a
 * table of texture UV rects indexed by type and digit, and finds the in animation and digit-count
 * switch views. Each SetNumber overload ends in the Type-based one. That overload drops the sign,
 * clamps the value to what the slots can hold, writes the digits through SetNumberDigit, then
 * starts the "Nketa" switch animation and the in animation. isEnable shows or hides the layout's
 * root views.
 */
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
    // 増減ありの数値画像
    public class CmnValuePlusItem : UIObject
    {
        /// <summary>
        /// Declaration order matters, because the integer values index TEX_FORMAT_PLUS,
        /// TEX_FORMAT_TYPE and both UV tables.
        /// </summary>
        public enum Type
        {
            Normal,
            Plus,
            Minus,
        }

        [SerializeField]
        RawImageEx m_uiArrowImage;

        [SerializeField]
        List<RawImageEx> m_uiNumImages;

        /// <summary>
        /// m_arrowImageUVs is indexed by type, and m_numImageUVs by type and then by digit 0 to 9.
        /// </summary>
        Rect[] m_arrowImageUVs;
        Rect[,] m_numImageUVs;

        AbsoluteLayout m_absKetaAnim;

        /// <summary>
        /// A reused buffer for the switch animation labels, such as "3keta".
        /// </summary>
        StringBuilder m_label = new StringBuilder( 10 );
        /// <summary>
        /// Filled by Utility.SepalateDigit with the digits of the current value. Only its Count is
        /// read here, and it decides overflow and the label.
        /// </summary>
        List<int> m_digit = new List<int>( 16 );

        bool m_isEnable = true;

        /// <summary>
        /// Arrow texture names indexed by Type. A name whose lookup returns null gives that type a
        /// zero-size arrow rect.
        /// </summary>
        static string[] TEX_FORMAT_PLUS = new string[]
        {
            string.Empty,
            "chara_prm_num_b_up",
            "chara_prm_num_b_down",
        };

        static string[] TEX_FORMAT_TYPE = new string[]
        {
            "neutral",
            "plus",
            "minus",
        };

        /// <summary>
        /// For example, type Plus and digit 7 give "chara_prm_num_b_plus_07", since {1:D2} pads the
        /// digit to two places.
        /// </summary>
        static string TEX_FORMAT_NUM = "chara_prm_num_b_{0}_{1:D2}";
        /// <summary>
        /// For example, 3 gives "3keta".
        /// </summary>
        static string ANIM_FORMAT = "{0}keta";

        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            base.InitializeFromLayout(layout, uvMan);

            this.m_animInOutAbs = layout.FindViewByExId("root_num_prm_plus_prm") as AbsoluteLayout;
            this.m_absKetaAnim = layout.FindViewByExId("sw_num_prm_plus2_d1") as AbsoluteLayout;

            StringBuilder builder = new StringBuilder(32);
            // typeCount comes from Utility.EnumCount over Type, and numCount covers the ten digits
            // 0 to 9.
            int typeCount = Utility.EnumCount<Type>();
            int numCount = 10;
            this.m_arrowImageUVs = new Rect[typeCount];
            this.m_numImageUVs = new Rect[typeCount, numCount];
            for( int type = 0; type < typeCount; type++ )
            {
                TexUVData uv = null;

                // arrow
                uv = uvMan.GetUVData(TEX_FORMAT_PLUS[type]);
                // A texture not found in the UV list leaves a zero-size rect in its slot, so that
                // slot draws nothing meaningful.
                if (uv != null)
                {
                    this.m_arrowImageUVs[type] = LayoutUGUIUtility.MakeUnityUVRect(uv);
                }
                else
                {
                    this.m_arrowImageUVs[type] = new Rect(0, 0, 0, 0);
                }

                // num
                for (int num = 0; num < numCount; num++)
                {
                    builder.Clear();
                    builder.AppendFormat(TEX_FORMAT_NUM, TEX_FORMAT_TYPE[type], num);
                    uv = uvMan.GetUVData(builder.ToString());
                    if (uv != null)
                    {
                        this.m_numImageUVs[type, num] = LayoutUGUIUtility.MakeUnityUVRect(uv);
                    }
                    else
                    {
                        this.m_numImageUVs[type, num] = new Rect(0, 0, 0, 0);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Setting this enables or disables every root view of the layout. If there is no layout
        /// runtime yet, the value is only stored.
        /// </summary>
        public bool isEnable
        {
            get
            {
                return this.m_isEnable;
            }
            set
            {
                this.m_isEnable = value;
                if (this.layoutRuntime != null && this.layoutRuntime.Layout != null)
                {
                    for (int i = 0; i < this.layoutRuntime.Layout.Root.viewCount; i++)
                    {
                        this.layoutRuntime.Layout.Root[i].enabled = this.m_isEnable;
                    }
                }
            }
        }
        public virtual void SetNumber(int _value, bool _fill_zero = false)
        {
            this.SetNumber(Type.Normal, _value, _fill_zero);
        }
        /// <summary>
        /// The type comes from the direction of change, and the next value is shown: 5 to 8 is
        /// Plus, 8 to 5 is Minus, and equal values are Normal.
        /// </summary>
        public void SetNumber(int _prevValue, int _nextValue, bool _fill_zero=false)
        {
            Type type = Type.Normal;
            if (_prevValue < _nextValue)
            {
                type = Type.Plus;
            }
            else if (_nextValue < _prevValue)
            {
                type = Type.Minus;
            }

            SetNumber(type, _nextValue, _fill_zero);
        }
        public virtual void SetNumber(Type _type, int _value, bool _fill_zero = false)
        {
            // The sign is dropped, and a decrease is shown by the Minus type rather than by a
            // minus sign, so -12 is drawn as 12.
            _value = UnityEngine.Mathf.Abs(_value);

            Utility.SepalateDigit(_value, this.m_digit);

            bool overflow = false;
            // With more digits than slots, the value is clamped to all nines. For example, 1234
            // with 3 slots becomes 10^3 - 1 = 999.
            if (this.m_uiNumImages.Count < this.m_digit.Count)
            {
                overflow = true;
                _value = (int)UnityEngine.Mathf.Pow(10, this.m_uiNumImages.Count) - 1;
            }

            int keta = this.SetNumberDigit(_type, _value, _fill_zero);

            if (this.m_absKetaAnim != null)
            {
                // On overflow both the slot-count label and the next one up are started, for
                // example "3keta" and then "4keta" with 3 slots.
                if( overflow )
                {
                    this.m_label.Clear();
                    this.m_label.AppendFormat(ANIM_FORMAT, this.m_uiNumImages.Count);
                    this.m_absKetaAnim.StartSiblingAnimGoStop(this.m_label.ToString(), this.m_label.ToString());

                    this.m_label.Clear();
                    this.m_label.AppendFormat(ANIM_FORMAT, this.m_uiNumImages.Count + 1);
                    this.m_absKetaAnim.StartSiblingAnimGoStop(this.m_label.ToString(), this.m_label.ToString());
                }
                else
                {
                    int k = 0;
                    // With zero fill the label follows the slot count, otherwise the value's digit
                    // count. For example, 45 with 4 slots gives "4keta" with fill or "2keta"
                    // without.
                    if (_fill_zero)
                    {
                        k = this.m_uiNumImages.Count;
                    }
                    else
                    {
                        k = this.m_digit.Count;
                    }

                    this.m_label.Clear();
                    this.m_label.AppendFormat(ANIM_FORMAT, k);
                    this.m_absKetaAnim.StartSiblingAnimGoStop(this.m_label.ToString(), this.m_label.ToString());
                }
            }

            if( this.m_animInOutAbs != null )
            {
                this.m_animInOutAbs.StartSiblingAnimIn();
            }
        }

        /// <summary>
        /// Fills the slots from the least significant digit, so slot 0 holds the ones digit. It
        /// returns the number of slots written, not the number of digits. The arrow is set only
        /// once the UV table exists.
        /// </summary>
        protected int SetNumberDigit(Type type, int value, bool _fill_zero)
        {
            int count = 0;

            if (this.m_numImageUVs != null)
            {
                int buffer = value;
                for (int digit = 0; digit < this.m_uiNumImages.Count; digit++)
                {
                    if (_fill_zero)
                    {
                        this.m_uiNumImages[digit].enabled = true;
                    }
                    else
                    {
                        // Without zero fill, a slot is hidden once the remaining value reaches 0,
                        // except slot 0, so 0 still shows "0". For example, 205 with 4 slots shows
                        // 5, 0 and 2, and hides slot 3.
                        this.m_uiNumImages[digit].enabled = (buffer != 0) || (digit == 0);
                    }
                    this.m_uiNumImages[digit].uvRect = this.m_numImageUVs[ (int)type, buffer % 10 ];
                    buffer = buffer / 10;
                    count++;
                }

                this.m_uiArrowImage.uvRect = this.m_arrowImageUVs[ (int)type ];
            }

            return count;
        }
    }
}   // namespace LandeLor.Game.Dy
