/*
 * Displays one equipment slot: the item image for equipID and version, the slot's type icon, an
 * empty marker when equipID is -1, and a version digit cut from a texture. InitializeFromLayout
 * resolves the marker view, caches the digit UVs, finds the reaction animation view and then calls
 * UpdateDisplay once. Callers set equipID and version and call UpdateDisplay again, and each call
 * replays the reaction animation.
 */
using LanbeTix;
namespace LandeLor.Game.Dy
{
	public class EqpEquipmentIcon : LanbeTix.Gfx.LayoutUGUIScriptBase
	{
		[UnityEngine.SerializeField] private DyConst.EquipmentType m_type;
		[UnityEngine.SerializeField] private LoadImageIcon m_equipIcon;
		[UnityEngine.SerializeField] private EquipTypeIcon m_equipTypeIcon;
		[UnityEngine.SerializeField] private UnityEngine.RectTransform m_emptyIcon;
		[UnityEngine.SerializeField] private LanbeTix.Gfx.RawImageEx m_version;
		private LanbeTix.Gfx.ViewBase m_emptyView;
		private LanbeTix.Gfx.AbsoluteLayout m_animReactionAbs;
		/// <summary>
		/// Holds one UV rect per version digit, indexed by version. Names with no UV data get an
		/// empty Rect.
		/// </summary>
		private UnityEngine.Rect[] m_versionUVs;
		public int equipID = -1;
		public int version = 1;
		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
		{
			if(m_emptyIcon != null)
			{
				LanbeTix.Gfx.LayoutUGUIRuntime runtime = LanbeTix.Gfx.LayoutUGUIUtility.GetParentRuntime(this.transform);
				m_emptyView = runtime.FindViewBase(m_emptyIcon);
			}
			if(m_version != null)
			{
				System.Text.StringBuilder nameBuilder = new System.Text.StringBuilder("item_ver_num_{0:D2}".Length + sizeof(int) * 2);
				m_versionUVs = new UnityEngine.Rect[10];
				for(int i = 0; i < m_versionUVs.Length; i++)
				{
					nameBuilder.Clear();
					// Builds the names item_ver_num_00 through item_ver_num_09.
					nameBuilder.AppendFormat("item_ver_num_{0:D2}", i);
					LanbeTix.Gfx.TexUVData versionUV = uvMan.GetUVData(nameBuilder.ToString());
					if(versionUV != null)
					{
						m_versionUVs[i] = LanbeTix.Gfx.LayoutUGUIUtility.MakeUnityUVRect(versionUV);
					}
					else
					{
						m_versionUVs[i] = new UnityEngine.Rect();
					}
				}
			}
			LanbeTix.Gfx.LayoutUGUIRuntime layoutRuntime = LanbeTix.Gfx.LayoutUGUIUtility.GetParentComponent<LanbeTix.Gfx.LayoutUGUIRuntime>(this.transform);
			LanbeTix.Gfx.AbsoluteLayout abs = layoutRuntime.FindViewBase(this.transform as UnityEngine.RectTransform) as LanbeTix.Gfx.AbsoluteLayout;
			// Looked up by external id inside this icon's own layout view. When it is not found,
			// UpdateDisplay skips the animation.
			m_animReactionAbs = abs.FindViewByExId("sw_chara_prm_equipment_list_ctg_icon") as LanbeTix.Gfx.AbsoluteLayout;
			UpdateDisplay();
			return true;
		}
		public DyConst.EquipmentType type
		{
			get
			{
				return m_type;
			}
		}
		public void UpdateDisplay()
		{
			if(m_emptyView != null)
			{
				m_emptyView.enabled = (equipID == -1);
			}
			if(m_equipIcon != null)
			{
				m_equipIcon.SetItemImage(equipID, version);
			}
			if(m_equipTypeIcon != null)
			{
				m_equipTypeIcon.SetEquipmentType(m_type);
			}
			if(m_version != null)
			{
				// Clamped to the cached range, so version 12 shows digit 9 and a negative version
				// shows digit 0.
				int index = UnityEngine.Mathf.Clamp(version, 0, m_versionUVs.Length - 1);
				m_version.uvRect = m_versionUVs[index];
			}
			if(m_animReactionAbs != null)
			{
				m_animReactionAbs.StartSiblingAnimIn();
			}
		}
	}
}
