/*
 * An empty component that adds no fields or behaviour.
 */
using UnityEngine;

public class Shop : MonoBehaviour {

}
