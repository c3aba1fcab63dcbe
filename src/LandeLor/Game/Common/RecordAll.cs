/*
 * Unity ScriptableObject that holds a battle entry count and a Character.Enum value.
 */
using UnityEngine;

namespace LandeLor.Game.Common
{
    public class RecordAll : ScriptableObject
    {
        public int battleEntryCount;
        public Character.Enum lastDestroiedCharacter;
    }
}
