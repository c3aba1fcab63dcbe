/*
 * One line of the salary detail breakdown, bound to a NetBalanceData. At layout time it looks up
 * three background UV rectangles. UpdateDisp then writes the price, a title from the "day" message
 * bank and a background chosen by balance type and row index.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LandeLor.Game.Common;
using TransitionStep = SelectConversationManager.TransitionStep;
using SelectJokerFlag = SelectConversationManager.SelectJokerFlag;
using LandeLor.Net;

namespace LandeLor.Game.Dy
{
	public class SlryDtlBalanceItem : UIObject
	{
		//--------------------------------------------------------
		// Member.
		//--------------------------------------------------------
		// eO.
		private enum BGType
		{
			On,
			Off,
			Total,
			Num,
		}

		[SerializeField]
		private ManualNumberDigit m_uiMoney;

		[SerializeField]
		private LanbeTix.Gfx.RawImageEx m_uiBG;
		[SerializeField]
		private Text m_uiContent;
		private Rect[] m_bgUVs;

		//--------------------------------------------------------
		// @.
		//--------------------------------------------------------
		// XVx[X.
		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			// BG.
			string bgBaseFmt = "m_det_list_base{0}";
			// Builds the names m_det_list_base1 to m_det_list_base3 for the On, Off and Total
			// entries, reusing one builder.
			System.Text.StringBuilder strBldr = new System.Text.StringBuilder(bgBaseFmt.Length + 8);
			m_bgUVs = new Rect[(int)BGType.Num];
			for (int i = 0; i < m_bgUVs.Length; ++i)
			{
				strBldr.Clear();
				strBldr.AppendFormat(bgBaseFmt, i + 1);
				LanbeTix.Gfx.TexUVData uvData = uvMan.GetUVData(strBldr.ToString());
				m_bgUVs[i] = LanbeTix.Gfx.LayoutUGUIUtility.MakeUnityUVRect(uvData);
			}
			return true;
		}
		//--------------------------------------------------------
		// fʐ.
		//--------------------------------------------------------
		public int index
		{
			set;
			get;
		}
		public NetBalanceData balanceData
		{
			set;
			get;
		}
		public BalanceType balanceType
		{
			get
			{
				if (null != balanceData)
				{
					return balanceData.type;
				}
				return BalanceType.Illegal;
			}
		}
		public String contentText
		{
			get
			{
				if ( null != balanceData ) {
					if ( LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.IsExistBank("day")) {
						// The key holds the type as four digits, so type 12 reads
						// salary_balance_title_0012. The text is empty when there is no data or
						// the "day" bank is missing.
						return LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("day", string.Format("salary_balance_title_{0:D4}",(int)balanceData.type) );
					}

				}
				return String.Empty;
			}
		}
		public int price
		{
			get
			{
				if (null != balanceData)
				{
					return balanceData.price;
				}
				return 0;
			}
		}

		public Rect bgUV
		{
			get
			{
				// Remain and TotalCost rows use the Total background. Other rows alternate On and
				// Off by index, so index 0 is On, 1 is Off and 2 is On.
				if(BalanceType.Remain == balanceType || BalanceType.TotalCost == balanceType)
				{
					return m_bgUVs[(int)BGType.Total];
				}
				return m_bgUVs[index % (int)BGType.Total];
			}
		}

		//--------------------------------------------------------
		// @.
		//--------------------------------------------------------
		public void UpdateDisp()
		{
			if (null != m_uiMoney)
			{
				m_uiMoney.SetNumber(price, false);
			}
			if ( null != m_uiBG)
			{
				m_uiBG.uvRect = bgUV;
			}
			if (null != m_uiContent)
			{
				m_uiContent.text = contentText;
			}
		}
	}
}
