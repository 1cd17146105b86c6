/*
 * Stacks terrain pieces end to end, swaps placeholder children for real prefabs, and adds random
 * decoration, a single letter and score markers at stored score heights. AddTerrainPacket passes
 * each TerrainPiece child to AddTerrainPiece, which appends it to terrainSegments, the list it
 * shares with the ManageTerrain coroutine. Every 0.2 seconds that coroutine activates pieces near
 * the character's body and destroys pieces far below it, removing them from the list. Awake must
 * run before any piece is added because it creates the list. OnEnable starts the coroutine, and
 * OnDisable or GameOver stops it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TerrainManager : MonoBehaviour {

    /// <summary>
    /// Pieces in placement order. The last entry anchors the next piece's position, and
    /// ManageTerrain removes entries as it destroys them.
    /// </summary>
    List<TerrainPiece> terrainSegments;

    public GameObject prefabGem;
    public GameObject prefabTree;
    public GameObject prefabRock;
    public GameObject prefabBones;
    public GameObject prefabCave;
    public GameObject prefabLetter;
    public GameObject prefabScoreMark;

    /// <summary>
    /// Probability from 0 to 1, tested against Random.Range(0f, 1f), that a spikes piece from the
    /// third piece on gets bones.
    /// </summary>
    private float bonesChance = 0.8f;
    public float treeChance;

    /// <summary>
    /// Height a piece must pass before it gets the letter. A value of 0 means no letter this
    /// session.
    /// </summary>
    private float letterPos = 0;

    /// <summary>
    /// Each score marker is placed at most once per manager, on the first piece whose vertical span
    /// contains that score.
    /// </summary>
    private bool placedLast = false;
    private bool placedAverage = false;
    private bool placedBest = false;

    void Awake() {
        terrainSegments = new List<TerrainPiece>();
        //For words
        if (prefabLetter) {
            // Elapsed time since lastWordTime, which is stored as a Windows file time, so a letter
            // is offered at most once per day.
            var stopWatch = System.DateTime.Now - System.DateTime.FromFileTime(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetLong("lastWordTime"));
            if (stopWatch.TotalDays >= 1) {
                if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("levelMode")) {
                    // In level mode, only levels divisible by 3 (for example 3, 6 or 9) get a
                    // letter, placed at an integer height from 30 to 49.
                    if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("level") % 3 == 0)
                        letterPos = Random.Range(30, 50);
                } else {
                    // The integer Random.Range excludes its maximum. The first letter of a word
                    // (letterUnlocked 0) goes at 20 to 99, and later letters go at 100 to 199.
                    letterPos = (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("letterUnlocked") == 0 ? Random.Range(20, 100) : Random.Range(100, 200));
                }
            }
        }
    }

    void OnEnable() {
        // The coroutine is started by name so that StopCoroutine("ManageTerrain") in OnDisable and
        // GameOver can stop it.
        StartCoroutine("ManageTerrain");
    }
    void OnDisable() {
        StopCoroutine("ManageTerrain");
    }

    /// <summary>
    /// Empties a packet into the terrain chain and then destroys the empty packet object.
    /// </summary>
    public void AddTerrainPacket(GameObject packet) {
        // The loop ends only because each child leaves the packet: a piece leaves when
        // AddTerrainPiece moves it onto the previous segment's parent (onto this manager for the
        // first segment), and any other child is moved out here first, since Destroy takes effect
        // only at frame end and would not lower childCount.
        while (packet.transform.childCount > 0) {
            var instTerrain = packet.transform.GetChild(0).GetComponent<TerrainPiece>();
            if (instTerrain != null)
                AddTerrainPiece(instTerrain);
            else {
                var obj = packet.transform.GetChild(0);
                obj.SetParent(transform.parent);
                Destroy(obj.gameObject);
            }
        }
        Destroy(packet);
    }

    /// <summary>
    /// Appends one piece. It aligns the piece to the previous one, joins the two colliders, swaps
    /// placeholders for prefabs, decorates the piece and sets whether it is active. Collider
    /// points[0] is treated as the piece's top end and points[Length / 2 - 1] as its bottom end.
    /// </summary>
    public void AddTerrainPiece(TerrainPiece piece) {
        if (terrainSegments.Count > 0) {
            TerrainPiece lastPiece = terrainSegments[terrainSegments.Count - 1];
            // Moves the new piece so its bottom point lands exactly on the previous piece's
            // points[0].
            piece.transform.position += (Vector3)GetPieceOffset(piece, lastPiece);
            // Every later piece takes the previous piece's parent, so all pieces share the first
            // piece's parent, this manager.
            piece.transform.parent = lastPiece.transform.parent;

            // The middle vertex (index 4 of 8 points) becomes the previous piece's last vertex. It
            // goes from that piece's local space to world space and then into this piece's local
            // space, so the two outlines meet. The array is written back through the property so
            // the collider picks up the change.
            Vector2[] points = piece.collider.points;
            points[Mathf.FloorToInt(points.Length / 2)] = piece.collider.transform.
            InverseTransformPoint(lastPiece.transform.TransformPoint(lastPiece.collider.points[lastPiece.collider.points.Length - 1]));
            piece.collider.points = points;
        } else {
            piece.transform.parent = transform;
        }

        terrainSegments.Add(piece);

        // World-space midpoint between the top and bottom ends. Decoration positions and the score
        // markers' x coordinate are based on it.
        Vector3 middlePoint = piece.transform.TransformPoint((piece.collider.points[0] + piece.collider.points[piece.collider.points.Length / 2 - 1]) / 2);

        //Gem create
        var gemPlace = piece.transform.GetComponentInChildren<Gem>();
        // The Gem child is only a placeholder. It is replaced by prefabGem at the same position
        // and under the same parent, then destroyed.
        if (gemPlace != null) {
            // Both start at (999, 999), far enough away that any qualifying vertex is nearer. If
            // no vertex lies below or above the gem, that end stays at (999, 999).
            Vector2 minimum = Vector2.one * 999;
            Vector2 maximum = Vector2.one * 999;
            Gem pos = gemPlace;
            gemPlace = Instantiate(prefabGem, pos.transform.position, Quaternion.identity, pos.transform.parent).GetComponent<Gem>();
            Destroy(pos.gameObject);

            // Finds the nearest collider vertex below the gem's local height and the nearest one
            // above it. For example, (0,0) and (0,2) move the gem to (0,1) and add atan2(2,0) = 90
            // degrees to its z rotation.
            foreach (Vector2 v in piece.GetComponent<PolygonCollider2D>().points)
            {
                if (v.y < gemPlace.transform.localPosition.y)
                    if (Vector2.Distance(v, gemPlace.transform.localPosition) < Vector2.Distance(gemPlace.transform.localPosition, minimum))
                        minimum = v;
                if (v.y > gemPlace.transform.localPosition.y)
                    if (Vector2.Distance(v, gemPlace.transform.localPosition) < Vector2.Distance(gemPlace.transform.localPosition, maximum))
                        maximum = v;
            }
            gemPlace.transform.localPosition = (minimum + maximum) / 2;
            Vector2 direction = (maximum - minimum);
            // Dividing by 3.1415927f approximates pi and converts the angle from radians to
            // degrees.
            gemPlace.transform.eulerAngles += new Vector3(0, 0, Mathf.Atan2(direction.y, direction.x) * 180 / 3.1415927f);
            piece.gem = gemPlace;
        }

        //Decoration
        if (piece.cave)
            piece.DrawMeshCave();
        else {
            // Non-cave pieces swap their Cave placeholder for prefabCave before the mesh is drawn.
            var cave = piece.transform.GetComponentInChildren<Cave>();
            if (cave) {
                var inst = Instantiate(prefabCave, cave.transform.position, cave.transform.rotation, cave.transform.parent).GetComponent<Cave>();
                Destroy(cave.gameObject);
            }
            piece.DrawMesh();
        }


        // The start flag is rebuilt from the StartFlag resource, labelled with the current level,
        // only in level mode. The placeholder is removed in both modes.
        var flag = piece.transform.GetComponentInChildren<StartFlag>();
        if (flag) {
            if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("levelMode")) {
                GameObject inst = (GameObject)Instantiate(Resources.Load("StartFlag"), flag.transform.position, flag.transform.rotation, flag.transform.parent);
                inst.GetComponentInChildren<TextMesh>().text = "" + CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("level");
            }
            Destroy(flag.gameObject);
        }

        // In level mode, only the piece holding a FinishFlag stays active. Every other piece is
        // hidden until ManageTerrain activates it near the body.
        if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("levelMode")) {
            var flag2 = piece.transform.GetComponentInChildren<FinishFlag>();
            if (!flag2) {
                piece.gameObject.SetActive(false);
            } else {
                GameObject inst2 = (GameObject)Instantiate(Resources.Load("FinishFlag"), flag2.transform.position, flag2.transform.rotation, flag2.transform.parent);
                // Hides the placeholder immediately, because Destroy only takes effect at the end
                // of the frame.
                flag2.gameObject.SetActive(false);
                inst2.transform.position = new Vector3(inst2.transform.position.x, inst2.transform.position.y, 0.8f);
                Destroy(flag2.gameObject);
                // The label shows the next level number. At GlobalManager.maxLevel there is no
                // next level, so the label object is removed.
                if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("level") < GlobalManager.maxLevel)
                    inst2.GetComponentInChildren<TextMesh>().text = "" + (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("level") + 1);
                else
                    Destroy(inst2.GetComponentInChildren<TextMesh>().gameObject);
            }
        } else
            piece.gameObject.SetActive(false);

        // The count already includes this piece, so the first two pieces get no decoration, letter
        // or bones.
        if (terrainSegments.Count > 2) {
            if (piece.cave) {
                //Decorative objects INSIDE cave terrain
                if (treeChance > Random.Range(0f, 1f)) {
                    GameObject prefab = Random.Range(0, 2) == 1 ? prefabTree : prefabRock;
                    prefab = prefabTree;
                    // Picks a z offset of -3.8 or 1.1. The x offset depends on the side: 1.1 gives
                    // 0.1 to 0.3, and -3.8 gives 1.05 to 1.1.
                    float forward = Random.Range(0, 2) == 1 ? -3.8f : 1.1f;
                    float right = forward > 0 ? Random.Range(0.1f, 0.3f) : Random.Range(1.05f, 1.1f);
                    Vector3 pos = middlePoint + Vector3.forward * forward + Vector3.right * right + Vector3.up * Random.Range(-1.6f, 1.6f);
                    GameObject inst = Instantiate(prefab);
                    inst.transform.position = pos;
                    // Vector from the bottom end to the top end. Below, (-dir.y, dir.x) turns it
                    // 90 degrees to the outline's normal.
                    Vector3 dir = piece.collider.points[0] - piece.collider.points[piece.collider.points.Length / 2 - 1];
                    if (prefab == prefabTree) {
                        // The z component takes the sign of forward (forward / |forward| is ±1),
                        // so the tree tilts toward its own side. Only the 1.1 side gets random
                        // jitter.
                        dir = forward > 0 ? new Vector3(-dir.y + Random.Range(-1f, 1f), dir.x + Random.Range(-1f, 1f), Random.Range(0.7f, 1.5f) * forward / Mathf.Abs(forward)) :
                                            new Vector3(-dir.y, dir.x, Random.Range(0.7f, 1.1f) * forward / Mathf.Abs(forward));
                        inst.transform.LookAt(pos + dir);
                        inst.transform.GetChild(0).localEulerAngles = Vector3.forward * Random.Range(-180, 180);
                        // The -3.8 side uses a narrow scale of 0.8 to 0.98, and the 1.1 side uses
                        // 0.7 to 1.4.
                        inst.transform.localScale = forward < 0 ? Vector3.one * Random.Range(0.8f, 0.98f) : Vector3.one * Random.Range(0.7f, 1.4f);
                        inst.transform.GetChild(0).localEulerAngles = new Vector3(0, 0, Random.Range(-180, 180));
                        if (forward > 0)
                            inst.transform.GetChild(0).localScale += Vector3.forward * 0.5f;
                    } else {
                        inst.transform.position = middlePoint + Vector3.forward * (0.4f - Mathf.Abs(forward)) + Vector3.right * Random.Range(1.7f, 2.2f) + Vector3.up * Random.Range(-1.6f, 1.6f);
                        inst.transform.eulerAngles = new Vector3(Random.Range(-180, 180), Random.Range(-180, 180), Random.Range(-180, 180));
                        inst.transform.localScale = Vector3.one * Random.Range(0.4f, 0.8f);
                    }
                    // Parenting to the piece makes the decoration get destroyed along with it in
                    // ManageTerrain.
                    inst.transform.parent = piece.transform;
                }
            } else {
                //Decorative objects OUTSIDE cave terrain
                if (treeChance > Random.Range(0f, 1f)) {
                    GameObject prefab = Random.Range(0, 2) == 1 ? prefabTree : prefabRock;
                    // Outside caves, the tree or rock sits 1.1 units to either side in z.
                    float forward = Random.Range(0, 2) == 1 ? -1.1f : 1.1f;
                    Vector3 pos = middlePoint + Vector3.forward * forward + Vector3.right * Random.Range(1.1f, 1.6f) + Vector3.up * Random.Range(-1.6f, 1.6f);
                    GameObject inst = Instantiate(prefab);
                    inst.transform.position = pos;
                    Vector3 dir = piece.collider.points[0] - piece.collider.points[piece.collider.points.Length / 2 - 1];
                    if (prefab == prefabTree) {
                        // Adding 9 to the y component tilts the look direction upward. The z
                        // component, from 7.7 to 9.9, takes forward's sign.
                        dir = new Vector3(-dir.y, dir.x + 9, Random.Range(7.7f, 9.9f) * forward);
                        inst.transform.LookAt(pos + dir);
                        inst.transform.GetChild(0).localEulerAngles = Vector3.forward * Random.Range(-180, 180);
                        inst.transform.localScale = forward < 0 ? Vector3.one * Random.Range(0.3f, 0.9f) : Vector3.one * Random.Range(0.7f, 1.4f);
                    } else {
                        // Rocks ignore pos and always sit at z 0.4 - 1.1 = -0.7, x 1.7 to 2.2 from
                        // the middle.
                        inst.transform.position = middlePoint + Vector3.forward * (0.4f - Mathf.Abs(forward)) + Vector3.right * Random.Range(1.7f, 2.2f)
                            + Vector3.up * Random.Range(-1.6f, 1.6f);
                        inst.transform.eulerAngles = new Vector3(Random.Range(-180, 180), Random.Range(-180, 180), Random.Range(-180, 180));
                        inst.transform.localScale = Vector3.one * Random.Range(0.4f, 0.8f);
                    }
                    inst.transform.parent = piece.transform;
                }

                //Letters
                if (prefabLetter != null) {
                    if (letterPos > 0) {
                        // The first Normal or Stone piece whose y is above letterPos gets the
                        // letter for the current word and letter index.
                        if (letterPos < piece.transform.position.y) {
                            if (piece.type == TerrainType.Normal || piece.type == TerrainType.Stone) {
                                Debug.Log("PLACE LETTER, pos = " + piece.transform.position.y + ", letter = " + GlobalManager.GetInstance().words[CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("wordUnlocked")][
                                         CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("letterUnlocked")]);
                                // The edge runs between points[1] and points[0]. Swapping its
                                // components gives the perpendicular used to lift the letter 0.6
                                // units off the surface.
                                Vector2 normal = (piece.collider.points[0] - piece.collider.points[1]).normalized;
                                normal = new Vector2(-normal.y, normal.x);
                                Vector3 inst = piece.transform.TransformPoint((piece.collider.points[0] + piece.collider.points[1]) / 2) + (Vector3)normal * 0.6f;
                                // Subtracting 90 degrees points the letter's up axis along the
                                // normal. For example, normal (0,1) gives 90 - 90 = 0.
                                Vector3 rotEuler = new Vector3(0, 0, Mathf.Atan2(normal.y, normal.x) * 180 / 3.1415927f - 90);
                                GameObject instance = Instantiate(prefabLetter, inst, Quaternion.Euler(rotEuler), piece.transform);
                                instance.GetComponentInChildren<TextMesh>().text = "" + GlobalManager.GetInstance().words[CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("wordUnlocked")][
                                         CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("letterUnlocked")];
                                // Clearing both fields guarantees at most one letter per manager.
                                letterPos = 0;
                                prefabLetter = null;
                            }
                        }
                    }
                }
            }

            //Bones on spikes
            float randomValue = Random.Range(0f, 1f);
            if (piece.type == TerrainType.Spikes && bonesChance > randomValue) {
                GameObject inst = Instantiate(prefabBones);
                inst.transform.parent = piece.transform;
                PolygonCollider2D collider = piece.GetComponent<PolygonCollider2D>();
                // The integer range gives 1 to Length/2 - 2, so both points of the chosen edge lie
                // in the first half of the outline. For example, 10 points give edges 0-1 up to
                // 2-3.
                int point = Random.Range(1, collider.points.Length / 2 - 1);
                Vector2 a = collider.points[point], b = collider.points[point - 1];
                // Bones sit at the edge midpoint, 0.4 units toward -z, rotated along the edge.
                inst.transform.localPosition = (Vector3)(a + b) / 2 + Vector3.back * 0.4f;
                Vector2 direction = b - a;
                inst.transform.eulerAngles += new Vector3(0, 0, Mathf.Atan2(direction.y, direction.x) * 180 / 3.1415927f);
                inst.transform.GetChild(0).localEulerAngles = new Vector3(0, Random.Range(-180, 180), Random.Range(-28, 28));
            }
        }

        if (prefabScoreMark) {
            Vector3 top = piece.transform.TransformPoint(piece.collider.points[0]);
            Vector3 bottom = piece.transform.TransformPoint(piece.collider.points[piece.collider.points.Length / 2 - 1]);
            if (!placedBest) {
                int best = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("bestScore");
                // A marker is placed only if the score falls strictly inside the piece's span. For
                // example, a best of 57 with bottom 50 and top 60 puts the marker at y 57.
                if (best > 0 && best > bottom.y && best < top.y) {
                    placedBest = true;
                    GameObject best2 = Instantiate(prefabScoreMark, new Vector3(middlePoint.x + 0.5f, best, 0.7f), Quaternion.identity, piece.transform);
                    best2.GetComponentInChildren<TextMesh>().text = "Best: " + best;
                    best2.GetComponentInChildren<MeshRenderer>().material.color = new Color(0.5f, 0.99f, 0.64f, 1);
                    best2.GetComponentInChildren<TextMesh>().color = new Color(0.5f, 0.99f, 0.64f, 1);
                }
            }
            if (!placedLast) {
                // Skipped when the last score equals the best score, since the best marker already
                // shows it, and when there is no best score yet.
                if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("lastScore") != CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("bestScore")) {
                    if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("bestScore") > 0) {
                        int last = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("lastScore");
                        if (last > bottom.y && last < top.y) {
                            placedLast = true;
                            GameObject best2 = Instantiate(prefabScoreMark, new Vector3(middlePoint.x + 0.5f, last, 0.7f), Quaternion.identity, piece.transform);
                            best2.GetComponentInChildren<TextMesh>().text = "Last: " + last;
                        }
                    }
                }
            }
            if (!placedAverage) {
                int games = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("gamesPlayedScore");
                if (games > 0) {
                    // Uses integer division, so a total of 250 over 3 games gives 83.
                    int averge = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("totalScore") / games;
                    // Skipped when the average equals the last or best score, to avoid stacking
                    // markers.
                    if (averge > 0 && averge != CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("lastScore") && averge != CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("bestScore") && averge > bottom.y && averge < top.y) {
                        placedAverage = true;
                        GameObject best2 = Instantiate(prefabScoreMark, new Vector3(middlePoint.x + 0.5f, averge, 0.7f), Quaternion.identity, piece.transform);
                        best2.GetComponentInChildren<TextMesh>().text = "Average: " + averge;
                        best2.GetComponentInChildren<MeshRenderer>().material.color = new Color(0.19f, 0.95f, 1, 1);
                        best2.GetComponentInChildren<TextMesh>().color = new Color(0.19f, 0.95f, 1, 1);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the world x,y shift that moves the piece's bottom point onto the target's top point.
    /// For example, target top (2,10) and piece bottom (0,0) give (2,10). Assigning to Vector2
    /// drops z.
    /// </summary>
    Vector2 GetPieceOffset(TerrainPiece piece, TerrainPiece targetPiece) {
        Vector2 point = targetPiece.transform.TransformPoint(targetPiece.collider.points[0]);
        Vector2 point2 = piece.transform.TransformPoint(piece.collider.points[piece.collider.points.Length / 2 - 1]);
        return point - point2;
    }

    IEnumerator ManageTerrain() {
        List<TerrainPiece> segsToDestroy = new List<TerrainPiece>();
        // The body is looked up once, so the coroutine keeps tracking the same character for its
        // whole run.
        var body = Camera.main.GetComponent<LevelManager>().character.body;
        while (true) {
            foreach (TerrainPiece piece in terrainSegments) {
                // Activates pieces less than 12 units above the body, including every piece below
                // it.
                if (piece.transform.position.y - body.transform.position.y < 12) {
                    piece.gameObject.SetActive(true);
                    var cave = piece.transform.GetComponentInChildren<Cave>();
                    // Once LevelManager has no cave packets left, cave children are removed as
                    // pieces come close.
                    if (cave && Camera.main.GetComponent<LevelManager>().cavePackets.Count == 0) {
                        Destroy(cave.gameObject);
                    }
                    // Pieces more than 13 units below the body are queued. They are not removed
                    // inside the foreach, because changing terrainSegments while enumerating it
                    // would throw.
                    if (body.transform.position.y - piece.transform.position.y > 13) {
                        segsToDestroy.Add(piece);
                    }
                }
            }

            while (segsToDestroy.Count > 0) {
                //Achievements
                if (segsToDestroy[0].GetComponentInChildren<Volcano>()) {
                    // Reports progress on the volcano achievement as the stored ach2 count plus
                    // one.
                    Achievements.ReportAchievement(TaskType.Volcano, CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("ach2") + 1);
                }
                Destroy(segsToDestroy[0].gameObject);
                terrainSegments.Remove(segsToDestroy[0]);
                segsToDestroy.RemoveAt(0);
            }

            // Checks five times a second instead of every frame.
            yield return new WaitForSeconds(0.2f);
        }
    }

    /// <summary>
    /// Stops the culling loop. Pieces keep whatever active state they had.
    /// </summary>
    void GameOver() { 
        StopCoroutine("ManageTerrain");
    }
}
