/*
 * Shows an equipment-type icon. InitializeFromLayout builds four UV rects from a serialized name
 * format and numbers the textures through d_swapList. A missing texture gives a zero-size rect. It
 * then shows the serialized m_type. SetEquipmentType picks the rect by the type's integer value.
 */
using System.Text;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
    public class EquipTypeIcon : LayoutUGUIScriptBase
    {
        [SerializeField]
        RawImageEx m_iconImage;
        [SerializeField]
        DyConst.EquipmentType m_type;

        [SerializeField]
        string m_texFormat = string.Empty;

        /// <summary>
        /// Type index i uses texture number d_swapList[i] + 1, so index 1 uses texture 3 and index
        /// 3 uses texture 2.
        /// </summary>
        int[] d_swapList = new int[]
        {
            0, 2, 3, 1
        };

        UnityEngine.Rect[] m_iconUVRects = null;

        public DyConst.EquipmentType type
        {
            get
            {
                return this.m_type;
            }
            set
            {
                // This only stores the type. SetEquipmentType must be called for the image to
                // change.
                this.m_type = value;
            }
        }

        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            StringBuilder name = new StringBuilder( m_texFormat.Length + 8 );
            this.m_iconUVRects = new UnityEngine.Rect[4];
            for (int i = 0; i < this.m_iconUVRects.Length; i++)
            {
                name.Clear();
                name.AppendFormat(this.m_texFormat, this.d_swapList[i] + 1);

                TexUVData uv = uvMan.GetUVData(name.ToString());
                if( uv != null )
                {
                    this.m_iconUVRects[i] = LayoutUGUIUtility.MakeUnityUVRect(uv);
                }
                else
                {
                    this.m_iconUVRects[i] = new UnityEngine.Rect(0, 0, 0, 0);
                }
            }

            this.SetEquipmentType(this.m_type);

            return true;
        }
        public void SetEquipmentType(DyConst.EquipmentType type)
        {
            if (this.m_iconImage == null) { return; }
            if (this.m_iconUVRects == null) { return; }

            int index = (int)type;
            // A type value outside 0..3 leaves the current image as it is.
            if (0 <= index && index < this.m_iconUVRects.Length)
            {
                this.m_iconImage.uvRect = this.m_iconUVRects[index];
            }
        }
    }
}   // namespace LandeLor.Game.Dy
