/*
 * Shows one character card in the present selection popup: its icon, first name and two task
 * marks. The marks switch between off and on images according to FlagSocks and FlagPresent. The
 * owner sets CharaId, CharaName and both flags, then calls UpdateDisplay. InitializeFromLayout
 * must have run first so the task UV lists exist.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1051
{
	public class PresentCharaSelectItem : UIObject
	{
		[SerializeField]
		private LoadImageIcon m_imgChara;
		[SerializeField]
		private BaseMenuBtnParts m_btnParts;
		[SerializeField]
		private Text m_txtName;
		[SerializeField]
		private RawImageEx m_imgTask1;
		[SerializeField]
		private RawImageEx m_imgTask2;
		private List<Rect> m_uvsTask1;
		private List<Rect> m_uvsTask2;

		/// <summary>
		/// Setting the id also stores it as the button's BtnIndex, so a press on the card carries
		/// the character id; m_btnParts must be assigned for the setter to work.
		/// </summary>
		public int CharaId
		{
			get
			{
				return this.m_chara_id;
			}
			set
			{
				this.m_chara_id = value;
				this.m_btnParts.BtnIndex = value;
			}
		}
		private int m_chara_id;

		public string CharaName { get; set; }
		public bool FlagSocks { protected get; set; }
		public bool FlagPresent { protected get; set; }

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			this.m_animInOutAbs = layout.FindViewByExId("root_chara_select_layout_root") as AbsoluteLayout;

			// Each list holds the off image at index 0 and the on image at index 1; a missing UV
			// yields an empty Rect.
			TexUVData uVData0 = uvMan.GetUVData(@"chara_sel_task1_off");
			this.m_uvsTask1 = new List<Rect>();
			this.m_uvsTask1.Add( (uVData0 != null)? uVData0.MakeUnityUVRect() : new Rect());
			uVData0 = uvMan.GetUVData(@"chara_sel_task1_on");
			this.m_uvsTask1.Add((uVData0 != null)? uVData0.MakeUnityUVRect() : new Rect());

			TexUVData uVData1 = uvMan.GetUVData(@"chara_sel_task2_off");
			this.m_uvsTask2 = new List<Rect>();
			this.m_uvsTask2.Add((uVData1 != null)? uVData1.MakeUnityUVRect() : new Rect());
			uVData1 = uvMan.GetUVData(@"chara_sel_task2_on");
			this.m_uvsTask2.Add((uVData1 != null)? uVData1.MakeUnityUVRect() : new Rect());

			return true;
		}

		public override IEnumerator Co_Restart()
		{
			base.AddRefreshCount();
			// Plays the sibling animation and waits one frame before releasing the refresh
			// counter.
			this.m_animInOutAbs.StartSiblingAnimDefault();
			yield return null;
			base.SubRefreshCount();
			yield break;
		}

		public override IEnumerator Co_Clear()
		{
			base.AddRefreshCount();
			if (this.m_imgChara != null)
			{
				this.m_imgChara.RemoveImage();
			}
			base.SubRefreshCount();
			yield break;
		}

		public void UpdateDisplay()
		{
			if(null != m_imgChara)
			{
				m_imgChara.SetCharacterImage(LandeLor.Game.Common.TextureLoader.CharaPackType.Icon, this.CharaId);
			}
			if(null != m_txtName)
			{
				this.m_txtName.text = CharaName;
			}

			if(null != m_imgTask1)
			{
				// A true flag picks the on image at index 1; false picks the off image at index 0.
				this.m_imgTask1.uvRect = m_uvsTask1[(FlagSocks)? 1:0];
			}
			if(null != m_imgTask2)
			{
				this.m_imgTask2.uvRect = m_uvsTask2[(FlagPresent)? 1:0];
			}
		}
	}
}
