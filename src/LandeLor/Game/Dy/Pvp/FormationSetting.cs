/*
 * Holds the tunable layout for the formation screen as an asset: camera values, the grid of slot
 * positions grouped in lines, the drag box and a list of tip IDs. Slot positions are looked up by
 * line and index, and both nearest-search methods scan every slot to find the one closest to a
 * point.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.Pvp
{
  public class FormationSetting : ScriptableObject
  {
    [UnityEngine.SerializeField]
    public int cameraDepth = 0;

    /// <summary>
    /// カメラのトランスフォーム情報
    /// </summary>
    [UnityEngine.SerializeField]
    public TransformInfo cameraTrans = new TransformInfo();

    /// <summary>
    /// 視点移動用のカメラのオフセット位置と注視点
    /// </summary>
    [UnityEngine.SerializeField]
    public Vector3 cameraShortOffsetPos = new Vector3( -1.5f, 0.0f, 1.5f );
    [UnityEngine.SerializeField]
    public Vector3 cameraLongOffsetPos = new Vector3( -1.5f, 0.0f, 1.5f );
    [UnityEngine.SerializeField]
    public Vector3 cameraShortLookAt = new Vector3( 0.0f, 0.0f, 1.6f );
    [UnityEngine.SerializeField]
    public Vector3 cameraLongLookAt = new Vector3( 0.0f, 0.0f, -1.6f );

    [UnityEngine.SerializeField]
    public bool cameraOrtho = true;
    [UnityEngine.SerializeField]
    public float cameraDistance = 30.0f;
    [UnityEngine.SerializeField]
    public float cameraShortSize = 2.0f;
    [UnityEngine.SerializeField]
    public float cameraLongSize = 8.0f;
    [UnityEngine.SerializeField]
    public float cameraSwitchTime = 0.2f;

    /// <summary>
    /// 列設定
    /// </summary>
    [Serializable]
    public class Line
    {
      /// <summary>
      /// 位置情報
      /// </summary>
      [UnityEngine.SerializeField]
      public List<Vector3> positions = new List<Vector3>();
    }


    /// <summary>
    /// 列情報の設定
    /// </summary>
    [UnityEngine.SerializeField]
    public List<Line>		lines							                                = new List<Line>();

    /// <summary>
    /// ドラッグ できる範囲
    /// </summary>
    [UnityEngine.SerializeField]
    public Vector3		dragAreaMin							                              	= new Vector3( -1.27f, 0.0f, -2.46f );
    /// <summary>
    /// Max corner of the box used by FormController.ClampWorldPos; each axis of a dragged position
    /// is clamped between dragAreaMin and this value.
    /// </summary>
    [UnityEngine.SerializeField]
    public Vector3		dragAreaMax							                              	= new Vector3( 1.27f, 0.0f, 1.71f );

    /// <summary>
    /// パラメータのズレ吸収用座標。
    /// </summary>
    [UnityEngine.SerializeField]
    public Vector3 paramOffsetPos = new Vector3(0.0f,0.2f,-0.1f);

		/// <summary>
    /// タイミングに合わせて変化するワンポイント情報
    /// </summary>
    [UnityEngine.SerializeField]
    public List<int> tipsList = new List<int>();

    /// <summary>
    /// 位置から座標を取得
    /// </summary>
    public Vector3 GetPositionVec( PvpPosition _pos )
    {
      // The line index comes from y and the slot index from x; an out-of-range pair logs a warning
      // and returns Vector3.zero.
      if( _pos.y < lines.Count ){
        var line = lines[_pos.y];
        if( _pos.x < line.positions.Count ){
          return line.positions[_pos.x];
        }
      }
      Debug.LogWarning( "not exist position vector. X = " + _pos.x + ", Y = " + _pos.y );
      return Vector3.zero;
    }

    /// <summary>
    /// 一番近いキャラのポジションを取得
    /// </summary>
    /// <param name="_posVec"></param>
    /// <param name="_pos"></param>
    public void GetNearPostion( Vector3 _posVec, PvpPosition _pos )
    {
      float minRange = 999999.0f;
      // Defaults to slot 0 when there are no lines or positions.
      _pos.value = 0;
      for( int yi = 0 ; yi < lines.Count ; yi++ )
      {
        Line line = lines[yi];
        for( int xi = 0 ; xi < line.positions.Count ; xi++ )
        {
          Vector3 currentPos = line.positions[xi];
          float length = ( currentPos - _posVec ).magnitude;
          if ( length < minRange )
          {
            minRange = length;
            // Encoded as line*10 + index, e.g. the fourth slot of the third line gives 2*10 + 3 =
            // 23. The encoding stays distinct only while each line has at most ten slots. On a
            // tie, the first slot found is kept.
            _pos.value = yi * 10 + xi;
          }
        }
      }
    }

    /// <summary>
    /// すぐ近くの位置を取る. 外に出ていたらクランプする.
    /// </summary>
    /// <param name="_pos"></param>
    /// <returns></returns>
    public UnityEngine.Vector3 GetNearestPosition( UnityEngine.Vector3 _pos ){
      float minRange = 999999.0f;
      // With no slots, the input position is returned unchanged.
      var ret_pos = _pos;

      for( int l = 0; l < lines.Count; ++l ){
        var line = lines[l];
        for( int p = 0; p < line.positions.Count; ++p ){
          var position = line.positions[p];
          var length = ( position - _pos ).magnitude;
          if ( length < minRange ){
            minRange = length;
            // Returns the slot's own position rather than an index; on a tie, the earlier slot
            // wins.
            ret_pos = position;
          }
        }
      }
    
      return ret_pos;
    }
  }
}
