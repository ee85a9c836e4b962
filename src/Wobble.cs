/*
 * Sways a mesh's vertices each frame along a random in-plane direction around their start
 * positions. The curve shapes the motion and val sets its size.
 */
using UnityEngine;
using System.Collections.Generic;

public class Wobble : MonoBehaviour {
	List<Vector3> poss;
	List<Vector3> basePos;
	public float val = 0.001f;
	private MeshFilter m;
	public float speed = 0.4f;
	public AnimationCurve curve;
	private List<Vector3> RandomOffset = new List<Vector3>();
	
	private float baseRandomOffset;
	public int ignoreIndex = 0;
	public float offsetVal = 1000;

	void Start () {
		poss = new List<Vector3> (gameObject.GetComponent<MeshFilter>().mesh.vertices);
		basePos = new List<Vector3> (poss.ToArray());
		m = gameObject.GetComponent<MeshFilter>();
		foreach(Vector3 pos in poss)
		{
			RandomOffset.Add((Vector3)Random.insideUnitCircle);
		}

		// A shared phase shift between 0 and 1 so separate copies do not move in step.
		baseRandomOffset = Random.Range (0f, 1f);
	}

	// Update is called once per frame
	void Update () {
		for(int i = 0; i < poss.Count; i++){
			if(i == ignoreIndex) continue;
			// Gives each vertex its own phase, for example 1000 / 4 = 250 for vertex 4. The vertex
			// at ignoreIndex keeps its start position.
			float offset = offsetVal / i;
			
			Vector3 r = RandomOffset[i];
			poss[i] = basePos[i] + Vector3.Lerp(-r * val, r * val,curve.Evaluate(Mathf.PingPong((Time.time + baseRandomOffset + offset)*speed, 1f)));
		}

		m.mesh.vertices = poss.ToArray();
	}
}
