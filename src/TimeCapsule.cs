/*
 * Component that only holds two public float fields set per instance.
 */
using UnityEngine;

public class TimeCapsule : MonoBehaviour {
	public float PositionParam;
	public float Scale;
}
