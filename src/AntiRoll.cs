/*
 * Resists body roll on one axle by pushing the two wheels' sides apart in proportion to how
 * differently their suspensions are compressed, each physics step.
 */
using UnityEngine;

public class AntiRoll : MonoBehaviour {
    public WheelCollider WheelL;
    public WheelCollider WheelR;
    public float c = 5000;
    
    void FixedUpdate(){
        WheelHit hit = new WheelHit();
 
        float travelL = 1.0f;
        float travelR = 1.0f;
 
        bool groundedL= WheelL.GetGroundHit(out hit);
        if (groundedL){
            // Gives the fraction of suspension travel that is extended: hit depth below the wheel
            // minus the radius, over suspensionDistance. An airborne wheel keeps 1.0, fully
            // extended.
            travelL = (-WheelL.transform.InverseTransformPoint(hit.point).y - WheelL.radius) / WheelL.suspensionDistance;
        }
 
        bool groundedR = WheelR.GetGroundHit(out hit);
        if (groundedR){
            travelR = (-WheelR.transform.InverseTransformPoint(hit.point).y - WheelR.radius) / WheelR.suspensionDistance;
        }
 
        // Example: travelL 0.8, travelR 0.3, c 5000 gives 2500, pushing the left side down and the
        // right side up.
        float antiRollForce = (travelL - travelR) * c;
 
        if (groundedL){
            rigidbody.AddForceAtPosition(WheelL.transform.up * -antiRollForce, WheelL.transform.position);
        }
        if (groundedR){
            rigidbody.AddForceAtPosition(WheelR.transform.up * antiRollForce, WheelR.transform.position);
        }
 
    }
}
