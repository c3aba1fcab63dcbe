/*
 * A button part on a friend-list entry. Its serialized PartsType picks which ComFriendItem handler
 * a finished press calls, and Select plays a highlight animation on the part's layout.
 */
using System;
using LandeLor.Game.Common;
using UnityEngine;
using UnityEngine.UI;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// フレンドまわりのボタンパーツ
	/// </summary>
	public class ComFriendBtnParts : AnimButtonBaseEx
	{
		#region Enum

		/// <summary>
		/// 各パーツのタイプ
		/// </summary>
		public enum PartsType
		{
			/// <summary>
			/// Illegal is what an unset serialized field holds and has no case in CallbackDecide,
			/// so such a button does nothing when pressed.
			/// </summary>
			Illegal = 0,	// なし
			Select,			// 選択
			Apply,			// 申し込み
			Approve,		// 承認
			Refuse,			// 拒否
			Drop,			// 切断
			Cheer,			// 応援
			Delete,			// 削除
			Team,			// チーム編成画面へ
		}
		#endregion

		#region Field & Property

		/// <summary>
		/// 種類
		/// </summary>
		[SerializeField]
		private PartsType m_partsType;

		/// <summary>
		/// 親
		/// </summary>
		[SerializeField] private ComFriendItem m_root;
		
		#endregion

		#region Methods
		/// <summary>
		/// 種類を返す
		/// </summary>
		public PartsType partsType
		{
			get { return m_partsType; }
		}

		/// <summary>
		/// 見た目の更新。外部から呼び出される
		/// </summary>
		public void Select()
		{
			// Nothing plays when the part has no m_absLyt layout.
			if (m_absLyt != null)
			{
				// 選択状態のアニメーションを再生
				m_absLyt.StartSiblingAnimGoStop("st_bot_imp", "st_bot_imp");
			}
		}

		#region アニメ

		/// <summary>
		/// 状態変更コールバック
		/// </summary>
		protected override void CallbackChangeState(State preState, State nextState)
		{
			// オンオフ状態からオフアイドル状態に遷移した
			if (preState == State.Off && nextState == State.OffIdle)
			{
				CallbackDecide();
			}
		}

		/// <summary>
		/// 決定
		/// </summary>
		private void CallbackDecide()
		{
			if (m_root == null) return;

			// Each type maps to exactly one ComFriendItem handler, and a press is ignored when
			// m_root is not set.
			switch (m_partsType)
			{
				case PartsType.Select:
					m_root.OnClick_Select();
					break;
				case PartsType.Apply:
					m_root.OnClick_Apply();
					break;
				case PartsType.Approve:
					m_root.OnClick_Approve();
					break;
				case PartsType.Refuse:
					m_root.OnClick_Refuse();
					break;
				case PartsType.Drop:
					m_root.OnClick_Drop();
					break;
				case PartsType.Cheer:
					m_root.OnClick_Cheer();
					break;
				case PartsType.Delete:
					m_root.OnClick_Delete();
					break;
				case PartsType.Team:
					m_root.OnClick_Team();
					break;
			}
		}
		#endregion

		#endregion
	}
}
