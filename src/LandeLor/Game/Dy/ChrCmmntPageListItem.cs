/*
 * Shows a page counter with previous and next buttons for the cheer-comment list. The caller sets
 * currentPage and maxPage and then calls UpdateDisplay, which writes the counter text and shows
 * each button only when a move that way stays in range. The button parts call OnClick_PagePrev and
 * OnClick_PageNext, which forward to the assigned callbacks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Menu;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// 処理項目　ページ数
	/// </summary>
	public class ChrCmmntPageListItem : UIObject
	{
#pragma warning disable 649  // 代入されていないワーニングの抑止
		[SerializeField]
		private Text m_uiPageNum;
		[SerializeField]
		private ChrCmmntPageListItemBtnParts m_btnPagePrev;
		[SerializeField]
		private ChrCmmntPageListItemBtnParts m_btnPageNext;
#pragma warning restore 649

		public int maxPage = 0;

		public int currentPage = 0;

		public System.Action onClickPagePrev { get; set; }
		public System.Action onClickPageNext { get; set; }

		//----------------------------------------
		// 初期化系
		//----------------------------------------

		/// <summary>
		/// 生成と、必要な付帯情報の記載
		/// </summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			// 呼び出し順がおかしいとき用に
			base.InitializeFromLayout(layout, uvMan);
			// Only binds the animation root here; no animation is started.
			m_animInOutAbs = layout.FindViewByExId("root_menu_comment_page_page_num") as AbsoluteLayout;

			return true;
		}

		//----------------------------------------
		// 表示
		//----------------------------------------
		public string pageText
		{
			get
			{
				if (MessageManager.Instance.IsExistBank("common"))
				{
					string msg = MessageManager.Instance.GetMessage("common", "num_per_num");
					// currentPage and maxPage are the first and second format arguments; without
					// the common bank the text is empty.
					msg = string.Format(msg, this.currentPage, this.maxPage);
					return msg;
				}

				return string.Empty;
			}
		}

		public void UpdateDisplay()
		{
			if (null != m_uiPageNum)
			{
				m_uiPageNum.text = pageText;
			}

			// For currentPage 1 and maxPage 3 only next shows; for 3 of 3 only previous shows;
			// with maxPage 0 both stay hidden.
			SetEnablePagePrev((1 < currentPage) && (currentPage <= maxPage));
			SetEnablePageNext((0 < currentPage) && (currentPage < maxPage));
		}

		private void SetEnablePagePrev(bool _isEnable)
		{
			if (null != m_btnPagePrev)
			{
				m_btnPagePrev.SetVisible(_isEnable);
			}
		}
		private void SetEnablePageNext(bool _isEnable)
		{
			if (null != m_btnPageNext)
			{
				m_btnPageNext.SetVisible(_isEnable);
			}
		}


		//--------------------------------
		// 操作
		//--------------------------------

		/// <summary>
		/// 前ページ指示
		/// </summary>
		public void OnClick_PagePrev()
		{
			if (onClickPagePrev != null) onClickPagePrev();
		}
		/// <summary>
		/// 次ページ指示
		/// </summary>
		public void OnClick_PageNext()
		{
			if (onClickPageNext != null) onClickPageNext();
		}
	}
}
