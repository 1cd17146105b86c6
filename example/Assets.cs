// The game's assets as the host registers them: blank placeholders (no art, silent clips) under the
// names the scripts load with Resources.Load, the prefabs the scenes hand to the scripts, and the
// course: terrain packets Terrain{path}{i}, level packets Level{n} and eLevel{n}, cave packets.
using System.Collections.Generic;
using EZObjectPools;
using UnityEngine;

/// <summary>
/// Builds each asset in code and registers most of them with Player.RegisterAsset. The prefabs kept
/// in the static fields below are not registered by name; GamePlayScene hands them to its scripts
/// instead. Register must run before GamePlayScene.Build, because Build reads gem, tree, rock,
/// bones, cave, letter, scoreMark and icicle, and its pieces take terrainMaterials, and all of
/// these are null until Register runs.
/// </summary>
public static class Assets
{
    // Every clip SfxModule loads, and the scene's own.
    const string Clips = "HammerHitSpikes appearance1 avalanche avalancheStart axeHitsStone babyCry babyCryLong babyHammerHitStone bodyHitIce2 " +
        "bodyHitIceDog bodyHitSpikes2 bodyHitStone bodyHitStoneDog bootsHitStone2 bullHitIce bullHitStone bullMoo bullMoooo buttonDown buttonUp " +
        "catCry2 catOugh cavemanHoller chainHitIce charOugh click clownHammer clownHammerHitStone2 clownHit clownLaugh cryManLong dogFalling " +
        "dogOugh dogPanting eagleHitAndCry eagleHitBody feetsHitIce2 feetsHitStone flame1 gameStart gemCollected gemCollected2 ghostHammerStone " +
        "ghostLanding1 ghostLanding2 ghostLongCry ghostOugh hammerFiu hammermanChanIce hammermanChanStone hammermanOugh hammermanScream hitGift " +
        "hitIce hitIce2 hitIceBaby hitIceHammer hitIcicleHammer hitStone iceBreaks3 iceBreaks4 iceHitWood icicleDestroy interfaceBlink intoCave " +
        "letterTaken manUgh monsterCry musicIcicle oldManHoller oldWomanLaughCry oldWomanOugh oldWomanStone oldmanCry pawsHitIce2 pawsHitStone " +
        "penguinCry penguinOugh pickGem pigIce pigOugh pigScream pigStone presidentHm1 presidentHm2 presidentScream revealCharacter rickOugh " +
        "rickScream sausageHitStone scream0 screamVolcano shoesHitIce shoesHitStone skeletonCry skeletonIce skeletonLegIce skeletonLegStone " +
        "skeletonOugh skeletonStone spacemanHammerIce spacemanOugh spacemanScream spacemanStone stoneHitStone stonesFall0 stonesFall1 " +
        "stonesFall2 won woodHitIce2 woodHitStone music breathe";

    // The course, a packet a line: one token a piece, its type (N normal, W snow, I ice, S stone,
    // D danger, X spikes, V volcano, A avalanche) then what stands on it (g gem, e eagle, c cave,
    // b breaking ice, s start flag, f finish flag).
    static readonly string[][] Paths =
    {
        new[] { "N Wg I Ng S W N Wg", "W Ng S I Wg N W N", "Ng W I S Wg N I W" },
        new[] { "N D Wg Ib N W Ng N", "W Ne Ng S D N Wg I", "Ng Ib W D We N W N" },
        new[] { "N Nc Wg X N W Ng N", "W V Ng X We N Wg N", "Nc W Ig V N Ng W N" },
        new[] { "N A Wg X V N Ng N", "W Ne A Ng Ib N Wg N", "Ng D W A Nc N W N" },
    };

    /// <summary>
    /// Indexed by TerrainType value, and every piece made by Piece shares this one array.
    /// </summary>
    public static Material[] terrainMaterials;
    public static GameObject gem, tree, rock, bones, cave, letter, scoreMark, icicle;
    /// <summary>
    /// Filled by Register with one colour per CharModel prefab; no other member of this class reads
    /// it.
    /// </summary>
    static readonly Color[] characterColors = new Color[19];

