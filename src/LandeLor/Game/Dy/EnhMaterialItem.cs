/*
 * Row for one required material: shows its name, the owned count with a message that differs when
 * it falls short of the need, and the needed count. Callers set materialID, haveQuantity and
 * needQuantity, then call UpdateDisplay.
 */
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	public class EnhMaterialItem : CmnItemItem
	{
		[SerializeField] private Text m_itemName;
		[SerializeField] private Text m_haveNum;
		[SerializeField] private Text m_needNum;

		/// <summary>
		/// -1 means no material, which gives an empty name.
		/// </summary>
		public int materialID = -1;
		public int haveQuantity;
		public int needQuantity;

		public string itemName
		{
			get
			{
				if (materialID != -1)
				{ return DyUtility.GetItemName(materialID); }
				return string.Empty;
			}
		}

		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			UpdateDisplay();
			return true;
		}

		public override void UpdateDisplay()
		{
			// Set before base.UpdateDisplay so the base display uses this material's ID.
			itemID = materialID;
			base.UpdateDisplay();

			if (m_itemName != null) { m_itemName.text = itemName; }
			if (m_haveNum != null)
			{
				int showNum = haveQuantity;
				// Only the shown number is capped at 999. The shortage check below uses the
				// uncapped haveQuantity, so having 1500 of a needed 10 shows 999 with the enough
				// message.
				if (999 < showNum) { showNum = 999; }
				MessageBank mb = Singleton<MessageManager>.Instance.GetBank("day");
				if (haveQuantity < needQuantity)
				{
					m_haveNum.text = mb.GetMessageByLabel("enhance_not_enough_material_num", 0);
					// The label text is used as a format string, with {0} replaced by the shown
					// count.
					m_haveNum.text = string.Format(m_haveNum.text, showNum);
				}
				else
				{
					m_haveNum.text = mb.GetMessageByLabel("enhance_enough_material_num", 0);
					m_haveNum.text = string.Format(m_haveNum.text, showNum);
				}
			}
			if (m_needNum != null) { m_needNum.text = needQuantity.ToString(); }
		}
	}
}
