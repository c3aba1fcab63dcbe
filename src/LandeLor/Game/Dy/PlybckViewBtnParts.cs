/*
 * Button part for the playback list tabs. At layout init, a Tab part gives each child image whose
 * name contains "_tc" a UV rect chosen by its on or off ancestor and by the tab's mode. A press,
 * seen as the change from Off to OffIdle, reports the tab's mode to the owning PlybckView. Parts
 * left as Illegal skip both the UV setup and the click handling.
 */
using LanbeTix.Gfx;
using CutSceneType = LandeLor.Net.CutSceneType;
using Mode = LandeLor.Game.Dy.PlybckView.Mode;

namespace LandeLor.Game.Dy
{
	public class PlybckViewBtnParts : AnimButtonBaseEx
	{
		public enum PartsType
		{
			Illegal,
			Tab,
		}

		[UnityEngine.SerializeField] private PartsType m_partsType = PartsType.Illegal;
		public PartsType partsType{ get{ return m_partsType; } }

		// タブのタイプ
		[UnityEngine.SerializeField] private Mode m_tabType = Mode.Start;
		public Mode tabType{ get{ return m_tabType; } }

		// 親
		[UnityEngine.SerializeField] private PlybckView m_root = null;

		//--------------------

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			// Only tab parts get UVs from the tab mode.
			if (partsType == PartsType.Tab)
			{
				// _tc 所属画像のみ更新
				RawImageEx[] imgs = GetComponentsInChildren<RawImageEx>(true);
				for (int i = 0; i < imgs.Length; ++i)
				{
					var img = imgs[i];

					// _tc 以外は拡張なので飛ばす
					if (!img.name.Contains("_tc"))
					{
						continue;
					}

					// オンかオフかによってUVの割り当てを行う
					// 親かさらに祖父のどっちかから引っ掛ける
					LayoutUGUIUtility.SearchParentGameObject(img.transform, delegate(UnityEngine.Transform trans)
					{
						if (trans.name.Contains("_on"))
						{
							// The atlas entry number is the mode plus one, two digits wide, so
							// Mode.Middle (1) gives "list_btn_on_02". The callback returns true
							// once it has assigned a rect from an "_on" or "_off" ancestor.
							TexUVData uvData = uvMan.GetUVData(string.Format("list_btn_on_{0:D2}", (int)tabType + 1));
							img.uvRect = LayoutUGUIUtility.MakeUnityUVRect(uvData);
							return true;
						}
						if (trans.name.Contains("_off"))
						{
							TexUVData uvData = uvMan.GetUVData(string.Format("list_btn_off_{0:D2}", (int)tabType + 1));
							img.uvRect = LayoutUGUIUtility.MakeUnityUVRect(uvData);
							return true;
						}
						return false;
					});
				}
			}
			return true;
		}

		//--------------------
		#region Callback
		protected override void CallbackChangeState(AnimButtonBaseEx.State preState, AnimButtonBaseEx.State nextState)
		{
			base.CallbackChangeState(preState, nextState);

			switch (preState)
			{
				case State.Off:
					{
						if (nextState == State.OffIdle)
						{
							// off->OffIdle で決定
							CallbackDecide();
						}
						break;
					}
			}
		}

		private void CallbackDecide()
		{
			if(m_root == null)
			{
				return;
			}

			// Only Tab parts report a click; other types do nothing.
			switch (partsType)
			{
				case PartsType.Tab:
					{
						m_root.OnClick_Tab(tabType);
						break;
					}
			}
		}
		#endregion
	}
}
