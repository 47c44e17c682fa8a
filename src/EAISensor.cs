/*
 * Passes trigger entries to the base sensor only for colliders whose layer is in filterMask, and
 * gives the object a kinematic, frozen Rigidbody at Start.
 */
using UnityEngine;

public class EAISensor : AIBaseSensor {
	
	public LayerMask filterMask;

	// Use this for initialization
	void Start () {
		Rigidbody rigidBody = GetComponent<Rigidbody>();
		if(rigidBody == null)
			rigidBody = gameObject.AddComponent<Rigidbody>();
		rigidBody.isKinematic = true;
		rigidBody.constraints = RigidbodyConstraints.FreezePosition
						| RigidbodyConstraints.FreezeRotation 
						| RigidbodyConstraints.FreezeRotationY
						| RigidbodyConstraints.FreezeRotationX;
	}
	
	public void SetFilterMask(params string[] layerNames)
	{
		filterMask = LayerMask.GetMask(layerNames);
	}
	
	protected override void OnTriggerEnter(Collider c)
	{
		// For layer 8 this tests bit 256; the result is nonzero only if filterMask includes that
		// layer.
		int layerBit = filterMask.value & 1 << c.gameObject.layer ;

		if(layerBit > 0){
			base.OnTriggerEnter(c);	
		}
	}
}
