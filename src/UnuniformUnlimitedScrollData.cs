/*
 * A MonoBehaviour component whose Start and Update bodies are empty.
 */
using UnityEngine;

public class UnuniformUnlimitedScrollData : MonoBehaviour {

	void Start () {
		
	}
	
	void Update () {
		
	}
}
