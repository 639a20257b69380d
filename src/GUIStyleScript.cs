/*
 * Exposes one GUIStyle field to be set in the Unity Inspector.
 */
using UnityEngine;

public class GUIStyleScript : MonoBehaviour {
	public GUIStyle customGuiStyle;
}
