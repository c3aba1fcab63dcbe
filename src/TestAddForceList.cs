/*
 * Keeps a private, inspector-serialized array of TestAddForce components.
 */
using UnityEngine;

public class TestAddForceList : MonoBehaviour
{
    [SerializeField]
    private TestAddForce[] m_list = null;
}
