/*
 * On Awake, finds the sibling E_dead component and collects every HingeJoint2D in the children of
 * its body rigidbody.
 */
using UnityEngine;

public class E_bodyDamageEffects : MonoBehaviour
{
    private float birning_time;
    private float freezing_time;
    private float poisoning_time;

    private HingeJoint2D[] hinge_joins;
    private E_dead e_dead;

    private void Awake()
    {
        e_dead = transform.GetComponent<E_dead>();
        hinge_joins = e_dead.body_rgd.GetComponentsInChildren<HingeJoint2D>();
    }
}
