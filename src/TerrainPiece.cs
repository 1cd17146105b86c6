/*
 * Turns a PolygonCollider2D outline into a terrain mesh and decorates it with prefabs. With
 * ExecuteInEditMode, Update rebuilds the mesh every editor frame through DrawMeshCave or DrawMesh,
 * chosen by cave. In play mode Start sets the material, then places objects loaded from Resources
 * along the outline. Both paths treat the first half of the collider points as one edge and the
 * second half as the other. ShakeSpikes later animates the objects Start spawned.
 */
using System.Collections.Generic;
using UnityEngine;
using DentedPixel;

[ExecuteInEditMode]
public class TerrainPiece : MonoBehaviour
{
    /// <summary>
    /// Indexed by the integer value of type, so it needs an entry for every TerrainType in use.
    /// </summary>
    public Material[] materials;
    public PolygonCollider2D collider;
    public TerrainType type;
    public Gem gem;
    /// <summary>
    /// Created and filled by Start only for Spikes, Stone and Danger pieces; ShakeSpikes reads it.
    /// </summary>
    private List<GameObject> additionalObjects;
    /// <summary>
    /// Selects DrawMeshCave and the double-spike prefab.
    /// </summary>
    public bool cave;
    private void Awake()
    {
        collider = GetComponent<PolygonCollider2D>();
    }
    private void Update()
    {
        if (Application.isPlaying)
            return;
        GetComponent<MeshRenderer>().material = materials[(int) type];
        if (cave)
            DrawMeshCave();
        else
            DrawMesh();
    }

