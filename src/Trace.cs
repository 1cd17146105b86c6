/*
 * Draws a one-sided ribbon trail behind circle as a strip of 20 vertex pairs, pair 0 being the
 * head. Start fixes the triangle layout and initial UVs once; each LateUpdate shifts the pairs one
 * slot toward the tail, narrows the older ones and rewrites the head from the circle's latest
 * movement. FadeIn and FadeOut tween the material alpha.
 */
using UnityEngine;
using DentedPixel;

public class Trace : MonoBehaviour {
    public GameObject circle;
    private Vector3[] vertices;
    private Vector2[] uvs;
    private int[] triangles;
    private float zPos;

    private int frameCounter=0;
    private Vector3 prevCirclePos = new Vector3();
    private Vector3 circlePos = new Vector3();
    private Vector3 dirLeftNorm = new Vector3();
    private int verticesCount = 40;
    private float thinningCoef = -0.04f;
    public Color32 color;
    public bool draw;

    public void Start() {
        draw = true;
        GetComponent<MeshRenderer>().enabled = true;
        thinningCoef = -0.06f;

        vertices = new Vector3[verticesCount];
        uvs = new Vector2[verticesCount];
        // Two triangles between each neighbouring pair: 19 quads, 114 indices.
        triangles = new int[(verticesCount / 2 - 1) * 6];

        for (int i = 0; i < verticesCount / 2 -1; i++)
        {
            triangles[i*6] = i*2;
            triangles[i*6 + 1] = i*2 + 1;
            triangles[i*6 + 2] = i*2 + 3;

            triangles[i*6 + 3] = i*2;
            triangles[i*6 + 4] = i*2 + 3;
            triangles[i*6 + 5] = i*2 + 2;
        }

        for(int i = 0; i < verticesCount; i+=2)
        {
            uvs[i] = new Vector2(1, (float)i / (float)verticesCount);
            uvs[i + 1] = new Vector2(0, (float)i / (float)verticesCount);
        }
    }

    void LateUpdate() {
        MeshFilter meshFilter = this.gameObject.GetComponent<MeshFilter>();
        Mesh mesh = meshFilter.mesh;
        if (circle)
            circlePos = circle.transform.position;

        frameCounter++;

        mesh.Clear();
        
        int count = 0;
        // Copies each pair one slot back, from the tail down, so the trail ages a slot per frame;
        // count tallies changed pairs for the UVs. Slots still zero from startup collapse onto the
        // circle.
        for (int i = verticesCount - 1; i >= 2; i -= 2)
        {
            if(vertices[i] != vertices[i - 2])
            {
                count++;
                vertices[i] = vertices[i - 2];
                vertices[i - 1] = vertices[i - 3];
            }
            var midle = (vertices[i] + vertices[i - 1]) / 2;
            if (vertices[i] == Vector3.zero)
                vertices[i] = vertices[i - 1] = circlePos;
            else 
            {
                // Moves the outer vertex 20% toward the pair's midpoint, cutting width by 10% per
                // frame: 0.8 at the head becomes 0.72 one slot back.
                thinningCoef = 0.2f;
                vertices[i] = new Vector3(
                    vertices[i].x + (midle.x - vertices[i].x) * thinningCoef,
                    vertices[i].y + (midle.y - vertices[i].y) * thinningCoef,
                    zPos);
            }
        }

        // prevCirclePos changes only here, so small moves add up until they pass 0.01.
        if (!circle || Vector3.Distance(prevCirclePos,circlePos) > 0.01f || circle.GetComponent<Rigidbody2D>().isKinematic)
        {
            if (draw)
            {
                thinningCoef *= 0.96f;
                float height = 0.8f;
                var dir = circlePos - prevCirclePos;
                var dirLeft = new Vector3(-dir.y, dir.x, 0);
                // A ball that stays still keeps the last direction, so the head keeps its width.
                if (dirLeft != Vector3.zero)
                    dirLeftNorm = dirLeft.normalized;
                vertices[0] = new Vector3(circlePos.x, circlePos.y, zPos);
                vertices[1] = new Vector3(
                    circlePos.x - dirLeftNorm.x * height,
                    circlePos.y - dirLeftNorm.y * height,
                    zPos);

                
                for (int i = 0; i < verticesCount; i += 2)
                {
                    // v spreads 0 to 1 over the pairs that moved: with count 10, pair 5 gets 0.5
                    // and later pairs clamp to 1. With count 0 the float division gives infinity,
                    // which also clamps to 1.
                    float value = i == 0 ? 0 : 1f/count*i/2;
                    if (value > 1) value = 1;
                    uvs[i] = new Vector2(1, value);
                    uvs[i + 1] = new Vector2(0, value);
                }
            }
            prevCirclePos = circlePos;
        }
        
        mesh.vertices = vertices;
        mesh.uv = uvs;
        mesh.triangles = triangles;
    }
    
    public void FadeIn()
    {
        // RGB is forced to white; only alpha tweens, tied to the circle object.
        LeanTween.value(circle.gameObject, 0f, 1f, 1.5f).setOnUpdate((float val) =>
        {
            GetComponent<MeshRenderer>().material.color = new Color(1, 1, 1, val);
        });
    }
    public void FadeOut()
    {
        LeanTween.value(circle.gameObject, 1f, 0f, 0.7f).setOnUpdate((float val) =>
        {
            GetComponent<MeshRenderer>().material.color = new Color(1, 1, 1, val);
        });
    }
} 
