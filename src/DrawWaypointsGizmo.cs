/*
 * Draws a 5-unit sphere gizmo at this object and at every child transform.
 */
using UnityEngine;

public class DrawWaypointsGizmo : MonoBehaviour {
	
	 void OnDrawGizmos(){
     Component[] waypoints = this.gameObject.GetComponentsInChildren(typeof(Transform));
     foreach(Transform waypoint in waypoints){
         Gizmos.DrawSphere(waypoint.position, 5.0f);
     }
 }
}
