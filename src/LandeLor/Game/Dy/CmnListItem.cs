/*
 * List cell for one item. On restart it loads a CmnItemItem prefab, routes the prefab's button to
 * this cell's button parts, attaches it under m_attachItemItem, then resets all fields and
 * redraws. Callers set useType, supportEffect, itemID, itemNum and isAlwaysVisibleQuantity, then
 * call UpdateDisplay to push them to the effect image and the child. Each decide on the button
 * parts flips a selection flag and reports it through OnClick_Item to onClickItem. Co_Clear frees
 * the child prefab.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public class CmnListItemItem : UIObject
	{
		public enum UseType
		{
			Normal,
			SupportItem
		}

		/// <summary>
		/// Values are used as indexes into m_supportEffectUVs, so Little is 0, Great is 1 and None
		/// is 2.
		/// </summary>
		public enum SupportEffect
		{
			Little,
			Great,
			None
		}

		#region Define field.

		/// <summary>パーツ.</summary>
		[SerializeField]
		private CmnListItemItemBtnParts m_btnParts;

		/// <summary>アイテムアイテムレイアウト.</summary>
		[SerializeField]
		private RectTransform m_attachItemItem;

		/// <summary>UIのエフェクト.</summary>
		[SerializeField]
		private RawImageEx m_uiEffect;

		/// <summary><see cref="CmnItemItem"/>.</summary>
		private CmnItemItem m_itemItem;

		/// <summary>支援エフェクトの画像矩形情報.</summary>
		private Rect[] m_supportEffectUVs;

		//! 入手可能数を強制表示する.
		public bool m_isAlwaysVisibleQuantity;

		/// <summary>UIタイプ.</summary>
		private UseType m_useType;

		/// <summary>支援エフェクト.</summary>
		private SupportEffect m_supportEffect;

		/// <summary>アイテムID.</summary>
		private int m_itemID;

		/// <summary>数.</summary>
		private int m_num;
		#endregion // Define field.

		#region Property

		/// <summary>決定コールバック.</summary>
		public Action<bool/*isDecide*/, int/*itemID*/, int/*itemNum*/> onClickItem
		{
			get;
			set;
		}

		#endregion // Property

		#region Override

		/// <summary>初期化.</summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			// Capacity is the format's length plus room for the formatted digits.
			StringBuilder buffer = new StringBuilder("item_sup_up{0:D2}".Length + 8);
			// One rect per SupportEffect value, named with two digits: Little uses
			// "item_sup_up00", Great "item_sup_up01", None "item_sup_up02".
			m_supportEffectUVs = new Rect[Utility.EnumCount<SupportEffect>()];
			for (int i = 0; i < m_supportEffectUVs.Length; i++)
			{
				buffer.Clear();
				buffer.AppendFormat("item_sup_up{0:D2}", i);
				TexUVData uv = uvMan.GetUVData(buffer.ToString());
				if (uv != null)
				{
					m_supportEffectUVs[i] = LayoutUGUIUtility.MakeUnityUVRect(uv);
				}
				else
				{
					// A missing UV entry gives an empty rect, so that effect draws nothing.
					m_supportEffectUVs[i] = new Rect(0.0f, 0.0f, 0.0f, 0.0f);
				}
			}

			return true;
		}

		/// <summary>リスタート開始.</summary>
		public override IEnumerator Co_Restart()
		{
			// Paired with SubRefreshCount at the end. Co_Clear uses the same pairing.
			AddRefreshCount();

			// 必要なものを再表示.
			yield return StartCoroutine(Co_SeupItemIcon());

			// 値の初期化.
			this.useType = UseType.Normal;
			this.supportEffect = SupportEffect.Little;
			// -1 is the item ID after a reset.
			this.itemID = -1;
			this.itemNum = 0;
			this.isAlwaysVisibleQuantity = false;

			// 表示の更新.
			UpdateDisplay();

			SubRefreshCount();
		}

		/// <summary>クリア処理.</summary>
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			// アイテムアイテムを削除
			if (m_itemItem != null)
			{
				// Returns the prefab through Co_FreePrefab. Dropping the reference afterwards
				// makes UpdateDisplay and SetEnableTouch skip the child.
				yield return StartCoroutine(Co_FreePrefab(
					UIAssetManager.Type.CmnItemItem, m_itemItem.gameObject));
				m_itemItem = null;
			}

			SubRefreshCount();
		}

		#endregion // Override

		#region Method private game

		/// <summary>アイテムアイコン表示.</summary>
		private IEnumerator Co_SeupItemIcon()
		{
			if (m_attachItemItem != null)
			{
				// The load callback stores the component. The lines after this yield rely on
				// m_itemItem being set.
				yield return StartCoroutine(Co_LoadUIObjectPref(
					UIAssetManager.Type.CmnItemItem, loadObj => { m_itemItem = loadObj.GetComponent<CmnItemItem>(); }, true));
				// Replaces the child's button with this cell's parts, so decides go through
				// CmnListItemItemBtnParts to OnClick_Item.
				m_itemItem.OverrideButton(m_btnParts);
				AbsoluteLayout attachAbs = layoutRuntime.FindViewBase(m_attachItemItem) as AbsoluteLayout;
				// Parents the child under the layout view that backs the attach point.
				DyUtility.SetParent(m_attachItemItem.transform, attachAbs, m_itemItem.transform, false);
			}
		}

		#endregion // Method private game

		#region Method

		/// <summary>UIタイプ.</summary>
		public UseType useType
		{
			get
			{
				return m_useType;
			}
			set
			{
				m_useType = value;
			}
		}

		/// <summary>支援エフェクト.</summary>
		public SupportEffect supportEffect
		{
			get
			{
				return m_supportEffect;
			}
			set
			{
				m_supportEffect = value;
			}
		}

		/// <summary>アイテムID.</summary>
		public int itemID
		{
			get
			{
				return m_itemID;
			}
			set
			{
				m_itemID = value;
			}
		}

		/// <summary>数.</summary>
		public int itemNum
		{
			get
			{
				return m_num;
			}
			set
			{
				m_num = value;
			}
		}

		/// <summary>入手可能数を強制表示するか.</summary>
		public bool isAlwaysVisibleQuantity
		{
			get
			{
				return m_isAlwaysVisibleQuantity;
			}
			set
			{
				m_isAlwaysVisibleQuantity = value;
			}
		}

		/// <summary>ボタンを選択して良いかをセットする.</summary>
		/// <param name="isEnable">true:ボタンを選択して良い、falseをセットされると押せなくなる.</param>
		public void SetEnableSelect(bool isEnable)
		{
			if (m_btnParts != null)
			{
				if (isEnable)
				{
					// Select sets the flag and shows the decided pose. ForceOffIdle clears the
					// flag.
					m_btnParts.Select();
				}
				else
				{
					m_btnParts.ForceOffIdle();
				}
			}
		}

		/// <summary>ボタンを押して良いかをセットする.</summary>
		/// <param name="isEnable">true:ボタンを押して良い、falseをセットされると長押しが出来なくなる.</param>
		public void SetEnableTouch(bool isEnable)
		{
			if (m_btnParts != null)
			{
				m_btnParts.SetEnableTouch(isEnable);
			}

			if (m_itemItem != null)
			{
				m_itemItem.SetEnableTouch(isEnable);
			}
		}

		/// <summary>セットされた変数によって表示を更新する.</summary>
		public void UpdateDisplay()
		{
			if (m_uiEffect != null)
			{
				// The effect is visible only for support items, but its uvRect is updated in every
				// case.
				m_uiEffect.enabled = (useType == UseType.SupportItem);
				m_uiEffect.uvRect = m_supportEffectUVs[(int)supportEffect];
			}

			if (m_itemItem != null)
			{
				// All fields are copied before the child's UpdateDisplay so it redraws with the
				// new values.
				m_itemItem.isAlwaysVisibleQuantity = this.isAlwaysVisibleQuantity;
				m_itemItem.itemID = this.itemID;
				m_itemItem.itemNum = this.itemNum;
				m_itemItem.UpdateDisplay();
			}
		}

		/// <summary>決定コールバック.</summary>
		public void OnClick_Item()
		{
			if (onClickItem != null)
			{
				// The selection state passed here has already been flipped by the button parts
				// before this call.
				onClickItem(m_btnParts.isSelect, itemID, itemNum);
			}
		}
		#endregion // Method
	}

	#region Classes

	/// <summary>UIボタンパーツ.</summary>
	public class CmnListItemItemBtnParts : AnimButtonBaseEx
	{
		/// <summary>
		/// Illegal is 0, the default, so parts whose type was never set do nothing in
		/// CallbackDecide.
		/// </summary>
		public enum PartsType
		{
			Illegal = 0,//! 不正値.
			Item    = 1,//! アイテム一覧.
		}

		/// <summary>パーツタイプ.</summary>
		[SerializeField]
		private PartsType m_partsType;

		/// <summary>コールバック元.</summary>
		[SerializeField]
		private CmnListItemItem m_root = null;

		/// <summary>選択中か.</summary>
		private bool m_isSelect = false;

		#region Override

		/// <summary>ステート変更時に呼ばれるコールバック関数.</summary>
		/// <param name="preState">前回のステート.</param>
		/// <param name="nextState">今回のステート.</param>
		protected override void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState, nextState);

			// 決定処理.
			if (preState == State.Off && nextState == State.OffIdle)
			{
				m_isSelect = !m_isSelect;
				CallbackDecide();
			}
		}
		#endregion // Override


		#region Other
		/// <summary>選択中か.</summary>
		public bool isSelect
		{
			get
			{
				return m_isSelect;
			}
		}

		/// <summary>選択する.</summary>
		public void Select()
		{
			m_isSelect = true;
			if (absLyt != null)
			{
				// Sets the pose directly, without a state change, so no decide callback fires.
				absLyt.StartSiblingAnimGoStop("st_bot_decide");
			}
		}

		/// <summary>強制OFFアイドル.</summary>
		public override void ForceOffIdle()
		{
			base.ForceOffIdle();
			m_isSelect = false;
		}

		/// <summary>決定時のコールバック関数.</summary>
		private void CallbackDecide()
		{
			if (m_root == null)
			{
				return;
			}

			switch (m_partsType)
			{
				// Only Item parts dispatch. Illegal and any other value are ignored.
				case PartsType.Item:	m_root.OnClick_Item();	break;
			}
		}
		#endregion // Other

		#region Protected method

		/// <summary>終了アニメーション再生.</summary>
		protected override void PlayOffAnim()
		{
			if (absLyt != null)
			{
				if (m_isSelect == false)
				{
					absLyt.StartSiblingAnimGoStop("go_bot_decide", "st_bot_decide");
				}
				else
				{
					absLyt.StartSiblingAnimGoStop("go_bot_decide");
				}
			}
		}

		/// <summary>終了アニメーション完了時のコールバック関数.</summary>
		protected override void OnFinishExitAnim()
		{
			// After the exit animation, rests on "st_wait" when unselected and on "st_bot_decide"
			// when selected, so the pose matches the flag.
			base.OnFinishExitAnim();

			if (m_isSelect == false)
			{
				absLyt.StartSiblingAnimGoStop("st_wait");
			}
			else
			{
				absLyt.StartSiblingAnimGoStop("st_bot_decide");
			}
		}

		#endregion // Protected method
	}
	#endregion // Classes
}
