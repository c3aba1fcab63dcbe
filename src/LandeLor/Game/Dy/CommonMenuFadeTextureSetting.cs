/*
 * Holds a table that maps big event ids to a main fade texture id and a list of sub texture ids.
 * GetTextureID walks the school database's event list and returns the first table entry that
 * contains an event id, picking one of that entry's sub ids at random. If nothing matches, both
 * ids are -1.
 */
using UnityEngine;
using LanbeTix;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	/// <summary>
    /// フェードテクスチャ設定ファイル
	/// </summary>
	public class CommonMenuFadeTextureSetting : ScriptableObject {
        [System.Serializable]
        public class Data {
            // イベントステージのリスト
            public int[] bigEventID;

            // メインのfullID
            public int mainID;
            // サブのfullID
            public int[] subID;

            public bool IsContainsEventID( int eventID ) {
                return bigEventID.Contains( eventID );
            }

            public int GetTextureSubID() {
                // Random.Range with int bounds excludes the upper bound, so three sub ids give an
                // index of 0, 1 or 2.
                int idx = UnityEngine.Random.Range(0, subID.Length);
                return subID[idx];
            }
        }

        [Header("読み込むテクスチャの種類、基本的に変更しない")]
        public TextureLoader.TextureType textureType;

        [HideInInspector]
        public Data[] table;

        public void GetTextureID( out int main, out int sub ) {
            SchoolDatabase sdb = Database.Instance.school;
            // Events are checked in event-list order, and for each event the table is checked in
            // order, so an earlier event wins over a later one.
            for( int i = 0; i < sdb.eventList.Count; i++ ) {
                var eventData = sdb.eventList[i];
                for( int j = 0; j < table.Length; j++ ) {
                    var data = table[j];
                    if( data.IsContainsEventID(eventData.eventID) ) {
                        main = data.mainID;
                        sub = data.GetTextureSubID();
                        return;
                    }
                }
            }

            // Both ids are -1 when no event in the list appears in any table entry.
            main = -1; sub = -1;
        }
	}
}
