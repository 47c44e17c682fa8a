// Stand-in for UnityEngine's NavMeshAgent (Unity engine, not available here): no navigation mesh; each
// frame an enabled agent moves its transform straight toward its destination at its speed, facing the
// way it goes, and stops within stoppingDistance.
namespace UnityEngine
{
	public class NavMeshAgent : Behaviour
	{
		Vector3 _destination;
		bool hasDestination;

		public float speed { get; set; } = 3.5f;
		public float acceleration { get; set; } = 8f;
		public bool autoBraking { get; set; } = true;
		public float stoppingDistance { get; set; }

		public bool SetDestination(Vector3 target)
		{
			_destination = target;
			hasDestination = true;
			return true;
		}

		internal override void EngineUpdate()
		{
			if (!hasDestination) return;
			Vector3 to = _destination - transform.position;
			float distance = to.magnitude;
			if (distance <= stoppingDistance || distance < 1e-4f) return;
			Vector3 dir = to / distance;
			float step = System.Math.Min(speed * Time.deltaTime, distance - stoppingDistance);
			transform.position = transform.position + dir * step;
			Vector3 flat = new Vector3(dir.x, 0f, dir.z);
			if (flat.sqrMagnitude > 1e-6f) transform.rotation = Quaternion.LookRotation(flat);
		}
	}
}
