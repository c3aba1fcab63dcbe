/*
 * Shows an equipment icon chosen by item id. InitializeFromLayout fills a dictionary from item id
 * to UV rect for four item types at star levels 1 to 3. It formats each id into a serialized
 * texture name, skips textures that are not found, and then finds its own layout view.
 * SetEquipment rebuilds the id from its type and a star level derived from the id, then shows the
 * matching rect if one was loaded. SetEnable and IsEnable show, hide or read that view, and do
 * nothing or report false when no view was found.
 */
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using System;

namespace LandeLor.Game.Dy
{
    public class EquipIcon : LayoutUGUIScriptBase
    {
        public enum Type
        {
            Square,
            Clothe,
        }

        [SerializeField]
        RawImageEx m_iconImage;

        private Dictionary<int, UnityEngine.Rect> m_iconUVRects = null;
        ViewBase m_view;

        [SerializeField]
        string m_texFormat = string.Empty;

        /// <summary>
        /// These values are cast to DyConst.ItemType, and the loop below reads exactly four of
        /// them.
        /// </summary>
        int[] d_typeList = new int[]
        {
            60,
            61,
            62,
            63,
        };

        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            StringBuilder name = new StringBuilder( m_texFormat.Length + 8 );
            this.m_iconUVRects = new Dictionary<int, UnityEngine.Rect>();
            // Four types times three stars gives at most 12 entries.
            for( int t = 0; t < 4; t++ )
            {
                for( int star = 0; star < 3; star++ )
                {
                    int id = DyConst.GetItemID( (DyConst.ItemType)this.d_typeList[t], star + 1 );

                    name.Clear();
                    name.AppendFormat(this.m_texFormat, id);

                    TexUVData uv = uvMan.GetUVData(name.ToString());
                    if( uv != null )
                    {
                        // Dictionary.Add throws if two type and star pairs produce the same id.
                        this.m_iconUVRects.Add(id, LayoutUGUIUtility.MakeUnityUVRect(uv));
                    }
                }
            }

            RectTransform rect = this.transform as RectTransform;
            LayoutUGUIRuntime runtime = LayoutUGUIUtility.GetParentRuntime(rect);
            this.m_view = runtime.FindViewBase(rect);

            return true;
        }
        public void SetEnable( bool isEnable )
        {
            if( this.m_view != null )
            {
                this.m_view.enabled = isEnable;
            }
        }
        public bool IsEnable()
        {
            if( this.m_view != null )
            {
                return this.m_view.enabled;
            }
            return false;
        }

        public void SetEquipment(int id)
        {
            if (this.m_iconImage == null) { return; }
            if (this.m_iconUVRects == null) { return; }

            // The star level is id % 3 + 1, so id % 3 == 2 gives star 3. The rebuilt id is the
            // dictionary key, and an id with no loaded rect leaves the image unchanged.
            id = DyConst.GetItemID(DyConst.GetItemType(id), (id % 3) + 1);
            UnityEngine.Rect uv;
            if( this.m_iconUVRects.TryGetValue(id, out uv))
            {
                this.m_iconImage.uvRect = uv;
            }
        }
    }
}   // namespace LandeLor.Game.Dy
