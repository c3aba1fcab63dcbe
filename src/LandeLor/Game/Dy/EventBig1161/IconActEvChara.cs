/*
 * Shows an animated effect icon attached to a member and keeps every such icon's loop in step
 * through the static syncMaster shared by all instances. The first enabled instance whose
 * onUpdateSync runs becomes the master. SyncAnim then copies each frame animation counter under
 * the master's animation parent onto the same-index child of its own. DisableUI and Co_Clear
 * release the master slot so another enabled icon can take it.
 */
using System.Collections;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.EventBig1161
{
	public class IconActEvChara : LandeLor.Game.Dy.EventCommon.BaseMemAttachUIObject
	{
		private static IconActEvChara syncMaster = null;
		private AbsoluteLayout m_absLytRoot = null;

		public override bool InitializeFromLayout( Layout layout, TexUVListManager uvMan )
		{
			base.InitializeFromLayout( layout, uvMan );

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

			if( syncMaster == this )
			{
				syncMaster	= null;
			}
			
			SubRefreshCount();
			
			yield break;
		}

		/// <summary>
		/// This icon shows no value, so the value is ignored.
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

			//すぐ消されるのでSyncをクリア
			if( syncMaster == this )
			{
				syncMaster	= null;
			}
		}

		public override bool IsEnableUI()
		{
			return m_absLytRoot.enabled;
		}

		public override void SyncAnim()
		{
			if (null != syncMaster)
			{
				//Parentを考慮
				AbsoluteLayout absLytSrcParent = syncMaster.m_animInOutAbs.Parent as AbsoluteLayout;
				AbsoluteLayout absLytSelfParent = m_animInOutAbs.Parent as AbsoluteLayout;


				// Walks this icon's own child count and reads the master's child at the same
				// index, so the two parents must line up child for child.
				for (int i = 0; i < absLytSelfParent.viewCount; ++i)
				{
					//同期を取るAnimはParent以下すべて同じであること。
					ViewFrameAnimation animSrc = absLytSrcParent[i].FrameAnimation;
					absLytSelfParent[i].FrameAnimation.AnimCount = animSrc.AnimCount;
				}
			}
		}

		protected override void onUpdateSync()
		{
			// Keeps an existing master, and a disabled icon never takes the slot.
			if (null == syncMaster && true == IsEnableUI())
			{
				syncMaster = this;
			}
		}

		public override UIAssetManager.Type GetAssetType()
		{
			return UIAssetManager.Type.EvBig1161IconActEvChara;
		}
	}
}