    public static void Register()
    {
        // Clips are registered before any packet is built, which matters because Volcano loads
        // flame1 by name while Register builds the course further down. Each clip is 22050 samples
        // of one channel at 44100 Hz, which is half a second, and is not streamed.
        foreach (string name in Clips.Split(' '))
            Player.RegisterAsset(name, AudioClip.Create(name, 22050, 1, 44100, false));

        // Eight materials, one for each letter in Types. Index i is named after (TerrainType)i,
        // and its blue channel falls by 0.1 a step, from 1 at index 0 to 0.3 at index 7.
        terrainMaterials = new Material[8];
        for (int i = 0; i < terrainMaterials.Length; i++)
            terrainMaterials[i] = new Material { name = ((TerrainType)i).ToString(), color = new Color(0.9f, 0.9f, 1 - i * 0.1f) };

        for (int i = 0; i < 19; i++)
        {
            // The channels cycle with periods 3, 4 and 5, so no colour repeats before index 60 and
            // all 19 are distinct. For i = 5: red 0.3 + 2 * 0.3 = 0.9, green 0.2 + 1 * 0.2 = 0.4,
            // blue 0.9 - 0 * 0.15 = 0.9.
            characterColors[i] = new Color(0.3f + i % 3 * 0.3f, 0.2f + i % 4 * 0.2f, 0.9f - i % 5 * 0.15f);
            Player.RegisterAsset("CharModel" + i, CharacterModelPrefab("CharModel" + i, characterColors[i]));
        }

        // The gem is both registered under Gem and kept in gem for the TerrainManagers.
        gem = GemPrefab();
        Player.RegisterAsset("Gem", gem);
        foreach (string name in new[] { "IceSpike", "IceDoubleSpike", "IceRock", "BrokenIcicle" })
            Player.RegisterAsset(name, Decoration(name));
        Player.RegisterAsset("DangerTable", Mesh("DangerTable"));
        Player.RegisterAsset("AvalancheTable", Mesh("AvalancheTable"));
        Player.RegisterAsset("StartFlag", FlagPrefab("StartFlag", false));
        Player.RegisterAsset("FinishFlag", FlagPrefab("FinishFlag", true));

        tree = Decoration("Tree");
        rock = Mesh("Rock");
        bones = Decoration("Bones");
        cave = CavePrefab();
        letter = LetterPrefab();
        scoreMark = ScoreMarkPrefab();
        icicle = IciclePrefab();

        for (int path = 0; path < Paths.Length; path++)
            for (int i = 0; i < Paths[path].Length; i++)
                Player.RegisterAsset("Terrain" + path + i, Packet("Terrain" + path + i, Paths[path][i]));
        // One pair per level, from 1 to GlobalManager.maxLevel inclusive; none are made if
        // maxLevel is below 1.
        for (int n = 1; n <= GlobalManager.maxLevel; n++)
        {
            // Each W becomes W N, so level 2 reads Ns W N W N Wg Nf. That is a start piece, n
            // snow-and-normal pairs, a snow piece with a gem and a finish piece: 2n + 3 pieces in
            // all.
            Player.RegisterAsset("Level" + n, Packet("Level" + n, "Ns " + new string('W', n).Replace("W", "W N ") + "Wg Nf"));
            // The e variant is only the start and finish pieces, two Normal pieces one after the
            // other.
            Player.RegisterAsset("eLevel" + n, Packet("eLevel" + n, "Ns Nf"));
        }
    }

    static GameObject Mesh(string name)
    {
        // A bare mesh object with a material of its own; Rock, DangerTable and AvalancheTable are
        // built this way.
        GameObject go = Player.Prefab(name);
        go.AddComponent<MeshFilter>();
        go.AddComponent<MeshRenderer>().material = new Material();
        return go;
    }

    // A decoration the scripts turn by its first grandchild and shake with its animator.
    static GameObject Decoration(string name)
    {
        GameObject go = Player.Prefab(name);
        go.AddComponent<Animator>();
        Make.Mesh("Mesh", Make.Object("Pivot", go.transform).transform, Color.white);
        return go;
    }

    static GameObject CharacterModelPrefab(string name, Color color)
    {
        GameObject go = Player.Prefab(name);
        go.AddComponent<Animator>();
        var model = go.AddComponent<CharacterModel>();
        Make.Mesh("Body", go.transform, color);
        // The arms sit 0.15 either side of centre at height 0.4, and the handle sits at the same
        // height. Each part is stored on the CharacterModel as soon as it is made.
        model.armLeft = Make.Object("ArmLeft", go.transform, new Vector3(-0.15f, 0.4f, 0));
        Make.Mesh("Hand", model.armLeft.transform, color);
        model.armRight = Make.Object("ArmRight", go.transform, new Vector3(0.15f, 0.4f, 0));
        Make.Mesh("Hand", model.armRight.transform, color);
        model.handle = Make.Object("Handle", go.transform, new Vector3(0, 0.4f, 0));
        // The handle's mesh starts with its renderer off, so the handle is built but not drawn.
        Make.Mesh("HandleMesh", Make.Object("Stick", model.handle.transform).transform, color).GetComponent<MeshRenderer>().enabled = false;
        // Tip is a child of Handle, so it moves with the handle.
        model.handle.AddComponent<Handle>().tip = Make.Object("Tip", model.handle.transform).transform;
        model.axe = Make.Mesh("Axe", go.transform, color);
        return go;
    }

