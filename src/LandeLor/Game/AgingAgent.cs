/*
 * An empty MonoBehaviour with no fields or methods; attaching it adds no behaviour.
 */
using UnityEngine;

namespace LandeLor.Game
{
    public class AgingAgent : MonoBehaviour
    {
    }
}
