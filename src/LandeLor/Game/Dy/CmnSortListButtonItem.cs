using System;
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// 共通ソートリストのキーボタン (CmnSortListPopup のスクロールのアイテム)。
	/// </summary>
	/// <remarks>
	/// 1つのソートキー・フィルタキー・オートキーを出し、押されたら onClickKey で [種類. キー] を返す。
	/// 選んでいるキーは Select で押した見た目にして押せなくし、Restore で戻す。
	/// </remarks>
	public class CmnSortListButtonItem : UIObject
	{
		/// <summary>
		/// キーの種類
		/// </summary>
		public enum UseType
		{
			Sort,		// ソートキー
			Filter,		// フィルタキー
			Auto,		// オートキー
		}

		/// <summary>
		/// キーの名前
		/// </summary>
		[SerializeField] private Text m_uiText = null;

		/// <summary>
		/// ボタン
		/// </summary>
		[SerializeField] private AnimButtonBaseEx m_button = null;

		/// <summary>
		/// キーの種類
		/// </summary>
		public UseType useType { get; set; }

		/// <summary>
		/// キー (DataConst.SortKey / FilterKey / AutoKey の値)
		/// </summary>
		public int key { get; set; }

		/// <summary>
		/// 押されたとき
		/// </summary>
		public Action<UseType, int> onClickKey { get; set; }

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			if (m_button != null)
			{
				m_button.onChangeState += OnChangeState;
			}
			return true;
		}

		/// <summary>
		/// キーの名前 (共通バンクの sort_key_XX / filter_key_XX / auto_key_XX)
		/// </summary>
		public string keyText
		{
			get
			{
				string format = "sort_key_{0:D2}";
				switch (useType)
				{
					case UseType.Filter:
						format = "filter_key_{0:D2}";
						break;
					case UseType.Auto:
						format = "auto_key_{0:D2}";
						break;
				}
				return Singleton<MessageManager>.Instance.GetMessage("common", string.Format(format, key));
			}
		}

		/// <summary>
		/// 表示更新
		/// </summary>
		public void UpdateDisplay()
		{
			if (m_uiText != null)
			{
				m_uiText.text = keyText;
			}
		}

		/// <summary>
		/// 選んでいる状態にする
		/// </summary>
		public void Select()
		{
			if (m_button != null)
			{
				m_button.ForceDecideIdle();
				m_button.SetEnableTouch(false);
			}
		}

		/// <summary>
		/// 選んでいない状態に戻す
		/// </summary>
		public void Restore()
		{
			if (m_button != null)
			{
				m_button.ForceOffIdle();
				m_button.SetEnableTouch(true);
			}
		}

		private void OnChangeState(AnimButtonBaseEx.State _preState, AnimButtonBaseEx.State _nextState)
		{
			if (_preState == AnimButtonBaseEx.State.Off && _nextState == AnimButtonBaseEx.State.OffIdle)
			{
				if (onClickKey != null)
				{
					onClickKey(useType, key);
				}
			}
		}
	}
}
