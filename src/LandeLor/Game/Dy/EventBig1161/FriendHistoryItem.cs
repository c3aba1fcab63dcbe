/*
 * Fills one row of the friend history list from itemIndex, userName, TitleID and the raw date, and
 * keeps the row's root hidden until UpdateDisplay has written them. Rows alternate between two
 * background UV rects picked by itemIndex. A title medal image is loaded only for a positive title
 * ID.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.EventBig1161
{
	public class FriendHistoryItem : UIObject
	{
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			m_vbMedal = layout.FindViewById("medal_tc");

			StringBuilder sb = new StringBuilder();

			// Built from "list_friend_base_other_01" and "_02", the two backgrounds UpdateDisplay
			// alternates between.
			m_BGTexUVs = new Rect[2];
			for (int i = 0; i < m_BGTexUVs.Length; i++)
			{
				sb.Clear();
				sb.AppendFormat("list_friend_base_other_{0:D2}", i + 1);
				TexUVData uv = uvMan.GetUVData(sb.ToString());
				m_BGTexUVs[i] = LayoutUGUIUtility.MakeUnityUVRect(uv);
			}

			return true;
		}

		//インデックス
		public int itemIndex
		{
			get;
			set;
		}

		//ユーザー名
		public string userName
		{
			get;
			set;
		}

		public int TitleID
		{
			get
			{
				return titleID;
			}
			set
			{
				titleID = value;
			}
		}

		//日時
		private string dateString
		{
			get
			{
				return DyUtility.GetDateFormatText_mmdd_hhMM(m_date);

			}
		}

		public long DateValue
		{
			set
			{
				m_date = value;
			}
		}


		/// <summary>
		/// Hides the row until UpdateDisplay fills it.
		/// </summary>
		public override void Restart()
		{
			m_layoutRuntime.Layout.Root.enabled = false;
		}

		public override void Clear()
		{
			// Removes the loaded medal image so a reused row does not keep a previous friend's
			// title.
			m_ldimgMedal.RemoveImage();
			m_vbMedal.enabled = false;
			m_layoutRuntime.Layout.Root.enabled = false;
		}
		public void UpdateDisplay()
		{
			if (null != m_txtUserName)
			{
				m_txtUserName.text = userName;
			}

			if (null != m_txtDate)
			{
				m_txtDate.text = dateString;
			}

			if (null != m_imgBG) 
			{
				// Even rows take the first background and odd rows the second; row 3, for example,
				// gives 3 % 2 = 1.
				m_imgBG.uvRect = m_BGTexUVs [itemIndex % 2];
			}

			if (m_vbMedal != null)
			{
				//表示条件　titleIDが1以上
				m_vbMedal.enabled = ( 0 < titleID ) ? true : false;
			}

			if ( null != m_ldimgMedal && 0 < titleID )
			{
				m_ldimgMedal.SetTitleImage( titleID, LandeLor.Game.Common.TextureLoader.PachType.S );
			}


			// Enabled last so the row appears only once all its fields are written.
			m_layoutRuntime.Layout.Root.enabled = true;
		}

		[SerializeField]
		private UnityEngine.UI.Text m_txtUserName;
		[SerializeField]
		private UnityEngine.UI.Text m_txtDate;

		[SerializeField]
		private LoadImageIcon m_ldimgMedal;
		[SerializeField]
		private RawImageEx m_imgBG;

		private Rect[] m_BGTexUVs;
		private ViewBase m_vbMedal;
		private long m_date;

		/// <summary>
		/// Starts at -1, so a row whose TitleID was never set shows no medal.
		/// </summary>
		private int titleID = -1;
	}
}
