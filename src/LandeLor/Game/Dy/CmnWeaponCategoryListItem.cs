/*
 * List entry for one weapon type, holding several icons and button parts. A decide on any of the
 * parts calls OnClick, which reports weaponType as an int through onClick. SetSelect and
 * SetEnableTouch apply the same state to every button. UpdateDisplay draws every icon for the same
 * weaponType, using the PageOn style for the icon at index 1 and PageOff for all others.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	/// <summary>武器タイプ.</summary>
	public class CmnWeaponCategoryListItem : UIObject
	{
		#region Define field.

		/// <summary>UIイメージ配列.</summary>
		[SerializeField]
		private List<WeaponCategoryIcon> m_uiWeaponImageList = null;

		/// <summary>パーツ.</summary>
		[SerializeField]
		private List<CmnWeaponCategoryListItemBtnParts> m_btnList;

		/// <summary>種別.</summary>
		public WeaponType weaponType;
		#endregion // Define field.

		#region Property

		/// <summary>決定コールバック.</summary>
		public Action<int> onClick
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

			return true;
		}
		#endregion // Override

		#region Method

		/// <summary>選択セット.</summary>
		public void SetSelect(bool _isSelect)
		{
			if (m_btnList != null)
			{
				// All buttons are forced together: decided when selected, off idle otherwise.
				for (int cnt = 0; cnt < m_btnList.Count; cnt++)
				{
					if (_isSelect == true)
					{
						m_btnList[cnt].ForceDecideIdle();
					}
					else
					{
						m_btnList[cnt].ForceOffIdle();
					}
				}
			}
		}

		/// <summary>ボタンを押して良いかをセットする.</summary>
		/// <param name="isEnable">true:ボタンを押して良い、falseをセットされると長押しが出来なくなる.</param>
		public void SetEnableTouch(bool isEnable)
		{
			if (m_btnList != null)
			{
				for (int cnt = 0; cnt < m_btnList.Count; cnt++)
				{
					m_btnList[cnt].SetEnableTouch(isEnable);
				}
			}
		}

		/// <summary>セットされた変数によって表示を更新する.</summary>
		public void UpdateDisplay()
		{
			if (m_uiWeaponImageList != null)
			{
				for (int cnt = 0; cnt < m_uiWeaponImageList.Count; cnt++)
				{
					WeaponCategoryIcon img = m_uiWeaponImageList[cnt];
					// Only index 1 gets PageOn. With two icons, index 0 shows PageOff and index 1
					// shows PageOn.
					if (cnt == 1)
					{
						img.SetCategory(WeaponCategoryIcon.Type.PageOn, weaponType);
					}
					else
					{
						img.SetCategory(WeaponCategoryIcon.Type.PageOff, weaponType);
					}
				}
			}

			return;
		}

		/// <summary>決定.</summary>
		public void OnClick()
		{
			if (onClick != null)
			{
				// The enum value is sent as its integer value.
				onClick((int)weaponType);
			}
		}
		#endregion // Method
	}

	/// <summary>UIボタンパーツ.</summary>
	public class CmnWeaponCategoryListItemBtnParts : AnimButtonBaseEx
	{
		/// <summary>コールバック元.</summary>
		[SerializeField]
		private CmnWeaponCategoryListItem m_root = null;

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
				CallbackDecide();
			}
		}
		#endregion // Override

		#region Other

		/// <summary>決定時のコールバック関数.</summary>
		private void CallbackDecide()
		{
			if (m_root == null)
			{
				// Parts with no root assigned ignore the press.
				return;
			}

			m_root.OnClick();
		}
		#endregion // Other
	}
}
