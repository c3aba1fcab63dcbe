/*
 * An icon effect attached to a member, whose instances keep their frame animations in step. All
 * instances share the static syncMaster. onUpdateSync makes the first enabled instance master when
 * none is set. SyncAnim then copies each sibling view's AnimCount from the master's animation
 * parent into this instance's. Co_Clear and DisableUI give up the master role, so another enabled
 * instance can take it on a later onUpdateSync.
 */
using System;
using System.Collections;
using LandeLor.Game.Common;
using LanbeTix.Gfx;
using UnityEngine;
using LandeLor.Core;

namespace LandeLor.Game.Dy.EventBig1101
{
	using EventBaseAppName = LandeLor.Game.Dy.EventCommon.EventUtility.EventBaseAppName;

	public class IconActEvChara : LandeLor.Game.Dy.EventCommon.BaseMemAttachUIObject
	{
			private AbsoluteLayout m_absLytRoot = null;

			public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
			{
				base.InitializeFromLayout(layout, uvMan);

				m_absLytRoot = layout.Root;

				m_animInOutAbs = layout.FindViewByExId("root_member_list_icon_act_eff1") as AbsoluteLayout;

				return true;
			}

			public override IEnumerator Co_Restart()
			{
				AddRefreshCount();

				m_animInOutAbs.StartSiblingAnimDefault();

				SubRefreshCount();

				yield break;
			}

			public override IEnumerator Co_Clear()
			{
				AddRefreshCount();

				// A cleared master is released so it no longer drives other icons.
				if(syncMaster == this)
				{
					syncMaster = null;
				}

				SubRefreshCount();
				yield break;
			}

			/// <summary>
			/// This icon displays no value, so the input is ignored.
			/// </summary>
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

				// A hidden master is released so an enabled instance can become master.
				if(syncMaster == this)
				{
					syncMaster = null;
				}
			}

			public override bool IsEnableUI()
			{
				return m_absLytRoot.enabled;
			}

			/// <summary>
			/// Static, so one master is shared across every instance of this class.
			/// </summary>
			private static IconActEvChara syncMaster = null;

			public override void SyncAnim()
			{
				if(null != syncMaster)
				{
					var masterParent = syncMaster.m_animInOutAbs.Parent as AbsoluteLayout;
					var parent = m_animInOutAbs.Parent as AbsoluteLayout;

					// Views are matched by index, so the master's parent needs at least as many
					// children as this parent.
					for (int i = 0;i < parent.viewCount;++ i)
					{
						var masterAnim = masterParent[i].FrameAnimation;
						parent[i].FrameAnimation.AnimCount = masterAnim.AnimCount;
					}
				}
			}

			protected override void onUpdateSync()
			{
				// Only applies when no master is set, and the master keeps the role until it is
				// cleared or disabled.
				if (null == syncMaster && IsEnableUI())
				{
					syncMaster = this;
				}
			}

			public override UIAssetManager.Type GetAssetType()
			{
				return UIAssetManager.Type.EvBig1101IconActEvChara;
			}
	}
}
