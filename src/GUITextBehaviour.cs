/*
 * Exposes the LanbeTix GUIText behaviour under a global-namespace class name.
 */
using UnityEngine;

[RequireComponent(typeof(GUIText))]
public class GUITextBehaviour : LanbeTix.GUITextBehaviour
{
}
