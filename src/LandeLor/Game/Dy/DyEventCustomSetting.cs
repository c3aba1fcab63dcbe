/*
 * Holds per-event costume overrides in an asset. GetCharaLoadInfo first builds load info for the
 * group's members from the database. Then, for each costume setting whose eventID matches the
 * group's event, it replaces the costume ID and level of each listed character and sets its owner
 * ID to the character's own ID.
 */
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
  public class DyEventCustomSetting : ScriptableObject
  {
    [System.Serializable]
    public class CostumeOne
    {
      public Character.Enum charaID;
      public int costumeID;
      public int costumeLv;
    }

    [System.Serializable]
    public class CostumeSetting
    {
      public int eventID;
      public CostumeOne[] setting;
    }

    public CostumeSetting[] costumeSetting;
    public int hash;

    /// <summary>
    /// GroupStateから、CharacterLoadInfoリストを作る
    /// </summary>
    /// <returns>The character load info.</returns>
    /// <param name="group">Group.</param>
    public List<DyPlayerManager.CharaLoadInfo> GetCharaLoadInfo(DyGroupSetting.GroupState group)
    {
      List<DyPlayerManager.CharaLoadInfo> list = DyPlayerManager.CreateCharaLoadInfoFromDB(group.Member);
      // Every setting with a matching event ID is applied, in array order.
      for(int i=0; i<costumeSetting.Length; i++)
      {
        var css = costumeSetting[i];
        if(css.eventID == group.EventID)
        {
          for (int j=0; j< list.Count; j++)
          {
            var info = list[j];
            for (int k = 0; k < css.setting.Length; k++)
            {
              var cs = css.setting[k];
              // Within one setting, the first entry for a character is used and the break skips
              // the rest.
              if (info.charaId == (int)cs.charaID)
              {
                info.costumeId = cs.costumeID;
                info.costumeLv = cs.costumeLv;
                info.ownerId = info.charaId;
                break;
              }
            }
          }
        }
      }
      return list;
    }
  }
}
