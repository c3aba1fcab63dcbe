/*
 * A one-method contract that sets an object up from a Layout and TexUVListManager, returning a
 * bool.
 */
namespace LanbeTix.Gfx 
{
	public interface ILayoutUGUIPaste {
		bool InitializeFromLayout(Layout layout, TexUVListManager uvMan);
	}
}
