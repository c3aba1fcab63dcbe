/*
 * One row of the salary confirmation list, bound to a NetSalaryBalanceData. Co_Restart loads the
 * plus and minus result prefabs under the balance anchor, plus one item icon for each anchor in
 * m_attachItemIcons; Co_Clear frees them all again. UpdateDisp then writes the name, icon,
 * activity points and money figures. It also shows whichever result prefab matches the sign of
 * resultMoney and places up to four item icons in fixed slot patterns. The detail button part
 * calls OnClick_Detail, which passes the character ID up through onClickDetail.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;
using TransitionStep = SelectConversationManager.TransitionStep;
using SelectJokerFlag = SelectConversationManager.SelectJokerFlag;
using LandeLor.Net;

namespace LandeLor.Game.Dy
{
	public class SlryCnfrmBillItem : UIObject
	{
		//--------------------------------------------------------
		// p[.
		//--------------------------------------------------------
		// ?.
		private const int ITEM_MAX_NUM = 4;

		[SerializeField]
		private RectTransform m_attachBalance;

		[SerializeField]
		private ManualNumberDigit m_activityPoint;
		[SerializeField]
		private ManualNumberDigit m_salaryMoney;
		[SerializeField]
		private ManualNumberDigit m_costMoney;
		[SerializeField]
		private ManualNumberDigit m_balanceMoney;
		[SerializeField]
		private Text m_charaName;
		[SerializeField]
		private LoadImageIcon m_charaIcon;
		/// <summary>
		/// UpdateDisp indexes the icons loaded for these anchors up to slot 6. This array therefore
		/// needs at least seven entries once three or four items are shown.
		/// </summary>
		[SerializeField]
		private RectTransform[] m_attachItemIcons;

		private VariationParam m_plusParam;
		private VariationParam m_minusParam;

		private List<CmnItemItem> m_itemIconList;

		//--------------------------------------------------------
		// p[eBON.
		//--------------------------------------------------------
		public Action<int> onClickDetail
		{
			set;
			get;
		}
		//--------------------------------------------------------
		// @.
		//--------------------------------------------------------
		// XVx[X.
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			// The layout view named "list" becomes the in/out animation target for this row.
			m_animInOutAbs = layout.FindViewById("list") as AbsoluteLayout;

			return true;
		}

		// p[Ċm.
		public override IEnumerator Co_Restart()
		{
			// The refresh counter stays raised until both loads have finished.
			AddRefreshCount();

			yield return this.StartCoroutine(Co_SetupParam());

			yield return this.StartCoroutine(Co_SetupItemIcon());

			SubRefreshCount();
		}

		// pNA.
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			// Each object goes back through Co_FreePrefab under the same asset type it was loaded
			// with. The field is then nulled so UpdateDisp skips it.
			if (null != m_plusParam)
			{
				yield return this.StartCoroutine(Co_FreePrefab(UIAssetManager.Type.SlryCnfrmPlusParam, m_plusParam.gameObject));
				m_plusParam = null;
			}

			if (null != m_minusParam)
			{
				yield return this.StartCoroutine(Co_FreePrefab(UIAssetManager.Type.SlryCnfrmMinusParam, m_minusParam.gameObject));
				m_minusParam = null;
			}

			if (null != m_itemIconList)
			{
				for (int i = 0; i < m_itemIconList.Count; ++i)
				{
					yield return this.StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnItemItem, m_itemIconList[i].gameObject));
				}
				m_itemIconList.Clear();
				m_itemIconList = null;
			}

			SubRefreshCount();
		}

		private IEnumerator Co_SetupParam()
		{
			// Without a balance anchor, neither result prefab is loaded, and UpdateDisp then shows
			// no result figure.
			if (null != m_attachBalance)
			{
				GameObject myGo = null;

				GameManager.Instance.uiAssetManager.
				LoadPrefab(UIAssetManager.Type.SlryCnfrmPlusParam, (go) => { myGo = go; });
				// LoadPrefab reports through a callback, so the coroutine polls the captured
				// variable each frame. It then waits for the component's isReady before loading
				// the next prefab.
				while (null == myGo)
				{
					yield return null;
				}
				m_plusParam = myGo.GetComponent<VariationParam>();
				m_plusParam.Setup(null);
				while (m_plusParam.isReady == false)
				{
					yield return null;
				}

				// Reset so that the wait below does not see the plus prefab and return at once.
				myGo = null;
				GameManager.Instance.uiAssetManager.
				LoadPrefab(UIAssetManager.Type.SlryCnfrmMinusParam, (go) => { myGo = go; });
				while (null == myGo)
				{
					yield return null;
				}
				m_minusParam = myGo.GetComponent<VariationParam>();
				m_minusParam.Setup(null);
				while (m_minusParam.isReady == false)
				{
					yield return null;
				}

				// Both prefabs go under the same anchor; UpdateDisp keeps only one of them active
				// at a time.
				AbsoluteLayout attachAbs = this.layoutRuntime.FindViewBase(m_attachBalance) as AbsoluteLayout;

				//hwÔ]Y.
				DyUtility.SetParent(
					m_attachBalance.transform, attachAbs, m_plusParam.transform, false);
				DyUtility.SetParent(
					m_attachBalance.transform, attachAbs, m_minusParam.transform, false);
			}
		}

		private IEnumerator Co_SetupItemIcon()
		{
			// Loads one icon per anchor in order, so m_itemIconList[i] sits under
			// m_attachItemIcons[i].
			m_itemIconList = new List<CmnItemItem>();
			for (int i = 0; i < m_attachItemIcons.Length; ++i)
			{
				CmnItemItem item = null;
				yield return this.StartCoroutine(Co_LoadUIObjectPref(
					UIAssetManager.Type.CmnItemItem, loadObj => item = loadObj.GetComponent<CmnItemItem>(), true));
				m_itemIconList.Add(item);

				RectTransform attachRT = m_attachItemIcons[i];
				AbsoluteLayout attachAbs = this.layoutRuntime.FindViewBase(attachRT) as AbsoluteLayout;
				//hwÔ]Y.
				DyUtility.SetParent(
					attachRT, attachAbs, item.transform, false);
			}
		}

		//--------------------------------------------------------
		// fʐ.
		//--------------------------------------------------------
		public NetSalaryBalanceData salaryData
		{
			set;
			get;
		}
		public int characterID
		{
			get
			{
				if (null != salaryData)
				{
					return salaryData.characterID;
				}
				// -1 marks that no data is bound; it is also the ID OnClick_Detail passes up in
				// that case.
				return -1;
			}
		}
		public string characterName
		{
			get
			{
				if (null != Database.Instance && null != Database.Instance.chara)
				{
					// The name is looked up through Database by characterID. It is empty when the
					// database or its chara table is missing.
					return Database.Instance.chara.GetFullName(characterID);
				}
				return string.Empty;
			}
		}

		public int activityPoint
		{
			get
			{
				if (null != salaryData)
				{
					return salaryData.activityPoint;
				}

				return 0;
			}
		}
		public int salaryMoney
		{
			get
			{
				if (null != salaryData)
				{
					return salaryData.salaryMoney;
				}

				return 0;
			}
		}
		public int costMoney
		{
			get
			{
				if (null != salaryData)
				{
					return salaryData.costMoney;
				}

				return 0;
			}
		}
		public int balanceMoney
		{
			get
			{
				if (null != salaryData)
				{
					return salaryData.remainMoney;
				}

				return 0;
			}
		}
		public int resultMoney
		{
			get
			{
				if (null != salaryData)
				{
					return salaryData.resultMoney;
				}

				return 0;
			}
		}

		public int itemNum
		{
			get
			{
				if (null != salaryData)
				{
					return salaryData.itemList.Count;
				}

				return 0;
			}
		}
		public int GetItemID(int index)
		{
			if (null != salaryData)
			{
				if (0 <= index && index < salaryData.itemList.Count)
				{
					return salaryData.itemList[index];
				}
			}

			return -1;
		}

		//--------------------------------------------------------
		// @.
		//--------------------------------------------------------
		public void UpdateDisp()
		{
			if (null != m_charaName)
			{
				m_charaName.text = characterName;
			}

			if (null != m_charaIcon)
			{
				m_charaIcon.SetCharacterImage(TextureLoader.CharaPackType.Icon, characterID);
			}

			if (null != m_activityPoint)
			{
				m_activityPoint.SetNumber(activityPoint, false);
			}
			if (null != m_salaryMoney)
			{
				m_salaryMoney.SetNumber(salaryMoney, false);
			}
			if (null != m_costMoney)
			{
				m_costMoney.SetNumber(costMoney, false);
			}
			if (null != m_balanceMoney)
			{
				m_balanceMoney.SetNumber(balanceMoney, false);
			}

			if (null != m_plusParam)
			{
				// Zero counts as a gain. A resultMoney of 0 shows the plus prefab with 0, while
				// -250 hides plus and shows the minus prefab with 250.
				m_plusParam.gameObject.SetActive(0 <= resultMoney);
				if (m_plusParam.gameObject.activeSelf)
				{
					m_plusParam.SetNumber(Mathf.Abs(resultMoney));
				}
			}
			if (null != m_minusParam)
			{
				m_minusParam.gameObject.SetActive(resultMoney < 0);
				if (m_minusParam.gameObject.activeSelf)
				{
					m_minusParam.SetNumber(Mathf.Abs(resultMoney));
				}
			}

			if (null != m_itemIconList)
			{
				for (int i = 0; i < m_itemIconList.Count; ++i)
				{
					// Every icon is hidden first, so slots from a previous binding do not stay
					// visible when the data changes.
					m_itemIconList[i].gameObject.SetActive(false);
				}
				// Example: 6 items give min(6, 4) = 4 icons, in slots 3, 4, 5 and 6, and 2 items
				// use slots 4 and 5. With 0 items no case matches, and every icon stays hidden.
				int iconNum = Mathf.Min(itemNum, ITEM_MAX_NUM);
				List<int> iconIndexList = new List<int>();
				switch(iconNum)
				{
				case 1: iconIndexList.Add(1); break;
				case 2:
					iconIndexList.Add(4);
					iconIndexList.Add(5);
					break;
				case 3:
					iconIndexList.Add(0);
					iconIndexList.Add(1);
					iconIndexList.Add(2);
					break;
				case 4:
					iconIndexList.Add(3);
					iconIndexList.Add(4);
					iconIndexList.Add(5);
					iconIndexList.Add(6);
					break;
				}
				for (int i = 0; i < iconIndexList.Count; ++i)
				{
					int listIndex = iconIndexList[i];
					CmnItemItem icon = m_itemIconList[listIndex];
					icon.gameObject.SetActive(true);

					// The item ID follows the position in the pattern, not the slot, so in the
					// two-item case slot 4 shows itemList[0] and slot 5 shows itemList[1].
					icon.itemID = GetItemID(i);
					icon.itemNum = 0;
					icon.UpdateDisplay();
				}
			}
		}

		public void OnClick_Detail()
		{
			if (null != onClickDetail)
			{
				onClickDetail(characterID);
			}
		}
	}
}
