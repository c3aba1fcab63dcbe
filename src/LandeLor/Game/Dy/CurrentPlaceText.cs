/*
 * Shows the loaded place and the school's current time in this GameObject's Text, rebuilding it
 * from Update.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LandeLor.Game.Dy
{
    public class CurrentPlaceText : MonoBehaviour
    {
        Text m_text;
        int m_place = -1;

        void Awake()
        {
            m_text = GetComponent<Text>();
        }

        void Update()
        {
            // Rebuilds only when LoadedPlace changes to a non-negative value; m_place starts at -1
            // so the first valid place triggers it, and a change of time alone does not refresh
            // the text.
            if (m_place != DyScene.Instance.LoadedPlace && 0 <= DyScene.Instance.LoadedPlace)
            {
                m_place = DyScene.Instance.LoadedPlace;
                Common.SchoolDatabase schoolDange = Common.Database.Instance.school;

                m_text.text = "現在位置：" + DyConst.GetPlaceText((DyConst.ePlace)m_place) + "-" +
                    DyConst.GetTimeText(schoolDange.currentTime);
            }
        }
    }
}
