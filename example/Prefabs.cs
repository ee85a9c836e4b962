/*
 * Builds, once and through Host.Build, the prefab objects that scenes and Resources.Load reach
 * later: audio and music managers, tinted backgrounds registered under backgrounds/ paths, the
 * Nodes pool of rocks, ledges and a unique node, and the hazards and parts the game library
 * spawns. Make supplies small builders that create a GameObject, parent it and add the components
 * a part needs, and Prefabs composes them. The results live in static fields that Scenes reads
 * when it fills pools and wires scene objects, so Build must have run before those scenes are
 * built, or the fields are still null.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Example;

// Small builders for scene objects and prefab parts.
static class Make
{
    /// <summary>
    /// Parents with worldPositionStays false, so the new object keeps its default local transform
    /// instead of being adjusted to hold a world pose; a null parent leaves it at the root.
    /// </summary>
    public static GameObject Go(string name, Transform parent = null, bool active = true)
    {
        var g = new GameObject(name);
        if (parent != null) g.transform.SetParent(parent, false);
        g.SetActive(active);
        return g;
    }

    /// <summary>
    /// Position is local to the parent and z defaults to 0, so At("X", p, 3, 1) sits at (3, 1, 0)
    /// relative to p.
    /// </summary>
    public static Transform At(string name, Transform parent, float x, float y, float z = 0f)
    {
        Transform t = Go(name, parent).transform;
        t.localPosition = new Vector3(x, y, z);
        return t;
    }

    /// <summary>
    /// Every UI part gets a RectTransform here; Img relies on this when it casts g.transform to
    /// RectTransform.
    /// </summary>
    public static GameObject Ui(string name, Transform parent = null, bool active = true)
    {
        GameObject g = Go(name, parent, active);
        g.AddComponent<RectTransform>();
        return g;
    }

    // A Text; a SweetText when the text is a localization key.
    public static Text Label(string name, Transform parent, string text = "", bool key = false)
    {
        GameObject g = Ui(name, parent);
        // With key true the text lands on a SweetText, which is how Button's labels, always
        // created with key true, carry keys rather than shown strings.
        Text t = key ? g.AddComponent<SweetText>() : g.AddComponent<Text>();
        t.text = text;
        return t;
    }

    /// <summary>
    /// A null key builds no label and KeyCode.None adds no OnButton, so Button("ScrollLeft", p, f,
    /// null, KeyCode.LeftArrow) has a hotkey but no text; click becomes an onClick listener.
    /// </summary>
    public static GameObject Button(string name, Transform parent, UnityAction click, string key = null, KeyCode hotkey = KeyCode.None)
    {
        GameObject g = Ui(name, parent);
        g.AddComponent<Image>();
        g.AddComponent<Button>().onClick.AddListener(click);
        // The label child is named after the button with Label appended, for example StartLabel.
        if (key != null) Label(name + "Label", g.transform, key, true);
        if (hotkey != KeyCode.None) g.AddComponent<OnButton>().Key = hotkey;
        return g;
    }

    public static T Mesh<T>(string name, Transform parent) where T : Renderer
    {
        GameObject g = Go(name, parent);
        // A SkinnedMeshRenderer holds its own mesh, so only other renderer types get a sibling
        // MeshFilter, which callers fetch with GetComponent.
        if (typeof(T) != typeof(SkinnedMeshRenderer)) g.AddComponent<MeshFilter>();
        return g.AddComponent<T>();
    }

    public static RectTransform Img(string name, Transform parent, bool active = true)
    {
        GameObject g = Ui(name, parent, active);
        g.AddComponent<Image>();
        return (RectTransform)g.transform;
    }

    public static AudioClip Clip(string name, float length = 1f)
    {
        // Only a name and a length in seconds are set: effects get 0.5, music and ambience longer
        // lengths.
        return new AudioClip { name = name, length = length };
    }
}

// The prefabs (assets) the scenes and Resources.Load use, made once.
public static class Prefabs
{
    /// <summary>
    /// All of these stay null until Build has run.
    /// </summary>
    public static GameObject Chartboost, DeathPiece, Boulder, LaserLine, Beam;
    public static Transform BoundCircle, TimeCapsule, LaserEnemy;
    public static Transform[] DangerAreas, Nodes;
    /// <summary>
    /// Created when the class initialises rather than in Build, so it exists even before Build
    /// runs; MainMenu hands it to MenuStateMachine.BasePlayerShading.
    /// </summary>
    public static Texture2D BaseShading = new Texture2D { name = "BasePlayerShading" };

    public static void Register()
    {
        // Build is passed to the host rather than called here.
        Host.Build(Build);
    }

    static void Build()
    {
        Chartboost = Host.NewPrefab("Chartboost");

        // Clips named as the code plays them.
        var effects = new List<string> { "Menu Access Denied", "Menu Swipe Left", "Menu Swipe Right", "Menu Back", "Menu Click Accept", "Flow", "Death", "no_more_jumps1", "no_more_jumps2" };
        // One loop from 1 to 6 caps each family: Jump 1..6, Land 1..5, Land softish 1..4 and
        // pickup_1..3, 18 names on top of the 9 listed, 27 clips in all, interleaved in loop
        // order.
        for (int i = 1; i <= 6; i++)
        {
            effects.Add("Jump " + i);
            if (i <= 5) effects.Add("Land " + i);
            if (i <= 4) effects.Add("Land softish " + i);
            if (i <= 3) effects.Add("pickup_" + i);
        }
        GameObject audio = Host.NewPrefab("AudioManager");
        var am = audio.AddComponent<AudioManager>();
        am.NonLoopingClips = effects.ConvertAll(n => Make.Clip(n, 0.5f)).ToArray();
        am.LoopingClips = new[] { Make.Clip("DeathPoolloop", 8f) };
        // The AudioSource sits on a child named Source, not on the manager object.
        Make.Go("Source", audio.transform).AddComponent<AudioSource>();
        Host.RegisterPrefab("AudioManager", audio);

        GameObject music = Host.NewPrefab("MusicManagerPlus");
        var mm = music.AddComponent<MusicManagerPlus>();
        mm.MainClip = Make.Clip("Main Theme", 240f);
        mm.MenuClip = Make.Clip("Menu Theme", 90f);
        string[] parts = { "Calm", "Rising", "Drive", "Peak", "Final" };
        mm.MusicIntensities = new MusicIntensity[parts.Length];
        // Five back-to-back 40-second bands: Calm 0 to 40, Rising 40 to 80, up to Final 160 to
        // 200, which ends before the 240-second main clip.
        for (int i = 0; i < parts.Length; i++)
            mm.MusicIntensities[i] = new MusicIntensity { Name = parts[i], StartTime = i * 40f, EndTime = i * 40f + 40f };
        Make.Go("Source", music.transform).AddComponent<AudioSource>();
        Host.RegisterPrefab("MusicManagerPlus", music);

        // One backdrop per GameSettings.BackgroundName.
        var tints = new Dictionary<string, Color> {
            { "Day", new Color(0.55f, 0.75f, 1f) }, { "Dawn", new Color(1f, 0.7f, 0.5f) }, { "Dusk", new Color(0.6f, 0.35f, 0.5f) },
            { "Night", new Color(0.1f, 0.1f, 0.25f) }, { "Doom", new Color(0.5f, 0.05f, 0.05f) }, { "Fever", new Color(0.8f, 0.3f, 0.9f) } };
        // Each tint yields one prefab: Dusk becomes backgrounds/Dusk, with a texture named
        // DuskShading and the tint as its gradient colour.
        foreach (var tint in tints)
        {
            GameObject g = Host.NewPrefab("Background" + tint.Key);
            var bg = g.AddComponent<Background>();
            bg.Shading = new Texture2D { name = tint.Key + "Shading" };
            bg.BGGradientColor = tint.Value;
            Host.RegisterPrefab("backgrounds/" + tint.Key, g);
        }

        // The Nodes pool: the first scalable rock, round rocks of fixed sizes, a rare one, a
        // linked one, two spline ledges and a unique node.
        var nodes = new List<Transform> { Rock("rockScalable", 10f).transform };
        // nodes[0] is the scalable rock; its range 10 to 110 starts at the size Rock gave it.
        Node scalable = nodes[0].GetComponent<Node>();
        scalable.scalable = true;
        scalable.minScalableSize = 10f;
        scalable.maxScalableSize = 110f;
        // Five fixed rocks named by radius, rock15 to rock90; Round scales each to that size.
        foreach (int size in new[] { 15, 25, 40, 60, 90 })
            nodes.Add(Rock("rock" + size, size).transform);
        // crystal32 differs from the plain rocks only by isRare.
        Node crystal = Rock("crystal32", 32f);
        crystal.isRare = true;
        nodes.Add(crystal.transform);
        Node pylon = Rock("pylon75", 75f);
        // The pylon's LinkedNode draws with a LineRenderer on a child named Link.
        var link = pylon.gameObject.AddComponent<LinkedNode>();
        link.LinkType = SquareLinkType.Up;
        link.Line = Make.Go("Link", pylon.transform).AddComponent<LineRenderer>();
        nodes.Add(pylon.transform);
        nodes.Add(Ledge("ledge45", 45f, 12f));
        nodes.Add(Ledge("ledge70", 70f, 16f));
        // The house goes through Round, not Rock, so unlike the rocks it gets no FallingNode and
        // no random start rotation.
        Node house = Round(Host.NewPrefab("Sidehouse"), 22f);
        house.isUnique = true;
        house.UniqueIdentifier = UniqueNodeID.Sidehouse;
        nodes.Add(house.transform);
        // Eleven entries in this order; MainScene stores each in the Nodes pool under its object
        // name.
        Nodes = nodes.ToArray();

        // The Objects pool and what the library spawns.
        TimeCapsule = Host.NewPrefab("TimeCapsule").transform;
        TimeCapsule.gameObject.AddComponent<TimeCapsule>();
        TimeCapsule.localScale = Vector3.one * 3f;
        DeathPiece = Host.NewPrefab("DeathPiece");
        DeathPiece.AddComponent<Rigidbody2D>();
        BoundCircle = Host.NewPrefab("BoundCircle").transform;
        // Order matters: DangerAreas[1], NodeRing, is the one given a NodeRingObject, and
        // GameLibrary receives this same array.
        DangerAreas = new[] { Danger("DangerArea").transform, Danger("NodeRing").transform, Danger("DangerAreaWide").transform };
        DangerAreas[1].gameObject.AddComponent<NodeRingObject>();
        Boulder = Host.NewPrefab("Boulder");
        Boulder.tag = "Dangerous";
        // The boulder gets a kinematic, gravity-free body before its collider and script; its
        // scale of 24 scales the collider too.
        Body(Boulder);
        Boulder.AddComponent<CircleCollider2D>();
        Boulder.AddComponent<Boulder>();
        Boulder.transform.localScale = Vector3.one * 24f;
        LaserLine = Host.NewPrefab("LaserLine");
        LaserLine.AddComponent<LineRenderer>();
        // Kept as a Transform because MainScene adds it to the Objects pool by transform.
        LaserEnemy = Host.NewPrefab("LaserEnemy").transform;
        Body(LaserEnemy.gameObject);
        LaserEnemy.gameObject.AddComponent<Rotate>();
        LaserEnemy.gameObject.AddComponent<LineRenderer>();

        // The line that Imagefill bursts (Examples).
        Beam = Host.NewPrefab("Beam");
        Beam.AddComponent<LineRenderer>();
    }

    /// <summary>
    /// Shared by NodeBase, Boulder and LaserEnemy: kinematic, with a gravity scale of 0.
    /// </summary>
    static Rigidbody2D Body(GameObject g)
    {
        var body = g.AddComponent<Rigidbody2D>();
        body.isKinematic = true;
        body.gravityScale = 0f;
        return body;
    }

    // A blank placeholder for the rock meshes (missing art): a few vertices for the jitter to move.
    static readonly Mesh RockMesh = new Mesh { name = "Rock", vertices = new[] { Vector3.right, Vector3.up, Vector3.left, Vector3.down, Vector3.back } };

    // A node: kinematic body, a mesh (with the jitter a laser's explosion uses) as its Renderer.
    static Node NodeBase(GameObject g, float size)
    {
        Body(g);
        var n = g.AddComponent<Node>();
        // Size is stored on the Node; Round also turns it into scale, while Ledge passes halfWidth
        // as the size.
        n.Size = size;
        n.Renderer = Make.Mesh<MeshRenderer>("Mesh", g.transform);
        // Every node's MeshFilter points at the one RockMesh object, so a change to its vertices
        // shows on all nodes.
        n.Renderer.GetComponent<MeshFilter>().sharedMesh = RockMesh;
        n.Renderer.gameObject.AddComponent<VertexJitter>();
        return n;
    }

    // A round node of radius size (its collider has radius 1, scaled).
    public static Node Round(GameObject g, float size)
    {
        Node n = NodeBase(g, size);
        g.AddComponent<CircleCollider2D>().radius = 1f;
        // With a radius of 1 and a uniform scale of size, the collider's world radius equals size:
        // rock40 gets 40.
        g.transform.localScale = Vector3.one * size;
        return n;
    }

    static Node Rock(string name, float size)
    {
        // Adds a FallingNode pointed back at its Node, plus a random start rotation; the scalable
        // rock, the fixed rocks, crystal32 and pylon75 all go through here.
        Node n = Round(Host.NewPrefab(name), size);
        n.gameObject.AddComponent<FallingNode>().node = n;
        n.gameObject.AddComponent<StartWithRandomRotation>();
        return n;
    }

    // A box the runner runs around along a closed spline on its outline (clockwise).
    static Transform Ledge(string name, float halfWidth, float halfHeight)
    {
        GameObject g = Host.NewPrefab(name);
        Node n = NodeBase(g, halfWidth);
        // The box size is the full extent, so the half sizes are doubled: ledge45 becomes 90 by
        // 24. The ledge itself is not scaled.
        g.AddComponent<BoxCollider2D>().size = new Vector2(halfWidth * 2f, halfHeight * 2f);
        // A fixed zOffset of 25 stands in for the rocks' random rotation.
        g.AddComponent<StartWithRotationOffset>().zOffset = 25f;
        // The Spline child is created inactive.
        GameObject path = Make.Go("Spline", g.transform, false);
        n.spline = path.AddComponent<Spline>();
        n.spline.autoClose = true;
        // Unit points from top-left rightward, down the right side, along the bottom and up the
        // left, scaled by the half sizes: for ledge70 the first node is at (-70, 16) and the
        // fourth at (70, 0); autoClose joins the last point to the first.
        int[,] outline = { { -1, 1 }, { 0, 1 }, { 1, 1 }, { 1, 0 }, { 1, -1 }, { 0, -1 }, { -1, -1 }, { -1, 0 } };
        for (int i = 0; i < 8; i++)
            Make.At("SplineNode", path.transform, outline[i, 0] * halfWidth, outline[i, 1] * halfHeight).gameObject.AddComponent<SplineNode>();
        return g.transform;
    }

    // A Dangerous trigger area (scaled 70..125 by the Spawner).
    static GameObject Danger(string name)
    {
        GameObject g = Host.NewPrefab(name);
        g.tag = "Dangerous";
        // No radius or scale is set here, only the trigger flag.
        var c = g.AddComponent<CircleCollider2D>();
        c.isTrigger = true;
        return g;
    }
}
