/*
 * Builds one fighter with a full-body IK, an aim IK and a Punch component, then steps frames to
 * check how Punch weights and targets both solvers. The constructor runs before each test and
 * steps one frame so the components start. It sets a 0.5 weight, the right hand as effector, a
 * linear aim curve, a pin at height 1 and a target 2 units ahead.
 */
using RootMotion.FinalIK;
using UnityEngine;
using Xunit;

// Punch hits drive the FinalIK effector and aim by hand each frame.
public class PunchTests
{
	Punch punch;
	FullBodyBipedIK ik;
	AimIK aim;
	Transform target;

	public PunchTests()
	{
		GameStart.NewPlayer();
		GameObject fighter = new GameObject("Fighter");
		ik = fighter.AddComponent<FullBodyBipedIK>();
		aim = fighter.AddComponent<AimIK>();
		aim.solver.transform = new GameObject("Spine").transform;
		punch = fighter.AddComponent<Punch>();
		punch.ik = ik;
		punch.aim = aim;
		punch.weight = 0.5f;
		punch.effector = FullBodyBipedEffector.RightHand;
		punch.aimWeight = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
		punch.pin = new GameObject("Pin").transform;
		punch.pin.position = new Vector3(0, 1, 0);
		target = new GameObject("Enemy").transform;
		target.position = new Vector3(0, 1, 2);
		punch.target = target;
		EngineHost.Step(1);
	}

	IKEffector hand
	{
		get { return ik.solver.GetEffector(FullBodyBipedEffector.RightHand); }
	}

	[Fact]
	public void PinPullsTheFistToTheTargetWithAFadingWeight()
	{
		// Both solvers start disabled, so any update to them comes only from Punch.
		Assert.False(ik.enabled);
		Assert.False(aim.enabled);

		punch.Pin();
		// Each frame multiplies the fade by 0.9 and scales it by the 0.5 weight. When it would
		// reach 0.9^8, about 0.43, it drops to 0 instead. Because the curve is linear, the aim
		// weight matches the hand weight.
		float[] expected = { 0.9f, 0.81f, 0.729f, 0.6561f, 0.59049f, 0.531441f, 0.4782969f, 0f, 0f };
		for (int i = 0; i < expected.Length; i++)
		{
			EngineHost.Step(1);
			Assert.Equal(expected[i] * 0.5f, hand.positionWeight, 4);
			Assert.Equal(expected[i] * 0.5f, aim.solver.IKPositionWeight, 4);
		}
		Assert.Equal(target.position, hand.position);
		Assert.Equal(target.position, aim.solver.IKPosition);
		// The aimed bone (at the origin) is turned to face the pin above it.
		Assert.Equal(1f, aim.solver.transform.forward.y, 3);
	}

	[Fact]
	public void WithNoTargetNeitherSolverIsTouched()
	{
		// The update counts show whether Punch ran either solver.
		int ikPasses = ik.solver.updateCount;
		int aimPasses = aim.solver.updateCount;
		punch.target = null;
		punch.Pin();
		EngineHost.Step(3);

		Assert.Equal(0f, hand.positionWeight);
		Assert.Equal(ikPasses, ik.solver.updateCount);
		Assert.Equal(aimPasses, aim.solver.updateCount);
	}

	[Fact]
	public void WithoutAnAimOnlyTheBodyIsSolved()
	{
		punch.aim = null;
		int aimPasses = aim.solver.updateCount;
		int ikPasses = ik.solver.updateCount;
		punch.Pin();
		EngineHost.Step(1);

		// After one frame the weight is 0.9 times the 0.5 weight. The body solver runs once and
		// the aim solver not at all.
		Assert.Equal(0.45f, hand.positionWeight, 4);
		Assert.Equal(ikPasses + 1, ik.solver.updateCount);
		Assert.Equal(aimPasses, aim.solver.updateCount);
	}
}
