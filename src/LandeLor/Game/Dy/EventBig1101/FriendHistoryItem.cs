/*
 * A single row of the friend history list. The caller sets itemIndex, userName, TitleID and
 * DateValue, then calls UpdateDisplay. UpdateDisplay writes the name and formatted date and picks
 * one of two alternating background UVs. It shows the medal only for a positive title id and
 * finally enables the root. Restart and Clear hide the row, and Clear also removes the medal
 * image.
 */
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Core;

namespace LandeLor.Game.Dy.EventBig1101
{
	using Net = LandeLor.Net;

	/// <summary>
	/// フレンド履歴ウインドウ内アイテムUI
	/// </summary>
	public class FriendHistoryItem : UIObject
	{
		[SerializeField]
		private Text m_txtUserName = null;

		/// <summary>
		/// 実行時間テキスト
		/// </summary>
		[SerializeField]
		private Text m_txtDate = null;

		[SerializeField]
		private LoadImageIcon m_ldimgMedal = null;

		[SerializeField]
		private RawImageEx m_imgBG = null;

		/// <summary>
		/// Holds two UV rects, loaded once in InitializeFromLayout and alternated by row index.
		/// </summary>
		private Rect[] m_BGTexUVs;
		private ViewBase m_vbMedal;
		
		private long m_date;
		/// <summary>
		/// -1 means no title, so the medal stays hidden.
		/// </summary>
		private int titleID = -1;
		
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			
			m_vbMedal = layout.FindViewById("medal_tc");

			// 背景テクスチャUVデータ名を作成して取得
			
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			m_BGTexUVs = new Rect[2];
			for (int i = 0;i < m_BGTexUVs.Length;++ i)
			{
				sb.Clear();
				
				// i = 0 gives "list_friend_base_other_01" and i = 1 gives
				// "list_friend_base_other_02".
				sb.AppendFormat("list_friend_base_other_{0:D2}", i+1);
					
				TexUVData uvData = uvMan.GetUVData(sb.ToString());
				m_BGTexUVs[i] = LayoutUGUIUtility.MakeUnityUVRect(uvData);
			}
			return true;
		}

		public int itemIndex
		{
			get;
			set;
		}

		public string userName
		{
			get;
			set;
		}

		public int TitleID
		{
			get { return this.titleID; }
			set { this.titleID = value; }
		}

		private string dateString
		{
			get
			{
				// Formatted on each read, so a new DateValue shows only after the next
				// UpdateDisplay.
				return DyUtility.GetDateFormatText_mmdd_hhMM(m_date);
			}
		}

		public long DateValue
		{
			set { this.m_date = value; }
		}

		public override void Restart()
		{
			m_layoutRuntime.Layout.Root.enabled = false;
		}

		public override void Clear()
		{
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
				m_txtDate.text = this.dateString;
			}
			
			if (null != m_imgBG)
			{
				// Even rows use the first rect and odd rows the second; row 3 gives 3 % 2 = 1, the
				// "_02" rect.
				m_imgBG.uvRect = m_BGTexUVs[itemIndex % 2];
			}

			if(m_vbMedal != null)
			{
				m_vbMedal.enabled = (0 < this.titleID) ? true : false;
			}

			if (null != m_ldimgMedal)
			{
				// A non-positive id leaves any earlier image loaded, hidden only through
				// m_vbMedal; Clear removes it.
				if (0 < this.titleID)
				{
					m_ldimgMedal.SetTitleImage(this.titleID, TextureLoader.PachType.S);
				}
			}

			// The root is enabled last, so the row appears only after its content is set.
			m_layoutRuntime.Layout.Root.enabled = true;
        }
	}
}
