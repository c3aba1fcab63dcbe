/*
 * One row of the friend chocolate history list. The owning list sets itemIndex, userName,
 * DateValue and TitleID, then calls UpdateDisplay. UpdateDisplay writes the name and formatted
 * date, picks one of two background UV rects and shows or hides the title medal. Restart and Clear
 * hide the row's root and UpdateDisplay shows it again, so a row stays hidden until it is filled.
 */
using LandeLor.Game.Common;
using LanbeTix.Gfx;
using LanbeTix;
using UnityEngine;
using UnityEngine.UI;
using System.Text;

namespace LandeLor.Game.Dy.EventBig1081
{
	public class FriendChocoItem : UIObject
	{
		/// <summary> アイテムindex </summary>
		public int itemIndex { get; set; }
		/// <summary> 友達名前 </summary>
		public string userName { get; set; }
		/// <summary>
		/// The default of -1 means no medal is shown until a positive title ID is set.
		/// </summary>
		private int titleID = -1;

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
		/// <summary> 友達チョコをもらった時間 </summary>
		private string dateString
		{
			get
			{
				// The date text is formatted from m_date each time it is read, so it reflects the
				// last DateValue set.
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

		//ui parts
		[SerializeField]
		Text m_txtUserName;
		[SerializeField]
		Text m_txtDate;
		[SerializeField]
		LoadImageIcon m_ldimgMedal;
		[SerializeField]
		RawImageEx m_imgBG;

		Rect[] m_BGTexUVs;
		ViewBase m_vbMedal;
		private long m_date;


		public override bool InitializeFromLayout(Layout _layout, TexUVListManager _uvMan)
		{
			base.InitializeFromLayout(_layout, _uvMan);
			m_animInOutAbs = _layout.FindViewByExId("root_list_friend_choco_layout_root") as AbsoluteLayout;
			m_vbMedal = _layout.FindViewById("medal_tc");
			StringBuilder builder = new StringBuilder();

			// Two background UV rects are read once at init from the entries numbered 01 and 02.
			m_BGTexUVs = new Rect[2];
			for (int idx = 0; idx < m_BGTexUVs.Length; ++idx)
			{
				StringExtension.Clear(builder);
				builder.AppendFormat("list_friend_choco_base_other_{0:D2}", (idx + 1));
				TexUVData uvData = _uvMan.GetUVData(builder.ToString());
				m_BGTexUVs[idx] = LayoutUGUIUtility.MakeUnityUVRect(uvData);
			}

			return true;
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

		/// <summary> 表示更新 </summary>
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
				// Rows alternate backgrounds by index parity: indices 0 and 2 use the 01 rect, and
				// index 1 uses the 02 rect.
				m_imgBG.uvRect = m_BGTexUVs[itemIndex % 2];
			}

			// タイトルのis output
			if (m_vbMedal != null)
			{
				// Only a positive title ID shows the medal, so both 0 and the default -1 hide it.
				m_vbMedal.enabled = 0 < titleID ? true : false;
			}
			// タイトル画像が変わっている場合を考慮して毎回更新.
			if (null != m_ldimgMedal && 0 < titleID)
			{
				m_ldimgMedal.SetTitleImage(titleID, TextureLoader.PachType.S);
			}

			m_layoutRuntime.Layout.Root.enabled = true;
		}
	}
}
