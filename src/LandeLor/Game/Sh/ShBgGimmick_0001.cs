/*
 * Drives only the background camera. Id 0 plays clip 0, and id 2 plays clip 2. Id 1 changes to
 * camera 1 and sets mChanged in the change callback; if mChanged is already set, id 1 plays clip 2
 * instead. ChangeGimmick runs the same switch, and ResetGimmick clears mChanged.
 */
using UnityEngine;

namespace LandeLor.Game.Sh
{
	public class ShBgGimmick_0001 : ShBgGimmick
	{
		private bool mChanged = false;

		protected override void InitializeInner()
		{}

		protected override void ResetGimmickInner()
		{
			mChanged = false;
		}

		protected override void StartGimmickInner()
		{
			switch (gimmickID)
			{
				case 0: // オープン
					ShBgController.Instance.PlayCamera(0);
					break;

				case 1: // 変身
					// チェンジ前からチェンジされていたら再生をしない。
					if (mChanged)
					{
						ShBgController.Instance.PlayCamera(2);
						break;
					}

					ShBgController.Instance.ChangeCamera(1, onChanged:(int current, int next)=>{
						mChanged = true; // ギミック再生時に即時チェンジが入った時に次のカメラを再生して良いか判定するために使う。
					});
					break;

				case 2: // 再変身
					ShBgController.Instance.PlayCamera(2);
					break;
			}
		}

		protected override void ChangeGimmickInner()
		{
			StartGimmickInner();
		}

		protected override void UpdateInner()
		{}

		protected override void UpdateCutSceneInner()
		{}
	}
}
