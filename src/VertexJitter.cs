/*
 * Shakes a mesh's vertices around their rest positions every 0.04 seconds while visible, and can
 * play a short explosion that scatters them. Start caches the rest shape and OnEnable starts the
 * repeating Jitter. Disabling or despawning stops it and restores the rest shape.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(MeshFilter))]
public class VertexJitter : MonoBehaviour {
	
	[HideInInspector]
	public Mesh mesh;
	
	protected Vector3[] basePos;
	protected Vector3[] toJitter;
	
	public int minRandomRatio = 1;
	public int randomRatio = 1;
	
	public float maxStrength = 0.005f;
	public float strength = 0.005f;
	private float spikeStrength = 2;
	public int spikeRatio = 1;

	private float invokeRate = 0.04f;
	
	void Start () {
		
		if(mesh == null)	
			mesh = GetComponent<MeshFilter>().mesh;
		
		mesh.MarkDynamic();
		basePos = mesh.vertices;
		toJitter = new Vector3[basePos.Length];
	}
	
	void OnEnable () {
		// basePos is still null on the first enable because OnEnable runs before Start.
		if(basePos != null)
			mesh.vertices = basePos;
		
		InvokeRepeating("Jitter", invokeRate, invokeRate);
	}
	
	void Jitter () {
		
		if(renderer.isVisible){	
			for(int i = 0; i < basePos.Length; i++){
				
				// A vertex moves with a chance of 1/(randomRatio+1), one in two for 1. The rest go
				// back to their rest position.
				if(Random.Range(0, randomRatio + 1) == randomRatio)
				{
					// Random.Range(0, 101) gives 0 to 100, so spikeRatio 1 makes a spike of twice
					// the strength 1 time in 101.
					if(Random.Range(0, 101) < spikeRatio)
					{
						toJitter[i] = new Vector3(Random.Range(-strength * spikeStrength, strength * spikeStrength), 
						                          Random.Range(-strength * spikeStrength, strength * spikeStrength), 
						                          Random.Range(-strength * spikeStrength, strength * spikeStrength)) + basePos[i];
					}
					else
					{
						toJitter[i] = new Vector3(Random.Range (-strength, strength), Random.Range (-strength, strength), Random.Range(-strength, strength)) + basePos[i];
					}
				}
				else
					toJitter[i] = basePos[i];
			}
			mesh.vertices = toJitter;
		}
	}

	public void Explosion(){
		StartCoroutine("ExplosionRoutine");
	}

	IEnumerator ExplosionRoutine(){
		// This is the local origin, the pivot in mesh space.
		Vector3 center = transform.InverseTransformPoint(transform.position);
		float t = 0f;
		// t rises by twice deltaTime, so the routine lasts about half a second.
		while(t < 1f){
			t += Time.deltaTime * 2f;
			if(renderer.isVisible)
				ExplosionJitter(t, center);
			yield return null;
		}
	}

	void ExplosionJitter (float _strength, Vector3 _center) {
		for(int i = 0; i < basePos.Length; i++){
			// Builds on the current toJitter, so offsets add up from frame to frame. The random
			// factor pulls a vertex toward or past the center, or pushes it away.
			toJitter[i] = toJitter[i] + (_center -toJitter[i]) * _strength * Random.Range(-0.9f, 2.2f);
		}
		mesh.vertices = toJitter;
	}	
	
	void OnDespawned(){
		Reset();
	}
	
	void OnDisable () {
		Reset();
	}
	
	void Reset() {
		// Cancels the repeating jitter and restores the rest shape, on despawn as well as disable;
		// the component stays enabled, so OnEnable starts the jitter again on the next activation.
		CancelInvoke();
		if(basePos != null)
			mesh.vertices = basePos;
	}
}
