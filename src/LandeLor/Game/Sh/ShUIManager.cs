/*
 * Holds an inspector reference to the mission-clear demo UI component.
 */
using UnityEngine;

namespace LandeLor.Game.Sh
{
    public class ShUIManager : MonoBehaviour
    {
        public ShUIDemoComponent demoMissionClear;
    }
}
