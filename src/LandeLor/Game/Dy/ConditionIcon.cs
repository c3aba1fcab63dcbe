/*
 * Shows a condition icon whose texture region and animation follow a DyConst.Condition value.
 * InitializeFromLayout builds one UV rect per Condition member from a serialized name format
 * numbered from 1. It then finds the layout view for this transform and its parent view, and
 * applies Normal. SetCondition stores the value, shows the matching rect, and loops a dedicated
 * animation for HighTension or plays the in animation for any other condition. isEnabled shows,
 * hides or reads the parent view.
 */
using System.Text;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
    public class ConditionIcon : LayoutUGUIScriptBase
    {
        [SerializeField]
        RawImageEx m_uiImage;

        AbsoluteLayout m_absLyt = null;
        AbsoluteLayout m_parentAbs = null;

        DyConst.Condition m_condition = DyConst.Condition.Normal;

        [SerializeField]
        string m_texNameFormat = string.Empty;
        Rect[] m_uvList = null;

        StringBuilder m_animLabel = new StringBuilder( 10 );

        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            StringBuilder name = new StringBuilder( m_texNameFormat.Length + 8 );
            // The array gets one slot for each member of Condition.
            this.m_uvList = new Rect[System.Enum.GetNames(typeof(DyConst.Condition)).Length];
            for (int i = 0; i < this.m_uvList.Length; i++)
            {
                name.Clear();
                // Texture numbers start at 1, so slot i uses number i + 1.
                name.AppendFormat(this.m_texNameFormat, i+1);
                TexUVData uv = uvMan.GetUVData(name.ToString());
                this.m_uvList[i] = LayoutUGUIUtility.MakeUnityUVRect(uv);
            }

            RectTransform parentRect = this.transform as RectTransform;
            LayoutUGUIRuntime runtime = LayoutUGUIUtility.GetParentRuntime(parentRect);
            // isEnabled uses m_parentAbs without a null check. It therefore needs this method to
            // have run, and this view must sit under an AbsoluteLayout.
            this.m_absLyt = runtime.FindViewBase(parentRect) as AbsoluteLayout;
            this.m_parentAbs = this.m_absLyt.Parent as AbsoluteLayout;

            this.SetCondition(DyConst.Condition.Normal);

            return true;
        }

        public bool isEnabled
        {
            get
            {
                return this.m_parentAbs.enabled;
            }
            set
            {
                this.m_parentAbs.enabled = value;
            }
        }

        public DyConst.Condition GetCondition() { return this.m_condition; }
        public void SetCondition( DyConst.Condition condition )
        {
            // The value is stored before the guards, so GetCondition returns the last value set
            // even when no image can be updated.
            this.m_condition = condition;
            if( this.m_uiImage == null ) { return; }
            if( this.m_uvList == null ) { return; }

            // Slot value - 1 was built with texture number equal to the enum's integer value, so
            // value 2 shows texture 2. A value of 0 or less keeps the current image.
            int index = (int)condition - 1;
            if( 0 <= index && index < this.m_uvList.Length )
            {
                this.m_uiImage.uvRect = this.m_uvList[index];
            }

            if (this.m_absLyt != null)
            {
                // HighTension gets a looping animation, and every other condition replays the in
                // animation and stops.
                if( condition == DyConst.Condition.HighTension )
                {
                    this.m_absLyt.StartSiblingAnimLoop("logo_01", "loen_01");
                }
                else
                {
                    this.m_absLyt.StartSiblingAnimGoStop("go_in_01", "st_in_01");
                }
            }
        }
    }
}   // namespace LandeLor.Game.Dy
