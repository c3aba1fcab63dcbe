/*
 * Loads character 0 and, when start is pressed, walks it along the child transforms of m_points.
 * Once loading is done, each update ends the walk when the player reports it is no longer moving.
 */
using UnityEngine;
using LanbeTix;
using LandeLor.Core;

public class TestPlayerWalkScene : MainSceneBase
{
    [SerializeField]
    private Transform m_points;

    private TestPlayerLoader m_playerLoader;

    [SerializeField]
    private float m_moveSpeed = 1.0f;
    [SerializeField]
    private float m_rollSpeed = 360.0f;

    protected override void DoStart()
    {
        m_playerLoader = TestPlayerLoader.Find();
        m_playerLoader.ChangeCharacter(0);
    }

    protected override void DoUpdateMain()
    {
        if (m_playerLoader.IsLoading)
        {
            return;
        }

        // EndWalk is called on every update while the player is not moving, not just once.
        if ( !m_playerLoader.Player.IsMove )
        {
            m_playerLoader.Player.EndWalk();
        }
    }

    void OnGUI()
    {
        if ( GUI.Button( GUIUtil.PercentageRect( 0, 0, 10, 5 ), "Back" ) )
        {
            // The early return stops the rest of the GUI from being drawn once the scene change is
            // requested.
            NextScene( "Debug" );
            return;
        }

        if (GUI.Button(GUIUtil.PercentageRect(40,0,20,10), "start" ) )
        {
            // Waypoints are taken in child order, so reordering the children of m_points changes
            // the route.
            var points = new Transform[ m_points.childCount ];
            for(int i=0; i<m_points.childCount; ++i )
            {
                points[ i ] = m_points.GetChild( i );
            }

            m_playerLoader.Player.SetMove( points, m_moveSpeed, m_rollSpeed );
            m_playerLoader.Player.BeginWalk();
        }
        if ( GUI.Button( GUIUtil.PercentageRect( 60, 0, 20, 10 ), "Reset" ) )
        {
            m_playerLoader.Player.Reset();
            m_playerLoader.Player.Locate( Vector3.zero );
        }
    }
}
