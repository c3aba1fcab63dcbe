/*
 * Shows one character parameter as an icon plus a number: paramType picks the stat, paramValue
 * reads it from characterData, and UpdateDisplay pushes both to the serialized widgets, so
 * characterData and paramType should be set before UpdateDisplay is called.
 */
using UnityEngine;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.Pvp
{
  public class FormCharaItem : UIObject
  {
    /// <summary>
    /// パラメータアイコン
    /// </summary>
    [SerializeField]
    private ParamIcon		m_uiParamIcon		= null;

    /// <summary>
    /// パラメータ値のデジット
    /// </summary>
    [SerializeField]
    private ManualNumberDigit		m_uiParamValue		= null;

    /// <summary>
    /// パラメータ種別
    /// </summary>
    DyConst.ParamDispMode m_paramType;

    /// <summary>
    /// 表示するキャラクター情報
    /// </summary>
    public CharacterData characterData { get; set; }

    /// <summary>
    /// シーン中に居るプレイヤー
    /// </summary>
    public DyPlayer player { get; set; }

    /// <summary>
    /// パラメータ種別
    /// </summary>
    public DyConst.ParamDispMode paramType
    {
      get
      {
        return m_paramType;
      }
      set
      {
        m_paramType = value;
      }
    }

    /// <summary>
    /// パラメータの値
    /// </summary>
    public int paramValue
    {
      get
      {
        // With no character data every mode shows 0. Float totals are truncated by the int cast,
        // e.g. a totalHP of 123.9 shows 123. The Start mode shows the level, and any mode not
        // listed also falls through to 0.
        if ( characterData != null )
        {
          var status = characterData.status;
          switch ( paramType )
          {
          case DyConst.ParamDispMode.Start: return status.characterLv;
          case DyConst.ParamDispMode.HP: return (int)status.totalHP;
          case DyConst.ParamDispMode.Attack: return (int)status.totalAttack;
          case DyConst.ParamDispMode.Defense: return (int)characterData.status.totalDefense;
          case DyConst.ParamDispMode.Evasion: return (int)characterData.status.totalEvasion;
          case DyConst.ParamDispMode.Precision: return (int)characterData.status.totalPrecision;
          }
        }
        return 0;
      }
    }

    /// <summary>
    /// 表示処理
    /// </summary>
    public void UpdateDisplay()
    {

      // Either widget may be left unassigned in the inspector; that part of the display is then
      // skipped.
      if ( m_uiParamIcon != null )
      {
        m_uiParamIcon.SetParam( paramType );
      }

      if ( m_uiParamValue != null )
      {
        m_uiParamValue.SetNumber( paramValue, false );
      }
    }
  }
}