    private void Start()
    {
        if (!Application.isPlaying)
            return;
        GetComponent<MeshRenderer>().material = materials[(int)type];

        if(type == TerrainType.Danger || type == TerrainType.Avalanche)
        {
            GameObject obj = type == TerrainType.Danger ? (GameObject) Instantiate(Resources.Load("DangerTable")) : (GameObject)Instantiate(Resources.Load("AvalancheTable"));
            // Middle segment of the first half of the points. With 10 points, (10/2 - 1)/2 = 2, so
            // the table sits between points 2 and 3.
            int pointI = Mathf.FloorToInt((collider.points.Length / 2 - 1) / 2);
            Vector2 dangerPoint = collider.points[pointI];
            Vector2 secondDangerPoint = collider.points[pointI + 1];

            obj.transform.parent = transform;
            obj.transform.localPosition = (Vector3)(dangerPoint + secondDangerPoint) / 2 + Vector3.forward * 0.9f;
            // (-d.y, d.x) is the segment direction turned 90 degrees in the XY plane, so the
            // table's forward axis points away from the segment.
            obj.transform.LookAt(obj.transform.position + new Vector3(-(dangerPoint - secondDangerPoint).y, (dangerPoint - secondDangerPoint).x, 0));
        }
        if(type == TerrainType.Spikes || type == TerrainType.Stone || type == TerrainType.Danger)
        {
            additionalObjects = new List<GameObject>();
            float step = type == TerrainType.Stone ? 0.4f : 0.2f;
            Vector3 vert = (Vector3) collider.points[0];
            int collisionPointer = 0;
            int objectsCount = 0;
            // Walks from points[0] along the segments of the first half until it falls to the y of
            // points[n/2 - 1] or runs out of segments. Segment changes and the stop test compare
            // only y, so the walk expects y to fall along that half.
            while (vert.y > collider.points[collider.points.Length / 2 - 1].y && collisionPointer < collider.points.Length / 2 - 1)
            {
                Vector3 dir = (Vector3)(collider.points[collisionPointer + 1] - collider.points[collisionPointer]).normalized;
                vert += dir * step;
                // Overshot the next point, so the leftover length carries onto the next segment
                // and spacing stays close to step along the path. With step 0.2, landing 0.05 past
                // a corner continues 0.05 along the next segment.
                if(vert.y < collider.points[collisionPointer + 1].y)
                {
                    float dist = Vector2.Distance(vert, collider.points[collisionPointer + 1]);
                    collisionPointer++;
                    dir = (Vector3)(collider.points[collisionPointer + 1] - collider.points[collisionPointer]).normalized;
                    vert = (Vector3)collider.points[collisionPointer] + dir * dist;
                }
                // Keeps a 0.1 margin above the end point.
                if(vert.y - 0.1f > collider.points[collider.points.Length / 2 - 1].y)
                {
                    
                    // Integer Random.Range(0, 3) yields 0, 1 or 2, so Stone and Danger place an
                    // object at about two of three stops; Spikes fill every stop.
                    if(type == TerrainType.Spikes || Random.Range(0, 3) != 1)
                    {
                        string spikeAssetName = cave ? "IceDoubleSpike" : "IceSpike";
                        string assetName = type == TerrainType.Spikes ? spikeAssetName : "IceRock";
                        switch(type)
                        {
                            case TerrainType.Spikes:
                                assetName = spikeAssetName;
                                break;
                            case TerrainType.Stone:
                                assetName = "IceRock";
                                break;
                            case TerrainType.Danger:
                                assetName = "BrokenIcicle";
                                break;
                        }

                        // Loaded by name, so each prefab must sit in a Resources folder.
                        GameObject spike = (GameObject)Instantiate(Resources.Load(assetName));
                        additionalObjects.Add(spike);
                        spike.transform.parent = transform;
                        spike.SetActive(true);
                        // Random depth within ±0.85, so objects don't line up in one row.
                        spike.transform.localPosition = vert + Vector3.forward * Random.Range(-0.85f, 0.85f);
                        if (type == TerrainType.Spikes)
                        {
                            // Faces the spike away from the current segment, then spins the inner
                            // model about z in caves or x elsewhere; the prefab needs that
                            // two-level child nesting.
                            spike.transform.LookAt(spike.transform.position + new Vector3(-dir.y, dir.x, 0));
                            spike.transform.GetChild(0).GetChild(0).localEulerAngles += cave ? new Vector3(0, 0, Random.Range(-180, 180)) : new Vector3(Random.Range(-180, 180), 0, 0);
                        }
                        else
                        {
                            // Integer Range gives whole degrees from -180 to 179 on each axis.
                            spike.transform.eulerAngles = new Vector3(Random.Range(-180, 180), Random.Range(-180, 180), Random.Range(-180, 180));
                        }
                        float size = type == TerrainType.Stone ? Random.Range(0.4f, 2.8f) : Random.Range(0.6f, 1.8f);
                        spike.transform.localScale = Vector3.one * size;
                        objectsCount++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Extrudes the outline. For n points it makes two passes of n (the second reuses points via i
    /// - n) and writes each point twice at one position, giving 4n vertices; separate copies let
    /// triangles avoid shared vertices, so RecalculateNormals keeps hard edges. The first pass
    /// takes a random negative z between -0.9 and -1.8, fixed at -0.9 at the ends of each half; the
    /// second pass mirrors it to positive z. Points in the outline's second half go to z -4 in both
    /// passes.
    /// </summary>
    public void DrawMesh()
    {
        Vector2[] points = GetComponent<PolygonCollider2D>().points;
        Mesh m = GetComponent<MeshFilter>().mesh;
        Vector3[] vertices = new Vector3[points.Length * 4];
        Vector2[] uvs = new Vector2[vertices.Length];
        Vector2 colliderSize = GetComponent<PolygonCollider2D>().bounds.size;

        uvs[0] = uvs[1] = new Vector2(0.2f, 0.8f);
        for (int i = 0; i < vertices.Length / 2; i++)
        {
            float dist = -Random.Range(0.9f, 1.8f);
            int index = i < points.Length ? i : i - points.Length;
            Vector2 offset = Vector2.zero;
            if(  i == 0 || i == points.Length - 1 || 
                 i == (points.Length)/2 - 1 || i == ((points.Length)/2) ||
                        i == points.Length || i == points.Length + points.Length - 1 ||
                        i == points.Length + points.Length / 2 - 1 || i == points.Length + points.Length / 2
                )
                dist = -0.9f;
            if(i >= points.Length)
            {
                dist = -dist;
                offset = new Vector2(-0.15f, 0f);
            }
            if (index >= points.Length / 2)
                dist = -4;

            vertices[i * 2] = new Vector3(points[index].x, points[index].y, dist);
            vertices[i * 2 + 1] = new Vector3(points[index].x, points[index].y, dist);

            // UVs offset from (0.2, 0.8) by 0.15 per unit. In the first half only v moves: a point
            // 1 unit below point 0 gets v = 0.65. The second pass also shifts u by -0.15.
            Vector2 relativePos = vertices[0] - vertices[i * 2];
            if (i < points.Length / 2)
                uvs[i * 2] = new Vector2(uvs[0].x, uvs[0].y - relativePos.y * .15f + offset.y);
            else
                uvs[i * 2] = uvs[0] - relativePos * .15f + offset;
            uvs[i * 2 + 1] = uvs[i * 2];
        }

        
        // Room for two blocks of (2n - 2) * 3 indices, a face then side walls; each loop runs n -
        // 1 times writing 6.
        int[] triangles = new int[((vertices.Length / 2) - 2) * 3 * 2];
        for (int i = 0; i < vertices.Length / 4 - 1; i++)
        {
            // Pairs point i with point n - 1 - i (2n - 1 - 2i is its odd copy), stitching the two
            // halves into a strip from first-pass vertices only. With 10 points, i = 0 gives (0,
            // 19, 2) and (3, 19, 16).
            triangles[i * 6] = i * 2;
            triangles[i * 6 + 1] = vertices.Length / 2 - 1 - i * 2;
            triangles[i * 6 + 2] = i * 2 + 2;
            triangles[i * 6 + 3] = i * 2 + 3;
            triangles[i * 6 + 4] = vertices.Length / 2 - 1 - i * 2;
            triangles[i * 6 + 5] = vertices.Length / 2 - 4 - i * 2;
        }

        int add = (vertices.Length / 2 - 2) * 3;
        for (int i = 0; i < vertices.Length / 4 - 1; i++)
        {

            // One quad per segment joining points i and i + 1 in the first pass (2i) to the same
            // points in the second (2n + 2i). alter switches copies each segment, so neighbouring
            // quads share no vertices: i = 0 uses 1, 3, 2n + 1 and 3, 2n + 3, 2n + 1.
            int alter = i % 2 == 0 ? 1 : 0;
            triangles[add + i * 6] = i * 2 + alter;
            triangles[add + i * 6 + 1] = i * 2 + 2 + alter;
            triangles[add + i * 6 + 2] = vertices.Length /2 + i * 2 + alter;

            triangles[add + i * 6 + 3] = i * 2 + 2 + alter;
            triangles[add + i * 6 + 4] = vertices.Length / 2 + i * 2 + 2 + alter;
            triangles[add + i * 6 + 5] = vertices.Length / 2 + i * 2 + alter;
        }


        m.vertices = vertices;
        m.triangles = triangles;
        m.uv = uvs;

        m.RecalculateTangents();
        m.RecalculateNormals();
    }

    /// <summary>
    /// Same construction as DrawMesh, except second-half points go to z -54 instead of -4.
    /// </summary>
    public void DrawMeshCave()
    {
        Vector2[] points = GetComponent<PolygonCollider2D>().points;
        Mesh m = GetComponent<MeshFilter>().mesh;
        Vector3[] vertices = new Vector3[points.Length * 4];
        Vector2[] uvs = new Vector2[vertices.Length];
        Vector2 colliderSize = GetComponent<PolygonCollider2D>().bounds.size;

        uvs[0] = uvs[1] = new Vector2(0.2f, 0.8f);
        for (int i = 0; i < vertices.Length / 2; i++)
        {
            float dist = -Random.Range(0.9f, 1.8f);
            int index = i < points.Length ? i : i - points.Length;
            Vector2 offset = Vector2.zero;
            if (i == 0 || i == points.Length - 1 ||
                 i == (points.Length) / 2 - 1 || i == ((points.Length) / 2) ||
                        i == points.Length || i == points.Length + points.Length - 1 ||
                        i == points.Length + points.Length / 2 - 1 || i == points.Length + points.Length / 2
                )
                dist = -0.9f;
            if (i >= points.Length)
            {
                dist = -dist;
                offset = new Vector2(-0.15f, 0f);
            }
            if (index >= points.Length / 2)
                dist = -54;

            vertices[i * 2] = new Vector3(points[index].x, points[index].y, dist);
            vertices[i * 2 + 1] = new Vector3(points[index].x, points[index].y, dist);

            Vector2 relativePos = vertices[0] - vertices[i * 2];
            if (i < points.Length / 2)
                uvs[i * 2] = new Vector2(uvs[0].x, uvs[0].y - relativePos.y * .15f + offset.y);
            else
                uvs[i * 2] = uvs[0] - relativePos * .15f + offset;
            uvs[i * 2 + 1] = uvs[i * 2];
        }


        int[] triangles = new int[((vertices.Length / 2) - 2) * 3 * 2];
        for (int i = 0; i < vertices.Length / 4 - 1; i++)
        {
            triangles[i * 6] = i * 2;
            triangles[i * 6 + 1] = vertices.Length / 2 - 1 - i * 2;
            triangles[i * 6 + 2] = i * 2 + 2;
            triangles[i * 6 + 3] = i * 2 + 3;
            triangles[i * 6 + 4] = vertices.Length / 2 - 1 - i * 2;
            triangles[i * 6 + 5] = vertices.Length / 2 - 4 - i * 2;
        }

        int add = (vertices.Length / 2 - 2) * 3;
        for (int i = 0; i < vertices.Length / 4 - 1; i++)
        {

            int alter = i % 2 == 0 ? 1 : 0;
            triangles[add + i * 6] = i * 2 + alter;
            triangles[add + i * 6 + 1] = i * 2 + 2 + alter;
            triangles[add + i * 6 + 2] = vertices.Length / 2 + i * 2 + alter;

            triangles[add + i * 6 + 3] = i * 2 + 2 + alter;
            triangles[add + i * 6 + 4] = vertices.Length / 2 + i * 2 + 2 + alter;
            triangles[add + i * 6 + 5] = vertices.Length / 2 + i * 2 + alter;
        }


        m.vertices = vertices;
        m.triangles = triangles;
        m.uv = uvs;

        m.RecalculateTangents();
        m.RecalculateNormals();
    }

    /// <summary>
    /// Each spawned object needs an Animator with a "shake" trigger.
    /// </summary>
    public void ShakeSpikes()
    {
        foreach(GameObject spike in additionalObjects)
        {
            spike.GetComponent<Animator>().SetTrigger("shake");
        }
    }
}
