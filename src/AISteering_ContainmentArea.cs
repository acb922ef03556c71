/*
 * Keeps a box as two corners in the object's local space and exposes them as world points,
 * converting through the transform on every read and write. The setters clamp each corner so that
 * the box spans the local origin.
 */
using UnityEngine;


[AddComponentMenu("AISteering/Containment Area")]
public class AISteering_ContainmentArea : MonoBehaviour {

	public Vector3 localSpace_bottom_left_back;
	public Vector3 localSpace_top_right_front;

	public Vector3 Bottom_Left_Back {
		get {return transform.TransformPoint (localSpace_bottom_left_back);}
		
		set {
			// Positive axes drop to zero, so a point landing at local (2,-3,1) is stored as
			// (0,-3,0).
			value = transform.InverseTransformPoint (value); 
			if(value.x > 0 )
				value = new Vector3(0, value.y, value.z);
			
			if(value.y > 0 )
				value = new Vector3(value.x, 0, value.z);
			
			if(value.z > 0 )
				value = new Vector3(value.x, value.y, 0);
			
			localSpace_bottom_left_back = value;
		}
	}
	
	public Vector3 Top_Right_Front {
		get {return transform.TransformPoint (localSpace_top_right_front);} 
		
		set {
			value = transform.InverseTransformPoint (value); 
			
			
			if(value.x < 0 )
				value = new Vector3(0, value.y, value.z);
			
			if(value.y < 0 )
				value = new Vector3(value.x, 0, value.z);
			
			if(value.z < 0 )
				value = new Vector3(value.x, value.y, 0);
			
			localSpace_top_right_front = value;
		}
	}
}
