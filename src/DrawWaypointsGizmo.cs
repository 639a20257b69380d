using UnityEngine;

public class DrawWaypointsGizmo : MonoBehaviour {
	
	 void OnDrawGizmos(){
     // This includes the object's own transform. Each sphere has a radius of 5.
     Component[] t = this.gameObject.GetComponentsInChildren(typeof(Transform));
     foreach(Transform ua in t){
         Gizmos.DrawSphere(ua.position, 5.0f);
     }
 }
}
