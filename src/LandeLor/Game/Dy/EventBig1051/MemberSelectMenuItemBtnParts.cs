/*
 * Routes a press on a member row's button to the parent MemberSelectMenu, choosing chara
 * selection, single cure or multi cure by the button's Category. It passes the characterID of the
 * parent MemberSelectMenuItem. Nothing happens when no parent item is found or for any other
 * category.
 */
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1051
{
	public class MemberSelectMenuItemBtnParts : BaseMenuBtnParts
	{
		protected override void CallbackDecide()
		{
			MemberSelectMenu componentInParent = LayoutUGUIUtility.GetParentComponent<MemberSelectMenu>(base.transform);
			MemberSelectMenuItem componentInParent2 = LayoutUGUIUtility.GetParentComponent<MemberSelectMenuItem>(base.transform);
			if (componentInParent2 == null)
			{
				return;
			}
			switch (this.Category)
			{
			case BaseMenuBtnParts.CategoryType.MemSelChara:
				componentInParent.OnClick_Chara(componentInParent2.characterID);
				break;
			case BaseMenuBtnParts.CategoryType.MemSelCureSingle:
				componentInParent.OnClick_Cure(componentInParent2.characterID);
				break;
			case BaseMenuBtnParts.CategoryType.MemSelCureMulti:
				componentInParent.OnClick_CureMulti(componentInParent2.characterID);
				break;
			}
		}
	}
}
