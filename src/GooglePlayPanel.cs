using UnityEngine;

/// <summary>
/// A dialog panel type with no behaviour of its own beyond the base class.
/// </summary>
public class GooglePlayPanel : BaseDialogPanelBehaviour {
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
