/*
 * Button part of the mission view whose role (tab, close or guide) is set in the inspector. At
 * layout time, tab parts choose their text texture regions from each child image's position among
 * all RawImageEx children. A press is complete when the state changes from DownIdle to Off, and it
 * then forwards a tab or close decision to the owning MssnView.
 */
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	public class MssnViewBtnParts : AnimButtonBaseEx
	{
		/** パーツタイプ */
		public enum PartsType
		{
			Illegal,
			Tab,
			Close,
			Guide,
		}
		
		/// <summary>
		/// Illegal is the first enum value and so the default, and a part left at it does nothing
		/// on release.
		/// </summary>
		[SerializeField]
		private PartsType m_partsType;
		
		[SerializeField]
		private MssnView.Mode m_tabType;

		[SerializeField]
		private MssnView m_root;
		
		/** タイプ取得用 */
		public PartsType partsType
		{
			get { return m_partsType; }
		}
		
		public MssnView.Mode tabType
		{
			get { return m_tabType; }
		}
		
		public override bool InitializeFromLayout( LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan )
		{
			base.InitializeFromLayout( layout, uvMan );

			if (partsType == PartsType.Tab)
			{
				LanbeTix.Gfx.RawImageEx[] imgs = GetComponentsInChildren<LanbeTix.Gfx.RawImageEx>(true);
				for (int i = 0; i < imgs.Length; i++)
				{
					LanbeTix.Gfx.RawImageEx img = imgs[i];
					// The index i counts all RawImageEx children, not only the "_tc" ones. The
					// delegate sets the UV from an ancestor whose name contains "_on" or "_off"
					// and returns true once it has done so. Example: child 0 under an "_on" parent
					// uses "base_tab_txt_on_01", and D2 turns index 9 into "_10".
					if (img.name.Contains("_tc"))
					{
						LayoutUGUIUtility.SearchParentGameObject(img.transform, delegate(Transform trans)
						{
							if (trans.name.Contains("_on"))
							{
								TexUVData uvData = uvMan.GetUVData(
									string.Format("{0}_{1:D2}", "base_tab_txt_on", i + 1));
								img.uvRect = LayoutUGUIUtility.MakeUnityUVRect(uvData);
								return true;
							}
							else if (trans.name.Contains("_off"))
							{
								TexUVData uvData = uvMan.GetUVData(
									string.Format("{0}_{1:D2}", "base_tab_txt_off", i + 1));
								img.uvRect = LayoutUGUIUtility.MakeUnityUVRect(uvData);
								return true;
							}
							return false;
						});
					}
				}
			}
			return true;
		}

		protected override void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState( preState, nextState );

			// Only a release from the pressed state counts as a decision; other transitions run
			// just the base handling.
			if( preState == State.DownIdle && nextState == State.Off ){
				CallbackDecide();
			}
		}

		private void CallbackDecide()
		{
			if (m_root == null)
			{
				// シーン遷移中
				return;
			}
			// Guide and Illegal parts fall through with no action.
			switch (m_partsType)
			{
			case PartsType.Tab:		m_root.OnClick_Tab(tabType); break;
			case PartsType.Close:	m_root.OnClick_Close();		break;
			}
		}
	}
}
