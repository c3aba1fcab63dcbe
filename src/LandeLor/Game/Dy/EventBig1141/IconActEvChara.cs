/*
 * Drives a character icon animation for member list entries and keeps all visible copies in step.
 * The static syncMaster is shared by all instances: onUpdateSync lets the first enabled instance
 * claim it when it is empty. SyncAnim then copies the master's per-child animation counts onto the
 * calling instance. The master slot is released when that instance is disabled or cleared, so
 * another enabled instance can claim it on a later onUpdateSync. SetValue is accepted but has no
 * effect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LandeLor.Game.Dy.EventCommon;

namespace LandeLor.Game.Dy.EventBig1141
{
	/// <summary>
	/// EV5070_キャラアニメ
	/// </summary>
	public class IconActEvChara : BaseMemAttachUIObject
	{
		/// <summary>アニメ同期のマスター</summary>
		static IconActEvChara syncMaster = null;

		AbsoluteLayout m_absLytRoot;

		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, TexUVListManager uvMan)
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

			// Releasing the slot here lets another enabled instance become master on its next
			// onUpdateSync.
			if (syncMaster == this)
			{
				syncMaster = null;
			}
			SubRefreshCount();
			yield break;
		}
		
		public override void SetValue( int _value )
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
			if (syncMaster == this)
			{
				syncMaster = null;
			}
		}

		public override bool IsEnableUI()
		{
			return m_absLytRoot.enabled;
		}

		/// <summary>パーツ毎にAnimCountをマスターに合わせる</summary>
		public override void SyncAnim()
		{
			// マスターがいる場合、そのアニメ状態を自身のパーツに反映させる
			if (null != syncMaster)
			{
				AbsoluteLayout lytMaster = syncMaster.m_animInOutAbs.Parent as AbsoluteLayout;
				AbsoluteLayout lyt = m_animInOutAbs.Parent as AbsoluteLayout;
				// Children of the two parent layouts are matched by position, and each child's
				// AnimCount is set to the master's child at the same index.
				for (int i = 0; i < lyt.viewCount; ++i)
				{
					ViewFrameAnimation flgFrameAnimMst = lytMaster[i].FrameAnimation;
					lyt[i].FrameAnimation.AnimCount = flgFrameAnimMst.AnimCount;
				}
			}
		}

		/// <summary>マスターの割り当て更新処理</summary>
		protected override void onUpdateSync()
		{
			// Only an enabled instance can claim an empty slot; an existing master is never
			// replaced here.
			if (null == syncMaster && IsEnableUI())
			{
				syncMaster = this;
			}
		}

		public override UIAssetManager.Type GetAssetType()
		{
			return UIAssetManager.Type.EvBig1141IconActEvChara;
		}
	}

}
