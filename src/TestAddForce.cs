/*
 * Pushes the attached Rigidbody by a serialized force, downward by default, on each AddForce call;
 * Start must first cache the body.
 */
using UnityEngine;

public class TestAddForce : MonoBehaviour
{
    private Rigidbody m_rigidBody = null;
    [SerializeField]
    private Vector3 m_force = new Vector3( 0, -5, 0 );

    void Start()
    {
        m_rigidBody = GetComponent<Rigidbody>();
    }

    public void AddForce()
    {
        m_rigidBody.AddForce( m_force );
    }
}
