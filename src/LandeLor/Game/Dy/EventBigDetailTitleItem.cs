/*
 * Shows the limit date text and loads the title image for the current event ID; the restart and
 * clear coroutines drop the loaded image between raising and lowering the refresh count, and the
 * manual button forwards to onClickWebManual.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using LandeLor.Game.Menu;
using LandeLor.Game.Common;
using LandeLor.Net;

using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public class EventBigDetailTitleItem : EventBigDetailItemBase
	{

		#region Serialized Field

		[SerializeField]
		Text m_uiLimitDate = null;

		[SerializeField]
		LoadImageIcon m_uiImage = null;

		#endregion

		#region Public Functions

		/// <summary>
		/// レイアウトから初期化
		/// </summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			UpdateDisplay();
			return true;
		}

		/// <summary>
		/// リスタート復旧処理
		/// </summary>
		public override IEnumerator Co_Restart()
		{
			// The count is raised before the removal and lowered after it, so it returns to its
			// previous value within this single step.
			AddRefreshCount();
			m_uiImage.RemoveImage();
			SubRefreshCount();
			yield break;
		}

		/// <summary>
		/// 復旧処理
		/// </summary>
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();
			m_uiImage.RemoveImage();
			SubRefreshCount();
			yield break;
		}

		/// <summary>
		/// 表示更新
		/// </summary>
		public override void UpdateDisplay()
		{
			if (m_uiLimitDate != null)
			{
				m_uiLimitDate.text = this.limitDateText;
			}

			// Skipped while no data is set, since eventID is then -1.
			if (m_uiImage != null && eventID != -1)
			{
				m_uiImage.SetEventDetailImage(TextureLoader.TextureType.EventDetailTitle, DyConst.QuestType.BigEvent, eventID);
			}
		}

		#region ボタン管理

		/// <summary> 取説ボタン </summary>
		public void OnClick_Manual()
		{
			if ( this.onClickWebManual != null )
			{
				onClickWebManual();
			}
		}
		#endregion

		#endregion

	}
}
