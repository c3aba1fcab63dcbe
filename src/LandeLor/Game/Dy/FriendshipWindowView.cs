/*
 * Friendship window for the member screen. A caller sets the base character and the list of other
 * characters, then calls Refresh to draw them. The list scrolls through reused item objects: the
 * scroll calls OnUpdateItem for each visible slot, and each item reports taps back through
 * OnClick_Chara to onClickChara. The view only holds and shows data; changing the base character
 * is left to whoever handles onClickChara.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// メンバー確認画面　交友レベルウィンドウ　ビュー
	/// </summary>
	/// <remarks>
	/// 左に基準のキャラ、リストにその他のキャラと基準のキャラとの交友レベルを出す。
	/// リストのキャラを押すとそのキャラを基準にする (onClickChara)。
	/// </remarks>
	public class FriendshipWindowView : UIObject
	{
		#region 設定一覧

		/// <summary>
		/// 基準のキャラの画像
		/// </summary>
		[SerializeField]
		private LoadImageIcon m_uiBaseCharaImage = null;

		/// <summary>
		/// 基準のキャラの名前
		/// </summary>
		[SerializeField]
		private Text m_uiBaseCharaName = null;

		/// <summary>
		/// その他のキャラのリスト (アイテムは CmnCharaListItem)
		/// </summary>
		[SerializeField]
		private UnlimitedScroll m_scroll = null;

		#endregion

		#region 実行時

		private CharacterData m_baseCharaData = null;
		/// <summary>
		/// An owned copy, so later changes to the caller's list do not show up until
		/// SetCharaDataList is called again.
		/// </summary>
		private List<CharacterData> m_charaDataList = new List<CharacterData>();

		#endregion

		#region パブリックプロパティ

		/// <summary>
		/// キャラを押したときのコールバック (キャラID)
		/// </summary>
		public Action<int> onClickChara { get; set; }

		/// <summary>
		/// 閉じるを押したときのコールバック
		/// </summary>
		public Action onClickClose { get; set; }

		#endregion

		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();

			// The scroll is set up only once; later restarts keep its existing listener.
			if (m_scroll != null && m_scroll.isInitialized == false)
			{
				m_scroll.onUpdateItem = new UnlimitedScroll.OnUpdateItem();
				// The listener is named by a string, so it has to match the OnUpdateItem method
				// below.
				m_scroll.RegistListenerRuntime(this, "OnUpdateItem");
				yield return StartCoroutine(m_scroll.Co_Initialize());
			}

			SubRefreshCount();
		}

		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			if (m_scroll != null)
			{
				yield return StartCoroutine(m_scroll.Co_Clear());
			}
			// Data is dropped only after the scroll has cleared, so a later Refresh shows no base
			// character and an empty list.
			m_baseCharaData = null;
			m_charaDataList.Clear();

			SubRefreshCount();
		}

		/// <summary>
		/// 基準のキャラ
		/// </summary>
		public void SetBaseCharaData(CharacterData _charaData)
		{
			// Does not redraw; call Refresh afterwards.
			m_baseCharaData = _charaData;
		}

		/// <summary>
		/// リストに出すキャラ (交友レベル順)
		/// </summary>
		public void SetCharaDataList(List<CharacterData> _charaDataList)
		{
			m_charaDataList.Clear();
			if (_charaDataList != null)
			{
				m_charaDataList.AddRange(_charaDataList);
			}
		}

		/// <summary>
		/// 表示更新
		/// </summary>
		public void Refresh()
		{
			// -1 stands for no base character: the icon is requested with -1 and the name is left
			// empty.
			int baseCharaID = (m_baseCharaData != null) ? m_baseCharaData.id : -1;
			if (m_uiBaseCharaImage != null)
			{
				m_uiBaseCharaImage.SetCharacterImage(TextureLoader.CharaPackType.Icon, baseCharaID);
			}
			if (m_uiBaseCharaName != null)
			{
				m_uiBaseCharaName.text = (baseCharaID != -1) ? Database.Instance.chara.GetFirstName(baseCharaID) : string.Empty;
			}

			// Skipped until Co_Restart has initialized the scroll.
			if (m_scroll != null && m_scroll.isInitialized)
			{
				// Content length is item size times count along the scroll axis, and the other
				// axis keeps one item's size. For example, items 120 high and 5 characters give
				// 600 on a vertical scroll.
				Vector2 size = m_scroll.GetItemSize();
				if (m_scroll.direction == DyConst.Direction.Vertical)
				{
					size.y *= m_charaDataList.Count;
				}
				else
				{
					size.x *= m_charaDataList.Count;
				}
				m_scroll.UpdateContentSize(size);
			}
		}

		/// <summary>
		/// リストのアイテム更新
		/// </summary>
		public void OnUpdateItem(int _id, int _dataIndex, GameObject _go)
		{
			// Slots outside the data, such as a negative index or one past the end, are hidden
			// instead of filled.
			_go.SetActive(0 <= _dataIndex && _dataIndex < m_charaDataList.Count);
			if (_go.activeSelf)
			{
				CmnCharaListItem item = _go.GetComponent<CmnCharaListItem>();
				item.characterData = m_charaDataList[_dataIndex];
				item.friendshipBaseCharacterData = m_baseCharaData;
				// Each reused item is rewired to this view's handler every time it is filled.
				item.onClickCharacter = OnClick_Chara;
				item.UpdateDisplay();
			}
		}

		/// <summary>
		/// キャラを押した
		/// </summary>
		public void OnClick_Chara(int _charaID)
		{
			if (onClickChara != null)
			{
				onClickChara(_charaID);
			}
		}

		/// <summary>
		/// 閉じるを押した
		/// </summary>
		public void OnClick_Close()
		{
			if (onClickClose != null)
			{
				onClickClose();
			}
		}
	}
}
