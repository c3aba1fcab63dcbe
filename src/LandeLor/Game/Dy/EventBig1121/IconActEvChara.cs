/*
 * Event-character icon whose sibling animations are kept in step across all instances. In
 * onUpdateSync, the first enabled instance that finds the slot empty becomes the shared master.
 * SyncAnim then copies the master's frame counters onto this instance's sibling views. Co_Clear
 * and DisableUI release the master slot, so another enabled instance can take it on its next sync
 * update.
 */
using UnityEngine;
using System.Collections;
using LandeLor.Game.Common;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1121
{
	public class IconActEvChara : LandeLor.Game.Dy.EventCommon.BaseMemAttachUIObject
	{
		private AbsoluteLayout	m_absLytRoot;

		/// <summary>
		/// Shared by every instance and null until some enabled icon claims it in onUpdateSync.
		/// </summary>
		private static IconActEvChara syncMaster = null;

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			m_absLytRoot = layout.Root;

			m_animInOutAbs = layout.FindViewByExId("root_member_list_icon_act_eff1") as AbsoluteLayout;
			
			return(true);
		}

		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();

			// Starts the animations of the effect layout's siblings; SyncAnim later aligns those
			// same siblings through the parent.
			m_animInOutAbs.StartSiblingAnimDefault();

			SubRefreshCount();
			yield break;
		}

		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			if(syncMaster == this)
			{
				syncMaster = null;
			}

			SubRefreshCount();
			yield break;
		}

		public override void SetValue(int _value)
		{
		}

		public override void EnableUI()
		{
			m_absLytRoot.enabled = true;
			gameObject.SetActive(true);
		}

		public override void DisableUI()
		{
			m_absLytRoot.enabled = false;
			gameObject.SetActive(false);
			if(syncMaster == this)
			{
				syncMaster = null;
			}
		}

		public override bool IsEnableUI()
		{
			return(m_absLytRoot.enabled);
		}

		public override void SyncAnim()
		{
			if(null != syncMaster)
			{
				var syncSrcSibling = syncMaster.m_animInOutAbs.Parent as AbsoluteLayout;
				var syncDstSibling = m_animInOutAbs.Parent as AbsoluteLayout;

				// Views are matched by index, so the master's parent layout needs at least as many
				// children as this one has.
				for(int i = 0; i < syncDstSibling.viewCount; i++)
				{
					var anim = syncSrcSibling[i].FrameAnimation;
					syncDstSibling[i].FrameAnimation.AnimCount = anim.AnimCount;
				}
			}
		}

		protected override void onUpdateSync()
		{
			if(null == syncMaster && IsEnableUI())
			{
				syncMaster = this;
			}
		}

		public override UIAssetManager.Type GetAssetType()
		{
			return(UIAssetManager.Type.EvBig1121IconActEvChara);
		}
	}
}
