// Stand-in for FinalIK (RootMotion's inverse-kinematics plug-in, not available here): the solvers keep
// the targets and weights they are given; solving is not rebuilt, Update only counts the passes.
using UnityEngine;

namespace RootMotion.FinalIK
{
	public enum FullBodyBipedEffector
	{
		Body,
		LeftShoulder,
		RightShoulder,
		LeftThigh,
		RightThigh,
		LeftHand,
		RightHand,
		LeftFoot,
		RightFoot,
	}

	public class IKEffector
	{
		public Vector3 position;
		public float positionWeight;
	}

	public class IKSolverFullBodyBiped
	{
		IKEffector[] _effectors;
		public int updateCount;

		public IKEffector GetEffector(FullBodyBipedEffector effector)
		{
			if (_effectors == null)
			{
				_effectors = new IKEffector[9];
				for (int i = 0; i < _effectors.Length; ++i)
					_effectors[i] = new IKEffector();
			}
			return _effectors[(int)effector];
		}

		public void Update()
		{
			updateCount++;
		}
	}

	public class IKSolverAim
	{
		// The bone that is aimed, set on the scene's object.
		public Transform transform;
		public Vector3 IKPosition;
		public float IKPositionWeight;
		public int updateCount;

		public void Update()
		{
			updateCount++;
		}
	}

	// Disable() stops the component solving by itself, so the caller solves by hand.
	public class FullBodyBipedIK : MonoBehaviour
	{
		public IKSolverFullBodyBiped solver = new IKSolverFullBodyBiped();

		public void Disable()
		{
			enabled = false;
		}
	}

	public class AimIK : MonoBehaviour
	{
		public IKSolverAim solver = new IKSolverAim();

		public void Disable()
		{
			enabled = false;
		}
	}
}
