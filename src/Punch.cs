/*
 * Drives a punch toward a target with Final IK. Pin sets a hit weight to 1, and each LateUpdate
 * decays that weight. The weight blends a full-body effector, and an optional aim solver, onto the
 * target's position. The solvers are then updated by hand. PrioritizeTargets chooses the target
 * from a list ordered by distance to the pin.
 */
using UnityEngine;

using System.Collections.Generic;
using RootMotion.FinalIK;

public class Punch : MonoBehaviour
{

    public Transform target;
    public Transform pin;
    public FullBodyBipedIK ik;
    public AimIK aim;
    /// <summary>
    /// Overall multiplier applied to both the effector weight and the aim weight.
    /// </summary>
    public float weight;
    public FullBodyBipedEffector effector;
    public AnimationCurve unityFreeHitWeight;
    public AnimationCurve aimWeight;

    private Animator animator;
    private AnimatorStateInfo info;

    /// <summary>
    /// Current punch strength: 1 after Pin, decaying to 0 over the following frames.
    /// </summary>
    private float hitWeight;
    private Collider[] colliders;
    private Vector3 spherePos;

    private List<GameObject> targetList = new List<GameObject>();

    float GetHitWeight()
    {
        return unityFreeHitWeight.Evaluate(info.normalizedTime);
    }

    void Start()
    {
        animator = GetComponent<Animator>();
        // Disabling the components stops their own updates; LateUpdate calls solver.Update itself,
        // using the weights set that frame.
        ik.Disable();
        if (aim != null)
        {
            aim.Disable();
        }
    }

    void LateUpdate()
    {
        // From 1 the weight drops 10% per frame (0.9, 0.81, ...). After seven frames it is about
        // 0.48, and the next frame snaps it to 0.
        if (hitWeight > 0.5)
        {
            hitWeight *= 0.9f;
        }
        else
        {
            hitWeight = 0;

        }

        if (target != null)
        {
            ik.solver.GetEffector(effector).position = target.position;
            ik.solver.GetEffector(effector).positionWeight = hitWeight * weight;

            if (aim != null)
            {
                // Orients the aim transform toward the pin before solving.
                aim.solver.transform.LookAt(pin.position);
                aim.solver.IKPosition = target.position;
                // The aim curve maps the current hit weight to the aim blend.
                aim.solver.IKPositionWeight = aimWeight.Evaluate(hitWeight) * weight;

                aim.solver.Update();
            }
            // The full-body solve runs after the aim solve each frame.
            ik.solver.Update();
        }
    }

    public void Pin()
    {
        hitWeight = 1.0f;
    }

    void ResetHitWeight()
    {
        while (hitWeight > 0)
        {
            hitWeight *= 0.9f;

        }
    }



    void OnDrawGizmos()
    {
    }

    void PrioritizeTargets()
    {
        if (targetList.Count != 0)
        {
            if (targetList.Count > 1)
            {

                // A single pass of adjacent swaps by distance to the pin. With distances 3, 1, 2
                // it swaps to 1, 3, 2, then to 1, 2, 3, and the entry at index 0 becomes the
                // target.
                for (int i = 0; i < targetList.Count - 1; i++)
                {
                    float first = Vector3.Distance(pin.position, targetList[i].transform.position);
                    float second = Vector3.Distance(pin.position, targetList[i + 1].transform.position);

                    if (first > second)
                    {
                        GameObject temp = targetList[i];
                        targetList[i] = targetList[i + 1];
                        targetList[i + 1] = temp;
                    }
                }

                target = targetList[0].transform;
            }
            else
            {
                target = targetList[0].transform;
            }
        }
        else
        {
            // An empty list clears the target, which stops LateUpdate from driving the solvers.
            target = null;
        }
    }


}
