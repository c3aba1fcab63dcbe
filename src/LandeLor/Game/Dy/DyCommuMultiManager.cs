/*
 * Reserves a CommuMulti event in the school database's single eventGenerate slot.
 */
namespace LandeLor.Game.Dy
{
    public class DyCommuMultiManager
    {
        public bool Generate()
        {
            Common.SchoolDatabase schoolDange = Common.Database.Instance.school;
            // A non-negative eventGenerate means the slot is taken, so nothing is overwritten and
            // false is returned; otherwise the slot gets EventID.GetID(50, 0, 0).
            if (0 <= schoolDange.eventGenerate)
            {
                // 他のが既に予約されている。
                return false;
            }
            schoolDange.eventGenerate = EventID.GetID(50, 0, 0);
            UnityEngine.Debug.Log("Generate CommuMulti:" + schoolDange.eventGenerate);

            return true;
        }

        public void Init()
        {
        }

        public void Final()
        {
        }
    }
}
