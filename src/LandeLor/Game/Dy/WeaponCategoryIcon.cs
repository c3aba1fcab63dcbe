/*
 * Shows a weapon category icon in one of three styles. InitializeFromLayout builds, for each Type,
 * a list of UV rects indexed by WeaponType value, with texture names made from TEX_FORMAT_TABLE
 * and a two-digit index. SetCategory chooses the list by style and the rect by category and
 * applies it to m_uiImage. It does nothing before initialization or without an image.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using IENUM = System.Collections.IEnumerator;


namespace LandeLor.Game.Dy
{
    public class WeaponCategoryIcon : LanbeTix.Gfx.LayoutUGUIScriptBase
    {
        public enum Type
        {
            Normal,
            PageOn,
            PageOff,
        }

        [SerializeField]
        private LanbeTix.Gfx.RawImageEx m_uiImage;

        /// <summary>
        /// Maps each style to its UV list. Position j in a list belongs to the category whose
        /// integer value is j.
        /// </summary>
        Dictionary<Type, List<Rect>> m_uvListDic;

        // 通常テクスチャのテクスチャ名フォーマット
        public static readonly ReadOnlyCollection<string> TEX_FORMAT_TABLE = Array.AsReadOnly<string>( new string[]{
            "item_icon_ctg_wepon_{0:D2}",
            "item_page_on_{0:D2}",
            "item_page_off_{0:D2}"
        } );


        /// <summary>
        /// レイアウトから初期化
        /// </summary>
        /// <param name="layout"></param>
        /// <param name="uvMan"></param>
        /// <returns></returns>
        public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
        {
            StringBuilder builder = new StringBuilder(30);

            m_uvListDic = new Dictionary<Type, List<Rect>>();

            // The Type value is also the index into TEX_FORMAT_TABLE, so the order of the enum and
            // the order of the table must match.
            for ( int i = 0; i < Enum.GetNames( typeof( Type ) ).Length; i++ ) 
            {
                var type = ( Type )i;
                var uvList = new List<Rect>();
                m_uvListDic.Add( type, uvList );
                var format = TEX_FORMAT_TABLE[( int )type];

                for ( int j = 0; j < Enum.GetNames( typeof( WeaponType ) ).Length; j++ ) 
                {
                    // テクスチャ名のセット
                    builder.Clear();
                    // For example, Type.PageOn with j = 3 looks up item_page_on_03.
                    builder.AppendFormat( format, j );
                    var texUv = uvMan.GetUVData( builder.ToString() );
                    if ( texUv != null ) 
                    {
                        uvList.Add( LanbeTix.Gfx.LayoutUGUIUtility.MakeUnityUVRect( texUv ) );
                    } 
                    else 
                    {
                        // A zero-size rect for a missing texture keeps later indices aligned with
                        // their category values.
                        uvList.Add( new Rect( 0f, 0f, 0f, 0f ) );
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 有効・無効の登録
        /// </summary>
        /// <param name="isEnable"></param>
        public void SetEnable( bool isEnable )
        {
            if ( m_uiImage != null ) 
            {
                m_uiImage.enabled = isEnable;
            }
        }

        /// <summary>
        /// Uses the Normal style.
        /// </summary>
        public void SetCategory( WeaponType _category )
        {
            SetCategory( Type.Normal, _category );
        }

        public void SetCategory( Type _type, WeaponType _category )
        {
            // Does nothing when there is no image or when InitializeFromLayout has not run yet.
            if ( m_uiImage == null ) 
            {
                return;
            }

            if ( m_uvListDic == null ) 
            {
                return;
            }
            List<Rect> list = null;

            m_uvListDic.TryGetValue( _type, out list );
            if ( list != null )
            {
                var index = ( int )_category;
                // A category outside the list leaves the current uvRect unchanged.
                if ( 0 <= index && index < list.Count )
                {
                    m_uiImage.uvRect = list[( int )_category];
                }
            }
        }
    }
}
