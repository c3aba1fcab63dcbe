/*
 * Fetches lunch assignments and sets lunchID on each listed character found in the character
 * database; unknown character IDs are skipped, and characters not listed keep their previous
 * lunchID.
 */
using LandeLor.Game;
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Net
{
	public class NetSchoolGetLunch : NetBase
	{
		public NetSchoolGetLunch()
			: base("school/getLunch")
		{
		}

		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();
			if (this.onlyCommonResponse) { return true; }
			CharacterDatabase database_ = LanbeTix.SingletonBehaviour<Database>.Instance.chara;
			var root_ = NextResultArray();
			for (int i = 0; i < root_.Count; i++)
			{
				var curr_ = this.GetArrayElement(root_, i);
				int characterID_ = (int)this.GetElementValue<long>(curr_, 0);
				int eventID_ = (int)this.GetElementValue<long>(curr_, 1);
				CharacterData data_ = database_.GetData_(characterID_);
				if (data_ != null)
				{
					data_.lunchID = eventID_;
				}
			}

			return true;
		}
	}
}
