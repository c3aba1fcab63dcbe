using UnityEngine;
using LanbeTix;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Core;

/// <summary>
/// 学校でのモデルとテクスチャーの差し替え確認.
/// </summary>
public class TestSchoolModel : MonoBehaviour
{
    /// <summary>モデル差し替え</summary>
    [SerializeField]
    private GameObject[] m_model;
    /// <summary> モデルを指定</summary>
    [SerializeField]
    private int m_modelNo = 0;

    /// <summary>テクスチャ差し替え</summary>
    [SerializeField]
    private int m_texNo = 0;
}
