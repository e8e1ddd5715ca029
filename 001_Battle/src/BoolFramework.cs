using UnityEngine;

/// <summary>
/// Empty component: Start and Update do nothing.
/// </summary>
public class BoolFramework : MonoBehaviour {

	public BoolFramework() { }

	#region - Unity Core -

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	#endregion - Uinty Core - End

}
