/*
 * A single row in the playback list, bound to one NetCutSceneData. Its title comes from the
 * "cut_scene" message bank. A "new" badge is loaded when the row restarts and freed when it
 * clears. A click reports the scene type, ID and row index through onClickPlay, which the owning
 * list assigns whenever it fills the row.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;
using LanbeTix.Gfx;
using CutSceneType = LandeLor.Net.CutSceneType;

namespace LandeLor.Game.Dy
{
	public class PlybckListItem : UIObject
	{
		[SerializeField] private RectTransform m_attachNew = null;
		[SerializeField] private Text m_uiTitle = null;
		private CmnNewItem m_uiNewIcon = null;

		public int index = 0;

		#region Initialize

		/// <summary>
		/// The in/out animation root is looked up by its ex ID so SetAppeared and the base
		/// appear/leave logic can drive it.
		/// </summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			m_animInOutAbs = layout.FindViewByExId("root_menu_playback_list_list") as AbsoluteLayout;

			return true;
		}

		/// <summary>
		/// The refresh counter is raised for the whole setup. The "stage_num" view, if it exists,
		/// is hidden after the badge loads.
		/// </summary>
		public override IEnumerator Co_Restart()
		{
			this.AddRefreshCount();
			yield return StartCoroutine(Co_SetupNewIcon());

			var stageView = layoutRuntime.Layout.FindViewById("stage_num");
			if (stageView != null)
			{
				stageView.enabled = false;
			}
			this.SubRefreshCount();
		}

		/// <summary>
		/// The badge is returned to the asset manager and the field cleared, so a later restart
		/// loads a fresh one.
		/// </summary>
		public override IEnumerator Co_Clear()
		{
			this.AddRefreshCount();
			// new
			if (m_uiNewIcon != null)
			{
				yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnNewItem, m_uiNewIcon.gameObject));
				m_uiNewIcon = null;
			}
			this.SubRefreshCount();
		}

		/// <summary>
		/// Nothing is loaded when m_attachNew is not set. Otherwise the loaded badge is placed
		/// under the layout view that belongs to m_attachNew.
		/// </summary>
		IEnumerator Co_SetupNewIcon()
		{
			// new 
			if (m_attachNew != null)
			{
				m_uiNewIcon = null;
				yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnNewItem, delegate (GameObject loadGo)
				{
					m_uiNewIcon = loadGo.GetComponent<CmnNewItem>();
				}, true));


				AbsoluteLayout attachAbs = layoutRuntime.FindViewBase(m_attachNew) as AbsoluteLayout;
				DyUtility.SetParent(m_attachNew.transform, attachAbs, m_uiNewIcon.transform, false);
			}
		}
		#endregion
		#region アクセサ
		public NetCutSceneData cutSceneData { get; set; }
		/// <summary>
		/// Returns CutSceneType.Ilegal when no data is bound.
		/// </summary>
		public CutSceneType cutSceneType
		{ 
			get
			{
				if (cutSceneData != null)
				{
					return (CutSceneType)cutSceneData.cutSceneType;
				}

				return CutSceneType.Ilegal;
			}
		}

		/// <summary>
		/// Returns -1 when no data is bound.
		/// </summary>
		public int cutSceneID
		{
			get
			{
				if (cutSceneData != null)
				{
					return cutSceneData.cutSceneID;
				}

				return -1;
			}
		}

		public string titleText // アイテム名
		{
			get
			{
				// The bank must exist, or the title is empty. The label is the ID zero-padded to
				// eight digits, so ID 42 gives "scene_name_00000042".
				if (cutSceneData != null
					&& Singleton<MessageManager>.Instance.IsExistBank("cut_scene"))
				{
					// テーブルから値を取得
					string label = string.Format("scene_name_{0:D8}", cutSceneID);
					return Singleton<MessageManager>.Instance.GetMessage("cut_scene", label);
				}

				return string.Empty;
			}
		}

		public bool isNew
		{
			get { return cutSceneData != null && cutSceneData.isNew; }
		}
		#endregion

		#region 表示更新
		/// <summary>
		/// Called after cutSceneData changes. It sets the title and turns the badge on or off from
		/// isNew.
		/// </summary>
		public void UpdateDisplay()
		{
			if (m_uiTitle != null)
			{
				m_uiTitle.text = titleText;
			}

			if (m_uiNewIcon != null)
			{
				m_uiNewIcon.SetEnable(isNew);
			}
		}

		/// <summary>
		/// Jumps straight to the shown ("st_in") or waiting ("st_wait") state, so rows that scroll
		/// in after the list has appeared match the rest.
		/// </summary>
		public void SetAppeared(bool isAppeared)
		{
			if (m_animInOutAbs != null)
			{
				if (isAppeared)
				{
					m_animInOutAbs.StartSiblingAnimGoStop("st_in", "st_in");
				}
				else
				{
					m_animInOutAbs.StartSiblingAnimGoStop("st_wait", "st_wait");
				}
			}
		}
		#endregion
		//--------------------------------------------------------------------
		#region Callback

		public Action<CutSceneType, int, int>  onClickPlay { get; set; }

		/// <summary>
		/// index is the row's position in its tab's list. PlybckView keeps it as the return index.
		/// </summary>
		public void OnClick_Play()
		{
			if(onClickPlay != null)
			{
				onClickPlay(cutSceneType, cutSceneID, index);
			}
		}
		#endregion
	}
}
