/*
 * Holds per-character start voice tables for the event top menu. StartVoices is indexed by
 * character id, and each voice pairs a number with a group, Battle by default.
 */
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;


namespace LandeLor.Game.Dy.EventBig1011
{
    public class SelectSetting : ScriptableObject
    {
        [System.Serializable]
        public class voiceDat
        {
            public int VoiceNo;
            public GameSound.VoiceGroupID VoiceGrp = GameSound.VoiceGroupID.Battle;
        }
            
        [System.Serializable]
        public class chVoiceDat
        {
            public List<voiceDat> VoiceTable = new List<voiceDat>();
        }
        
        public List<chVoiceDat> StartVoices = new List<chVoiceDat>();
    }
}
