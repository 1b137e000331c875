/*
 * Builds a grid mesh from a grayscale heightmap. It uses one vertex per pixel at height
 * gray*maxHeight, two triangles per cell between neighbouring pixels, and UVs scaled by the map
 * size. CreateVisualMesh runs the build through a coroutine, but all the work happens before its
 * first yield. The build destroys the previous mesh and gives the new one to the filter and, if
 * present, the collider. setPaintedTexture puts the color texture on the renderer's material.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LowPolyTerrain : MonoBehaviour {
    public Texture2D heightMap;
    private int length, width;
    public Mesh visualMesh;
    public int maxHeight = 20;

    protected MeshRenderer meshRenderer;
    protected MeshFilter meshFilter;
    protected MeshCollider meshCollider;

    // Use this for initialization
    void Start() {
        meshRenderer = GetComponent<MeshRenderer>();
        meshFilter = GetComponent<MeshFilter>();
        meshCollider = GetComponent<MeshCollider>();

        if(heightMap != null) {
            CreateVisualMesh();
        }
    }

    public void CreateVisualMesh() {
        StartCoroutine(Async_CreateVisualMesh());
    }


    public virtual IEnumerator Async_CreateVisualMesh() {
        if(meshFilter == null) {
            meshFilter = GetComponent<MeshFilter>();
        }

        // The old mesh is destroyed before being replaced. If heightMap is null, an empty mesh is
        // assigned.
        Destroy(visualMesh);
        visualMesh = new Mesh();
        if(heightMap != null) {
            width = heightMap.width;
            length = heightMap.height;

            // Centers the grid on the parent using integer division: width 64 gives x -32, and an
            // odd width 5 gives -2.
            transform.localPosition = new Vector3(-width / 2, -1, -length / 2);

            // GenerateVertex and GenerateTriangles read the width and length set just above, so
            // they have to run after that.
            visualMesh.vertices = GenerateVertex();
            visualMesh.triangles = GenerateTriangles();
            visualMesh.uv = GenerateUv(visualMesh.vertices);
            visualMesh.RecalculateBounds();
            visualMesh.RecalculateNormals();
        }
        meshFilter.sharedMesh = visualMesh;

        if(meshCollider != null) {
            meshCollider.sharedMesh = visualMesh;
        }

        yield return 1;
    }

    public void setPaintedTexture(Texture2D texture) {
        if(meshRenderer == null) {
            meshRenderer = GetComponent<MeshRenderer>();
        }

        // Renderer.material returns this renderer's own material instance, so the texture is not
        // set on a shared asset.
        texture.wrapMode = TextureWrapMode.Repeat;
        meshRenderer.material.SetTexture("_MainTex", texture);
    }

    public Vector3[] GenerateVertex() {
        Vector3[] vertices = new Vector3[width * length];

        int verticeId = 0;
        for(int l = 0; l < length; l++) {
            for(int w = 0; w < width; w++) {
                Color currentHeight = heightMap.GetPixel(w, l);
                // Vertex index is l*width + w, row by row along the heightmap's y.
                vertices[verticeId] = new Vector3(w, currentHeight.grayscale * maxHeight, l);

                verticeId++;
            }
        }

        return vertices;
    }

    public int[] GenerateTriangles() {
        int trianglesNum = (width - 1) * (length - 1) * 6;
        int[] triangles = new int[trianglesNum];

        int vertice = 0;
        int trisIterator = 0;
        // Each step writes one cell, v to v+width to v+width+1 and v to v+width+1 to v+1. After
        // width-1 cells v skips an extra one, so no cell spans the last column: with width 3, rows
        // start at vertices 0 and 3.
        for(int line = 0; line < trianglesNum; line += 6) {
            triangles[line] = vertice;
            triangles[line + 1] = vertice + width;
            triangles[line + 2] = vertice + width + 1;

            triangles[line + 3] = vertice;
            triangles[line + 4] = vertice + width + 1;
            triangles[line + 5] = vertice + 1;

            vertice++;
            trisIterator++;

            if(trisIterator == width - 1) {
                trisIterator = 0;
                vertice++;
            }
        }

        return triangles;
    }

    public Vector2[] GenerateUv(Vector3[] verts) {
        Vector2[] uvs = new Vector2[verts.Length];

        for(int i = 0; i < verts.Length; i++) {
            // U and V run from 0 to (width-1)/width and (length-1)/length, so they stop just short
            // of 1.
            uvs[i] = new Vector2(verts[i].x / width, verts[i].z / length);
        }
        return uvs;
    }
}
