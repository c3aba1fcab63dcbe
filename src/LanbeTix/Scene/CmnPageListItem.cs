using System;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;

namespace LanbeTix.Scene
{
	/// <summary>
	/// One page of a CmnPageItem list: a character or a weapon category with its name, a mark while it is the
	/// selected page, and a button that reports its index to onClickChara or onClickWeapon.
	/// </summary>
	public class CmnPageListItem : MonoBehaviour
	{
		[SerializeField]
		private Text m_uiName = null;
		[SerializeField]
		private UnityEngine.UI.Button m_button = null;
		[SerializeField]
		private GameObject m_selectMark = null;

		/// <summary>Whether the page shows a character or a weapon category.</summary>
		public CmnPageItem.UseType useType { get; set; }

		/// <summary>The page's index in the list.</summary>
		public int index { get; set; }

		/// <summary>The character shown (UseType.Character).</summary>
		public int characterID { get; set; }

		/// <summary>The weapon category shown (UseType.Weapon).</summary>
		public WeaponType weaponType { get; set; }

		/// <summary>Called with the index when a character page is touched.</summary>
		public Action<int> onClickChara { get; set; }

		/// <summary>Called with the index when a weapon page is touched.</summary>
		public Action<int> onClickWeapon { get; set; }

		void Awake()
		{
			if (m_button != null)
			{
				m_button.onClick.AddListener(OnClick);
			}
		}

		/// <summary>Shows the name of the character or of the weapon category.</summary>
		public void UpdateDisplay()
		{
			if (m_uiName == null)
			{
				return;
			}
			if (useType == CmnPageItem.UseType.Character)
			{
				m_uiName.text = SingletonBehaviour<Database>.Instance.chara.GetFullName(characterID);
			}
			else
			{
				m_uiName.text = MessageManager.Instance.GetMessage("item", string.Format("weapon_category_{0:D2}", (int)weaponType));
			}
		}

		/// <summary>Lets the page be touched or not.</summary>
		public void SetEnableTouch(bool enable)
		{
			if (m_button != null)
			{
				m_button.interactable = enable;
			}
		}

		/// <summary>Shows or hides the selected mark.</summary>
		public void SetSelect(bool select)
		{
			if (m_selectMark != null)
			{
				m_selectMark.SetActive(select);
			}
		}

		void OnClick()
		{
			Action<int> call = useType == CmnPageItem.UseType.Character ? onClickChara : onClickWeapon;
			if (call != null)
			{
				call(index);
			}
		}
	}
}
