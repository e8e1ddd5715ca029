// Stands in for the NGUI widget library: NGUITools, its helpers on the engine's objects.
using UnityEngine;

public static class NGUITools
{
	public static void SetActive(GameObject go, bool state)
	{
		if (go != null) go.SetActive(state);
	}

	// Sets the active state of each direct child of go.
	public static void SetActiveChildren(GameObject go, bool state)
	{
		if (go == null) return;
		foreach (Transform child in go.transform) child.gameObject.SetActive(state);
	}

	public static bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	// The first camera that draws the given layer.
	public static Camera FindCameraForLayer(int layer)
	{
		int mask = 1 << layer;
		foreach (Camera cam in Camera.allCameras)
			if ((cam.cullingMask & mask) != 0) return cam;
		return null;
	}
}
