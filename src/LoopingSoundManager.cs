/*
 * Keeps a list of transforms registered through AddObject and RemoveObject. Each frame it compares
 * each one's squared XY-plane distance from this object with that of transformA, and skips the
 * comparison while transformA is null.
 */
using UnityEngine;
using System.Collections.Generic;

public class LoopingSoundManager : MonoBehaviour
{
	public AudioSource SourceA;
	public AudioSource SourceB;
	
	Transform transformA;
	Transform transformB;
	
	List<Transform> relevantTransforms = new List<Transform>();
	
	public void AddObject(Transform t)
	{
		relevantTransforms.Add(t);
	}
	
	public void RemoveObject(Transform t)
	{
		relevantTransforms.Remove(t);
	}
	
	void Update()
	{
		Vector2 pos = transform.position;
		
		foreach (Transform rt in relevantTransforms)
		{
			if (transformA == null)
			{
				continue;
			}
			
			if (Vector2.SqrMagnitude(pos - (Vector2)rt.position) < Vector2.SqrMagnitude(pos - (Vector2)transformA.position))
			{
			}
		}
	}
}
