/*
 * One button in the shared sort list that stands for a single sort, filter or auto key.
 * UpdateDisplay shows the key's name from the common message bank, and onClickKey receives
 * (useType, key) when the base button's state goes from Off to OffIdle. Select and Restore switch
 * between the decided look with touch off and the off look with touch on.
 */
using System;
using UnityEngine;
using LanbeTix;
using LandeLor.Game.Dy;

namespace LandeLor.Game.Menu
{
	/// <summary>
	/// 共通ソートリストの項目ボタン(絞り込み・並べ替え・オートのキーを1つ表す).
	/// </summary>
	public class CmnSortListButtonItem : AnimButtonBaseEx
	{
		/// <summary>
		/// 項目の種類.
		/// </summary>
		public enum UseType
		{
			Sort,	// 並べ替えキー(DataConst.SortKey)
			Filter,	// 絞り込みキー(DataConst.FilterKey)
			Auto,	// オートキー(DataConst.AutoKey)
		}

		/// <summary>キーの表示テキスト.</summary>
		[SerializeField]
		private UnityEngine.UI.Text m_uiText = null;

		/// <summary>項目の種類.</summary>
		public UseType useType { get; set; }

		/// <summary>キー(種類ごとの列挙値).</summary>
		public int key { get; set; }

		/// <summary>押された時に(種類, キー)で呼ばれる.</summary>
		public Action<UseType, int> onClickKey { get; set; }

		/// <summary>
		/// キーの名前を表示する.
		/// </summary>
		public void UpdateDisplay()
		{
			if (m_uiText == null)
			{
				return;
			}
			m_uiText.text = GetKeyText();
		}

		/// <summary>
		/// 選択中の表示にする(押せなくする).
		/// </summary>
		public void Select()
		{
			ForceDecideIdle();
			SetEnableTouch(false);
		}

		/// <summary>
		/// 選択していない表示に戻す(押せるようにする).
		/// </summary>
		public void Restore()
		{
			ForceOffIdle();
			SetEnableTouch(true);
		}

		protected override void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState, nextState);

			// Only this transition raises onClickKey, and only when a handler is set.
			if (preState == State.Off && nextState == State.OffIdle)
			{
				if (onClickKey != null)
				{
					onClickKey(useType, key);
				}
			}
		}

		private string GetKeyText()
		{
			MessageManager messageManager = Singleton<MessageManager>.Instance;
			// Without a message manager or a loaded common bank, the label is left empty.
			if (messageManager == null || !messageManager.IsExistBank("common"))
			{
				return string.Empty;
			}
			string label;
			// The message key is the type's prefix followed by the key as two digits: Filter with
			// key 3 reads filter_key_03 from the common bank, and any type other than Filter or
			// Auto uses the sort prefix.
			switch (useType)
			{
			case UseType.Filter:
				label = "filter_key_{0:D2}";
				break;
			case UseType.Auto:
				label = "auto_key_{0:D2}";
				break;
			default:
				label = "sort_key_{0:D2}";
				break;
			}
			return messageManager.GetMessage("common", string.Format(label, key));
		}
	}
}
