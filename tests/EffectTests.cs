/*
 * Checks the visual effects of the menu, the game and the Examples scene by driving frames through
 * GameTest's helpers. Load switches scene and runs one frame, Run sends typed commands such as
 * waits and key presses, and WaitFor runs frames until a condition holds. Each test reads
 * transforms, meshes and components after a known number of frames and compares them with values
 * worked out from the same formulas. That makes the expected numbers depend on how many frames
 * each step takes.
 */
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

public class EffectTests : GameTest
{
	/// <summary>
	/// Creates a fresh GameObject with one component of type T, for effects tested without a scene.
	/// </summary>
	static T Add<T>(string name) where T : Component => new GameObject(name).AddComponent<T>();

	/// <summary>
	/// Compares by distance with a tolerance, because Vector3 == only allows about 1e-5 of
	/// difference, which is too tight for values that move each frame.
	/// </summary>
	static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f) =>
		Assert.True((expected - actual).magnitude < tolerance, "expected " + expected + ", got " + actual);

	// Effects in the scenes: a key presses its button (OnButton), the mode cube wobbles and its holder swings, the graphics follow the runner.
	[Fact]
	public void Effects_InMenuAndRun()
	{
		// Makes the menu open on the intro page, so Return first has to lead to ModeSelectPage.
		MenuStateMachine.StartFromModeSelect = false;
		Load("MainMenu");
		Run("wait 20", "press Return", "wait 1", "release Return");
		Assert.True(WaitFor(() => GameObject.Find("ModeSelectPage") != null, 10));
		Run("wait 3");
		Mesh cube = GameObject.Find("Cube").GetComponent<MeshFilter>().mesh;
		Vector3[] before = cube.vertices;
		Run("wait 5");
		// Assert.Equal goes through Vector3.Equals, which compares components exactly, so vertex 0
		// must not have moved at all.
		Assert.Equal(-Vector3.one, cube.vertices[0]);
		// At least one of vertices 1 to 3 has moved since the earlier snapshot, yet each stays
		// within 0.0011 of its rest point.
		Assert.Contains(Enumerable.Range(1, 3), i => before[i] != cube.vertices[i]);
		Assert.All(cube.vertices.Skip(1).Zip(new[] { Vector3.one, Vector3.up, Vector3.right }), p => Near(p.Second, p.First, 0.0011f));
		var wobbler = GameObject.Find("CubeHolder").GetComponent<Wobbler>();
		// The 3 and 5 frame waits add 8 frames at 1/60 s each, so t is about 0.633.
		float t = 0.5f + 8f / 60f; // the wobbler's clock starts at 0.5 when its page shows
		// With t of about 0.633, PingPong(0.127, 1) is 0.127. The expected height is 1 minus twice
		// the curve's value, so it runs from 1 down to -1.
		Near(new Vector3(0f, 1f - 2f * wobbler.wobbleCurve.Evaluate(Mathf.PingPong(t * 0.2f, 1f)), 0f), wobbler.transform.localPosition, 0.02f);
		// Repeat(z + 180, 360) - 180 maps the euler angle into -180..180, so 350 becomes -10. The
		// result must be 20 times the curve's value minus 10, to within 0.3 degrees.
		Assert.InRange(Mathf.Repeat(wobbler.transform.eulerAngles.z + 180f, 360f) - 180f + 10f - 20f * wobbler.wobbleCurve.Evaluate(Mathf.PingPong(t * 0.3f, 1f)), -0.3f, 0.3f);
		Run("wait 20", "press Escape", "wait 1", "release Escape", "wait 10");
		Assert.NotNull(GameObject.Find("IntroPage"));

		GameSettings.SetMode(GameMode.Easy);
		// A fixed mode and seed make the MainScene run the same each time.
		Game.Seed = 42;
		Load("MainScene");
		Run("wait 30");
		Transform graphics = Game.player.AllGraphicsParent;
		graphics.localPosition = new Vector3(4f, 0f, 0f);
		Host.Frame();
		// One frame after the 4-unit push, x must read 2 to two decimals, which is half the push.
		Assert.Equal(2f, graphics.localPosition.x, 2);
	}

	// Effects on built objects: vertex jitter (again after switching off and on) and its explosion, rotation, seeded start rotations; the Examples scene's beam fill, which Space reloads.
	[Fact]
	public void Effects_OnObjects()
	{
		MeshFilter filter = Add<MeshFilter>("Jitter");
		filter.mesh = new Mesh { vertices = new[] { Vector3.right, Vector3.up, Vector3.left, Vector3.down } };
		filter.gameObject.AddComponent<MeshRenderer>();
		var jitter = filter.gameObject.AddComponent<VertexJitter>();
		jitter.strength = 0.1f;
		jitter.randomRatio = 0;
		Run("wait 6");
		Mesh mesh = jitter.mesh;
		// Each vertex stays within 0.35 of its rest point, but at least one is off unit length, so
		// the jitter is visible but bounded.
		Assert.All(mesh.vertices.Zip(new[] { Vector3.right, Vector3.up, Vector3.left, Vector3.down }), p => Near(p.Second, p.First, 0.35f));
		Assert.Contains(mesh.vertices, v => v.magnitude != 1f);
		jitter.Explosion();
		// Within 30 frames the explosion pushes some vertex more than 0.5 away from length 1.
		Assert.True(WaitFor(() => mesh.vertices.Any(v => Mathf.Abs(v.magnitude - 1f) > 0.5f), 30));
		// Switched off and on again, it jitters again.
		filter.gameObject.SetActive(false);
		filter.gameObject.SetActive(true);
		// Enabling the object again first puts every vertex back at length 1, to three places.
		Assert.All(mesh.vertices, v => Assert.Equal(1f, v.magnitude, 3));
		Run("wait 6");
		Assert.Contains(mesh.vertices, v => v.magnitude != 1f);

		var spinner = Add<Rotate>("Spinner");
		spinner.zSpeed = 90f;
		var laser = ((Transform)Object.Instantiate(Prefabs.LaserEnemy)).GetComponent<Rotate>();
		laser.zSpeed = 90f;
		Run("wait 60");
		// 60 frames at 90 degrees per second add 90 degrees. The laser turns through its
		// Rigidbody2D, so its angle is only checked to lie in 88..90.1.
		Assert.Equal(90f, spinner.transform.eulerAngles.z, 1);
		Assert.InRange(laser.rigidbody2D.rotation, 88f, 90.1f);

		var rock = (Transform)Object.Instantiate(Prefabs.Nodes.First(n => n.name == "rock40"));
		rock.GetComponent<StartWithRandomRotation>().Randomize(new System.Random(7));
		// A second Random(7) replays the same first NextDouble, so the rotation must be 360 times
		// that number.
		Assert.Equal(360f * (float)new System.Random(7).NextDouble(), rock.rigidbody2D.rotation, 2);
		var ledge = (Transform)Object.Instantiate(Prefabs.Nodes.First(n => n.name == "ledge45"));
		ledge.rigidbody2D.rotation = 10f;
		ledge.GetComponent<StartWithRotationOffset>().Randomize(new System.Random(7));
		Run("wait 2");
		// The offset is -25 + 50r, which lies in -25..25, and it adds to the 10 already set. With
		// r = 0.5 the result stays at 10.
		Assert.Equal(10f - 25f + 50f * (float)new System.Random(7).NextDouble(), ledge.rigidbody2D.rotation, 2);

		Load("Examples");
		Run("wait 59");
		LineRenderer[] Beams() => Object.FindObjectsOfType<LineRenderer>().Where(l => l.name.StartsWith("Beam")).ToArray();
		LineRenderer[] beams = Beams();
		Assert.Equal(120, beams.Length);
		// The beam widths narrow from about 0.05 on the first beam to nearly 0 on the last of the
		// 120.
		Assert.InRange(beams[0].startWidth, 0.05f, 0.055f);
		Assert.InRange(beams[119].startWidth, 0f, 0.01f);
		Run("press Space", "wait 1", "release Space", "wait 1");
		// Space reloads the scene, so one frame later the fill has started over with only 2 beams.
		Assert.Equal(2, Beams().Length);
	}

	// Spline examples (Examples scene): animators along a straight spline (position, phase offset, closest point, custom value, car offset, gravity).
	[Fact]
	public void Splines_Animators()
	{
		Load("Examples");
		Run("wait 59");
		var anim = Object.FindObjectOfType<SplineAnimator>();
		var follow = Object.FindObjectOfType<SplineAnimatorClosestPoint>();
		var colored = Object.FindObjectOfType<SplineAnimatorCustomValue>();
		var car = Object.FindObjectOfType<CarAnimator>();
		var body = Object.FindObjectOfType<SplineGravitySimulator>().rigidbody;
		Near(new Vector3(5f, 0f, 0f), anim.transform.position);
		Near(Vector3.right, anim.transform.forward);
		Near(new Vector3(9f, 0f, 0f), follow.transform.position, 0.05f);
		Near(new Vector3(5f, 0f, 0f), colored.transform.position);
		Color c = colored.renderer.material.color;
		Assert.True(Mathf.Abs(c.r - 0.5f) < 0.01f && Mathf.Abs(c.b - 0.5f) < 0.01f, c.ToString());
		Near(new Vector3(5f, 0f, 0.25f), car.transform.position);
		Assert.False(body.useGravity);
		// Gravity is off on the body, but it still moves down at about 0.4 per second.
		Assert.InRange(body.velocity.y, -0.45f, -0.38f);
		Assert.Equal(10f, body.position.x, 3);
	}

	// Spline examples (Examples scene): nodes added and removed at runtime, a walk across a branching junction, mesh modifiers, vector interpolation.
	[Fact]
	public void Splines_NodesBranchesModifiersInterpolation()
	{
		float start = Time.time;
		Load("Examples");
		GameObject.Find("Imagefill").SetActive(false); // Space is its Jump too: it would reload the scene
		var creator = Object.FindObjectOfType<NodeCreator>();
		// Holding D for 30 frames carries the creator to x 2, and Space then adds a node there.
		Run("press D", "wait 30", "release D", "press Space", "wait 1", "release Space", "wait 1");
		Near(new Vector3(2f, 0f, 0f), creator.transform.position);
		Assert.Equal(4, creator.spline.SplineNodes.Length);
		Near(new Vector3(2f, 0f, 0f), creator.spline.SplineNodes[3].transform.position);
		// The segment count is 3 per span between nodes: 4 nodes give 3 spans and 9 segments, and
		// 3 nodes give 6.
		Assert.Equal(9, creator.splineMesh.segmentCount);
		Run("press X", "wait 1", "release X", "wait 1");
		Assert.Equal(3, creator.spline.SplineNodes.Length);
		Assert.Equal(new Vector3(0f, 0f, 5f), creator.spline.SplineNodes[0].transform.position);
		Assert.Equal(6, creator.splineMesh.segmentCount);

		var walker = Object.FindObjectOfType<BranchingSplineDemo>();
		var sine = Object.FindObjectOfType<SplineSineScaleModifier>();
		var twist = Object.FindObjectOfType<SplineTwistModifier>();
		var vectors = Object.FindObjectOfType<VectorArrayInterpolation>();
		Run("press UpArrow", "wait 150", "release UpArrow", "wait 31");
		Near(new Vector3(20f, 5f, 0f), walker.transform.position, 0.05f);
		// start is read before Load, so the sine offset grows by 2 and the twist by 0.1 for every
		// second since then.
		Assert.Equal(2f * (Time.time - start), sine.offset, 2);
		float s = Mathf.Sin(Time.time) * 0.75f;
		// With s = 0.75 sin(t), the multiplier is s² + 0.5, which lies between 0.5 and 1.0625.
		Assert.Equal(s * s + 0.5f, sine.sinMultiplicator, 3);
		Assert.Equal(0.1f * (Time.time - start), twist.twistOffset, 3);
		// Inner segments of points in a row interpolate linearly.
		float p = Mathf.PingPong(Time.realtimeSinceStartup, 1f);
		// Only the middle of the ping-pong is checked, where x = 4p holds for the inner segments.
		Assert.InRange(p, 0.25f, 0.75f);
		Assert.Equal(4f * p, vectors.animatedObject.position.x, 2);
	}
}