    static GameObject GemPrefab()
    {
        GameObject go = Player.Prefab("Gem");
        go.AddComponent<Gem>();
        // A kinematic body lets the trigger report contacts without physics moving the gem.
        var rb = go.AddComponent<Rigidbody2D>();
        rb.isKinematic = true;
        rb.mass = 0.2f;
        var c = go.AddComponent<CircleCollider2D>();
        c.radius = 0.3f;
        c.isTrigger = true;
        Make.Mesh("GemMesh", go.transform, new Color(0.3f, 0.9f, 1));
        GameObject sparkle = Make.Particles("Sparkle", go.transform, 1);
        Make.Particles("Stars", sparkle.transform, 1);
        return go;
    }

    static GameObject FlagPrefab(string name, bool finish)
    {
        GameObject go = Player.Prefab(name);
        if (finish) go.AddComponent<FinishFlag>();
        Make.Mesh("Pole", go.transform, Color.white);
        Make.Object("Number", go.transform, new Vector3(0, 1, 0)).AddComponent<TextMesh>();
        return go;
    }

    static GameObject CavePrefab()
    {
        GameObject go = Player.Prefab("Cave");
        go.AddComponent<Cave>();
        go.AddComponent<Animator>();
        go.AddComponent<MeshFilter>();
        go.AddComponent<MeshRenderer>().material = new Material();
        // The entrance box is 1.2 high and centred 0.6 up, so it spans from the cave's origin to
        // 1.2 above it, on the caveEntrance layer.
        GameObject entrance = Make.Object("CaveEntrance", go.transform, new Vector3(0, 0.6f, 0));
        entrance.layer = LayerMask.NameToLayer("caveEntrance");
        entrance.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 1.2f);
        return go;
    }

    static GameObject LetterPrefab()
    {
        GameObject go = Player.Prefab("Letter");
        var l = go.AddComponent<Letter>();
        var c = go.AddComponent<CircleCollider2D>();
        c.radius = 0.4f;
        c.isTrigger = true;
        Make.Mesh("LetterMesh", go.transform, Color.white).AddComponent<TextMesh>();
        Make.Object("LetterAnimation", go.transform).AddComponent<Animator>();
        // Two Glow systems. A stopAction of None keeps each glow object, and the Stars below, in
        // place when its system stops, rather than disabling or destroying it.
        for (int i = 0; i < 2; i++)
        {
            GameObject glow = Make.Particles("Glow", go.transform, 0.5f);
            glow.GetComponent<ParticleSystem>().stopAction = ParticleSystemStopAction.None;
            glow.SetActive(true);
        }
        GameObject stars = Make.Particles("Stars", go.transform, 1);
        stars.GetComponent<ParticleSystem>().stopAction = ParticleSystemStopAction.None;
        // The Letter is given only the Stars system; neither glow is assigned to it.
        l.stars = stars.GetComponent<ParticleSystem>();
        return go;
    }

    static GameObject ScoreMarkPrefab()
    {
        GameObject go = Player.Prefab("ScoreMark");
        Make.Mesh("Sign", go.transform, Color.white).AddComponent<TextMesh>();
        return go;
    }

    static GameObject IciclePrefab()
    {
        GameObject go = Player.Prefab("Icicle");
        go.AddComponent<Icicle>();
        // Unlike the gem's body, this one is left dynamic, so physics and gravity move the icicle.
        go.AddComponent<Rigidbody2D>();
        var c = go.AddComponent<CircleCollider2D>();
        c.radius = 0.25f;
        c.isTrigger = true;
        Make.Mesh("IcicleMesh", go.transform, Color.white);
        return go;
    }

    // A piece's top edge, from its low end (0, 0) up to (width, rise), read at t from 0 to 1.
    public static Vector3 Surface(TerrainPiece piece, float t)
    {
        // Points 3, 2, 1 and 0 of the collider form the top edge from left to right in the piece's
        // own space, as Piece lays them out. The edge is three straight segments, each covering a
        // third of t.
        Vector2[] p = piece.GetComponent<PolygonCollider2D>().points;
        float s = t * 3;
        // The clamp keeps t = 1 on the last segment. Without it, s = 3 would give i = 3 and read
        // p[-1]; with i = 2 the method returns p[0] = (width, rise).
        int i = System.Math.Min((int)s, 2);
        Vector2 a = p[3 - i], b = p[2 - i];
        // Example: t = 0.5 gives s = 1.5, i = 1, a = (0.3w, 0.2r) and b = (0.7w, 0.9r), so the
        // result is (0.5w, 0.55r). For a 4.5 by 3 piece that is (2.25, 1.65).
        return a + (b - a) * (s - i);
    }

    public static TerrainPiece Piece(Transform parent, string name, TerrainType type, float width, float rise, bool inCave)
    {
        GameObject go = Make.Object(name, parent);
        go.layer = LayerMask.NameToLayer("Terrain");
        var poly = go.AddComponent<PolygonCollider2D>();
        // The top edge runs right to left, then the same edge 4 lower runs left to right, making a
        // slab 4 deep. Surface depends on this order of the first four points.
        poly.points = new[]
        {
            new Vector2(width, rise), new Vector2(width * 0.7f, rise * 0.9f), new Vector2(width * 0.3f, rise * 0.2f), new Vector2(0, 0),
            new Vector2(0, -4), new Vector2(width * 0.3f, rise * 0.2f - 4), new Vector2(width * 0.7f, rise * 0.9f - 4), new Vector2(width, rise - 4),
        };
        go.AddComponent<MeshFilter>();
        go.AddComponent<MeshRenderer>();
        var piece = go.AddComponent<TerrainPiece>();
        piece.collider = poly;
        piece.type = type;
        piece.materials = terrainMaterials;
        piece.cave = inCave;
        return piece;
    }

    // A run of pieces from a line of the course; each piece starts where the last one ends.
    public static GameObject Packet(string name, string spec)
    {
        GameObject packet = Player.Prefab(name);
        Fill(packet.transform, spec, false);
        return packet;
    }

    public static void Fill(Transform packet, string spec, bool inCave)
    {
        var at = Vector3.zero;
        int n = 0;
        foreach (string token in spec.Split(' '))
        {
            // The first letter must be one of the eight keys of Types. Any other letter throws
            // KeyNotFoundException, and an empty token from a doubled space throws on token[0].
            TerrainType type = Types[token[0]];
            // Stone is 1.5 by 1, Volcano 2 by 1.5, Spikes 3 by 1.5, and every other type 4.5 by 3.
            float width = type == TerrainType.Stone ? 1.5f : type == TerrainType.Volcano ? 2 : type == TerrainType.Spikes ? 3 : 4.5f;
            float rise = type == TerrainType.Stone ? 1 : type == TerrainType.Volcano || type == TerrainType.Spikes ? 1.5f : 3;
            // In a cave packet the first piece, whatever its type, becomes a flat floor 8 wide and
            // 0.5 high.
            if (inCave && n == 0)
            {
                width = 8;
                rise = 0.5f;
            }
            // Each name joins the type name and the piece's index, as in Normal0 or Snow1. Since n
            // counts every piece, names within a packet never clash.
            TerrainPiece piece = Piece(packet, type + "" + n++, type, width, rise, inCave);
            piece.transform.localPosition = at;
            // For the spec N Wg I, Normal goes at (0, 0), Snow at (4.5, 3) and Ice at (9, 6), and
            // the run ends at (13.5, 9).
            at += new Vector3(width, rise, 0);
            // Volcano and avalanche props come from the type alone and are built before the
            // token's feature letters are read.
            if (type == TerrainType.Volcano) Volcano(piece);
            if (type == TerrainType.Avalanche) Avalanche(piece);
            // Letters other than g, c, s, f, e and b fall through the switch and are ignored.
            foreach (char feature in token.Substring(1))
            {
                switch (feature)
                {
                    // Each place object carries only its marker component. The gem sits 0.2 above
                    // the middle of the edge, the cave 85% along, the start 15% along and the
                    // finish at the middle.
                    case 'g': Make.Object("GemPlace", piece.transform, Surface(piece, 0.5f) + Vector3.up * 0.2f).AddComponent<Gem>(); break;
                    case 'c': Make.Object("CavePlace", piece.transform, Surface(piece, 0.85f)).AddComponent<Cave>(); break;
                    case 's': Make.Object("StartPlace", piece.transform, Surface(piece, 0.15f)).AddComponent<StartFlag>(); break;
                    case 'f': Make.Object("FinishPlace", piece.transform, Surface(piece, 0.5f)).AddComponent<FinishFlag>(); break;
                    case 'e': Eagle(piece); break;
                    case 'b': BreakingIce(piece); break;
                }
            }
        }
    }

    static readonly Dictionary<char, TerrainType> Types = new Dictionary<char, TerrainType>
    {
        { 'N', TerrainType.Normal }, { 'S', TerrainType.Stone }, { 'I', TerrainType.Ice }, { 'W', TerrainType.Snow },
        { 'D', TerrainType.Danger }, { 'X', TerrainType.Spikes }, { 'V', TerrainType.Volcano }, { 'A', TerrainType.Avalanche },
    };

    static void Eagle(TerrainPiece piece)
    {
        GameObject go = Make.Mesh("Eagle", piece.transform, Color.white);
        // The eagle sits 0.6 above the surface, 60% along it. Its solid circle has radius 0.35,
        // and the trigger of radius 1.3 covers a wider area around it.
        go.transform.localPosition = Surface(piece, 0.6f) + Vector3.up * 0.6f;
        go.layer = LayerMask.NameToLayer("eagle");
        go.AddComponent<Eagle>();
        Animator animator = go.AddComponent<Animator>();
        animator.AddEvent("attack", 0.6f, "Attack");
        animator.AddEvent("kill", 0.3f, "Fly");
        go.AddComponent<CircleCollider2D>().radius = 0.35f;
        var sight = go.AddComponent<CircleCollider2D>();
        sight.radius = 1.3f;
        sight.isTrigger = true;
    }

    static void BreakingIce(TerrainPiece piece)
    {
        // Both 0.35 and 0.65 fall inside the middle third, so the ice always lies along one
        // straight segment. For a 4.5 by 3 piece, a = (1.44, 0.705) and b = (3.06, 2.595), so the
        // box is about 2.49 long and turned about 49 degrees to match the slope.
        Vector3 a = Surface(piece, 0.35f), b = Surface(piece, 0.65f);
        GameObject go = Make.Object("BreakingIce", piece.transform, (a + b) / 2);
        go.transform.localEulerAngles = new Vector3(0, 0, Mathf.Atan2(b.y - a.y, b.x - a.x) * 180 / Mathf.PI);
        go.layer = LayerMask.NameToLayer("Terrain");
        go.AddComponent<BreakingIce>();
        go.AddComponent<Animator>();
        go.AddComponent<BoxCollider2D>().size = new Vector2(Vector3.Distance(a, b), 0.3f);
        for (int i = 0; i < 3; i++)
        {
            GameObject chunk = Make.Mesh("Chunk", go.transform, Color.white);
            // The chunks sit at x = -0.4, 0 and 0.4 along the rotated box; each is kinematic, so
            // gravity does not move it.
            chunk.transform.localPosition = new Vector3(i * 0.4f - 0.4f, 0, 0);
            chunk.AddComponent<Rigidbody2D>().isKinematic = true;
        }
    }

    static void Volcano(TerrainPiece piece)
    {
        GameObject go = Make.Mesh("Volcano", piece.transform, Color.white);
        // The volcano stands at the middle of the surface. Its fire sits 1 above it on the volcano
        // layer, with a trigger of radius 1.2, and the Volcano component is given the fire system.
        go.transform.localPosition = Surface(piece, 0.5f);
        var volcano = go.AddComponent<Volcano>();
        volcano.ejectionDelay = 4;
        go.AddComponent<Animator>().AddEvent("ejection", 0.3f, "EjectionStart");
        go.AddComponent<AudioSource>().clip = (AudioClip)Resources.Load("flame1");
        Make.Object("Crater", go.transform);
        GameObject fire = Make.Particles("Fire", go.transform, 2);
        fire.transform.localPosition = new Vector3(0, 1, 0);
        fire.layer = LayerMask.NameToLayer("volcano");
        Make.Particles("Embers", fire.transform, 2).SetActive(true);
        var c = fire.AddComponent<CircleCollider2D>();
        c.radius = 1.2f;
        c.isTrigger = true;
        volcano.fire = fire.GetComponent<ParticleSystem>();
    }

    static void Avalanche(TerrainPiece piece)
    {
        GameObject go = Make.Mesh("Avalanche", piece.transform, Color.white);
        // The avalanche is placed 0.5 beyond and 4 above the piece's top end, which for a 4.5 by 3
        // piece is (5, 7) in the piece's space.
        go.transform.localPosition = Surface(piece, 1) + new Vector3(0.5f, 4, 0);
        go.layer = LayerMask.NameToLayer("avalanche");
        go.AddComponent<Avalanche>();
        go.AddComponent<Rigidbody2D>().isKinematic = true;
        go.AddComponent<CircleCollider2D>().radius = 0.6f;
        Make.Particles("Snow", go.transform, 3);
        // The avalanche starts inactive, and the piece's AvalancheTerrain keeps the reference to
        // it.
        go.SetActive(false);
        piece.gameObject.AddComponent<AvalancheTerrain>().avalanche = go;
    }
}
