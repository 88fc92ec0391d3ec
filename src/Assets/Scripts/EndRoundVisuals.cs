using UnityEngine;

/// <summary>
/// Has no fields, and its Start and Update do nothing, so it adds no behaviour.
/// </summary>
public class EndRoundVisuals : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
