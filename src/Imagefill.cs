/*
 * Spawns two copies of a line prefab every frame, each a 600-unit line through a random point
 * within 3 units of the object, and widens each one over a few frames with a coroutine. Start
 * records the time that DoLine uses to raise the peak width as the scene runs, and the Jump button
 * reloads the current level.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Code base obtained from http://wiki.unity3d.com/index.php/WaveEffect_Bolting.
/// 
/// Tiny modifications were made to support most recent unity.
/// </summary>
public class Imagefill : MonoBehaviour
{
    public GameObject LineRenderer;
    private float startTime;

    private void Start()
    {

        startTime = Time.time;
    }

    private void Update()
    {
        for (int i = 0; i < 2; i++)
        {
            GameObject beam = (GameObject)Instantiate(LineRenderer);

            LineRenderer lr = beam.GetComponent<LineRenderer>();

            Vector3 pos = transform.position + (Vector3)Random.insideUnitCircle * 3.0f;
            Debug.DrawRay(pos, Vector3.up * 100.0f, Color.red);

            Vector3 dir = Random.insideUnitCircle.normalized;

            lr.SetPosition(0, pos + dir * 300.0f + Vector3.forward * 3.0f);
            lr.SetPosition(1, pos + -dir * 300.0f + Vector3.forward * 3.0f);

            lr.SetWidth(0.0f, 0.0f);

            StartCoroutine(this.DoLine(lr));

            if (Input.GetButtonDown("Jump"))
            {

                Application.LoadLevel(Application.loadedLevel);
            }
        }
    }

    IEnumerator DoLine(LineRenderer lineRend)
    {
        // Peak width rises linearly from 0.05 at start to 1.0 after 15 seconds and then stays
        // there; 7.5 s in gives about 0.525.
        float maxWidth = Mathf.Lerp(0.05f, 1.0f, Mathf.InverseLerp(0.0f, 15.0f, Time.time - startTime));

        for (float t = 0.0f; t < 1.0f; )
        {

            t += Time.deltaTime * 5.0f;
            lineRend.SetWidth(t * maxWidth, t * maxWidth);
            yield return null;
        }
    }
}
