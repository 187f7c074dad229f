/*
 * Empty MonoBehaviour: both its Start and Update hooks do nothing.
 */
using UnityEngine;

public class BackgroundMusic : MonoBehaviour {
	
	void Start () {
	
	}
	
	void Update () {
	
	}
}
