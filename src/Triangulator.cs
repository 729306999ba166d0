/*
 * Splits a polygon into triangles by ear clipping and returns the vertex indices, three per
 * triangle. V holds the remaining vertices in counterclockwise order. Snip accepts an ear when its
 * corner is convex and no remaining vertex lies inside it.
 */
using UnityEngine;
using System.Collections.Generic;

public class Triangulator {
private List<Vector2> m_points = new List<Vector2>();

public Triangulator (Vector2[] points) {
	m_points = new List<Vector2>(points);
}

public int[] Triangulate() {
	List<int> indices = new List<int>();
	
	int n = m_points.Count;
	// Fewer than three points give an empty array.
	if (n < 3)
		return indices.ToArray();
	
	int[] V = new int[n];
	// A positive signed area means the input is counterclockwise; otherwise V is filled in
	// reverse.
	if (Area() > 0) {
		for (int v=0; v<n; v++) {
			V[v] = v;
		}
	}
	else {
		for (int v=0; v<n; v++) {
			V[v] = (n - 1) - v;
		}
	}
	
	int nv = n;
	
	// Allows two full passes without finding an ear; when it runs out, the triangles found so far
	// are returned.
	int count = 2 * nv;

	for(int m = 0, v = nv - 1; nv > 2;) {
		if ((count--) <= 0) {
			return indices.ToArray();
		}
		
		int u = v;
		if (nv <= u)
			u = 0;

		v = u + 1;
		if (nv <= v)
			v = 0;

		int w = v + 1;
		if (nv <= w)
			w = 0;

		if (Snip(u, v, w, nv, V)) {
			int a, b, c, s, t;
			
			a = V[u];
			b = V[v];
			c = V[w];
			
			indices.Add(a);
			indices.Add(b);
			indices.Add(c);
			m++;
			
			// Removes the ear tip from V by shifting the later entries down.
			for(s = v, t = v + 1; t < nv; s++, t++) {
				V[s] = V[t];
			}
			nv--;
			
			count = 2 * nv;
		}
	}
	
	// Example: the square (0,0),(1,0),(1,1),(0,1) clips 3,0,1 and then 1,2,3, and the reversal
	// returns 3,2,1,1,0,3 with clockwise winding.
	indices.Reverse();
	
	return indices.ToArray();
}

private float Area() {
	int n = m_points.Count;
	float area = 0f;
	for(int p = n - 1, q = 0; q < n; p = q++) {
		Vector2 pval = m_points[p];
		Vector2 qval = m_points[q];
		area += pval.x * qval.y - qval.x * pval.y;
	}
	return (area * 0.5f);
}

private bool Snip(int u, int v, int w, int n, int[] V) {
	int p;
	
	Vector2 A = m_points[V[u]];
	Vector2 B = m_points[V[v]];
	Vector2 C = m_points[V[w]];
	
	// A cross product below Epsilon means the corner is reflex or collinear, so it is not an ear.
	if(UnityEngine.Mathf.Epsilon > (((B.x - A.x) * (C.y - A.y)) - ((B.y - A.y) * (C.x - A.x)))) {
		return false;
	}

	for (p = 0; p < n; p++) {
		if ((p == u) || (p == v) || (p == w)) {
			continue;
		}

		Vector2 P = m_points[V[p]];

		if(InsideTriangle(A, B, C, P)) {
			return false;
		}
	}

	return true;
}

private bool InsideTriangle(Vector2 A, Vector2 B, Vector2 C, Vector2 P) {
	float ax, ay, bx, by, cx, cy, apx, apy, bpx, bpy, cpx, cpy;
	float cCROSSap, bCROSScp, aCROSSbp;

	ax = C.x - B.x;  ay = C.y - B.y;
	bx = A.x - C.x;  by = A.y - C.y;
	cx = B.x - A.x;  cy = B.y - A.y;
	apx= P.x - A.x;  apy= P.y - A.y;
	bpx= P.x - B.x;  bpy= P.y - B.y;
	cpx= P.x - C.x;  cpy= P.y - C.y;

	aCROSSbp = ax*bpy - ay*bpx;
	cCROSSap = cx*apy - cy*apx;
	bCROSScp = bx*cpy - by*cpx;

	// Points on an edge count as inside.
	return ((aCROSSbp >= 0f) && (bCROSScp >= 0f) && (cCROSSap >= 0f));
}
}
