/*
 * On Start, merges every child SkinnedMeshRenderer into one renderer on this object. Bone indices
 * are offset into one concatenated bone list, and the meshes are combined in this object's space.
 * The source objects are destroyed. The textures are packed into one atlas, and each vertex's UVs
 * are remapped into its mesh's rectangle under a new Diffuse material.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkinnedMeshCombiner : MonoBehaviour {

	void Start () {

		SkinnedMeshRenderer[] skinnedRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();

		List<Transform> bones = new List<Transform> ();
		List<BoneWeight> boneWeights = new List<BoneWeight> ();

		List<CombineInstance> combine = new List<CombineInstance>();
		List<Texture2D> textures = new List<Texture2D>();

		int combinedLength = 0;
		foreach (SkinnedMeshRenderer smr in skinnedRenderers) {
			combinedLength += smr.sharedMesh.subMeshCount;
		}

		int[] vertexCounts = new int[combinedLength];
		int boneOffset = 0;
		for (int i = 0; i < skinnedRenderers.Length; i++) {
			SkinnedMeshRenderer smr = skinnedRenderers[i];
			BoneWeight[] meshBoneweight = smr.sharedMesh.boneWeights;
			
			foreach (BoneWeight bw in meshBoneweight) {
				BoneWeight bWeight = bw;
				
				// Example: if the first renderer has 3 bones, the second mesh's bone index 0
				// becomes 3.
				bWeight.boneIndex0 += boneOffset;
				bWeight.boneIndex1 += boneOffset;
				bWeight.boneIndex2 += boneOffset;
				bWeight.boneIndex3 += boneOffset;
				
				boneWeights.Add(bWeight);
			}
			
			boneOffset += smr.bones.Length;

			foreach (Transform bone in smr.bones)
				bones.Add(bone);
			
			// Rectangles are indexed by mesh, so a mesh without a texture gets a blank one.
			if (smr.material.mainTexture != null)
				textures.Add(smr.GetComponent<Renderer>().material.mainTexture as Texture2D);
			else
				textures.Add(new Texture2D(1, 1));
			
			CombineInstance ci = new CombineInstance();
			
			ci.mesh = smr.sharedMesh;
			vertexCounts[i] = ci.mesh.vertexCount;
			// Brings the mesh from its own space into this object's local space.
			ci.transform = transform.worldToLocalMatrix * smr.transform.localToWorldMatrix;
			combine.Add(ci);
			// Destroy takes effect at the end of the frame, so the renderer is still readable
			// here.
			Destroy (smr.gameObject);
		}
		
		List<Matrix4x4> bindPoses = new List<Matrix4x4>();

		for (int i = 0; i < bones.Count; i++) {
			// Maps this object's space, where the combined vertices lie, into the bone's space.
			bindPoses.Add(bones[i].worldToLocalMatrix * transform.localToWorldMatrix );
		}
		
		SkinnedMeshRenderer combinedRenderer = gameObject.AddComponent<SkinnedMeshRenderer>();
		combinedRenderer.updateWhenOffscreen = true;
		combinedRenderer.sharedMesh = new Mesh();
		// Merging into one submesh with the matrices applied keeps vertices in renderer order,
		// which the UV loop relies on.
		combinedRenderer.sharedMesh.CombineMeshes(combine.ToArray(), true, true);
		
		Texture2D newTexture = new Texture2D(128, 128);
		// Returns one rectangle per texture, in input order, in normalized coordinates of the
		// resized atlas.
		Rect[] rects = newTexture.PackTextures(textures.ToArray(), 0);
		
		Vector2[] uvs = combinedRenderer.sharedMesh.uv;
		Vector2[] newUV = new Vector2[uvs.Length];

		int meshIndex = 0;

		int verticesSum = 0;

		for (int i = 0; i < newUV.Length; i++) {
			// Example: vertex counts 4 and 6 map vertices 0–3 to rectangle 0 and 4–9 to rectangle
			// 1; a UV x of 0.5 in a rectangle from 0.5 to 1 becomes 0.75.
			if (i >= vertexCounts[meshIndex] + verticesSum) {
				verticesSum += vertexCounts[meshIndex];
				meshIndex++;
			}

			newUV[i].x = Mathf.Lerp (rects[meshIndex].xMin, rects[meshIndex].xMax, uvs[i].x);
			newUV[i].y = Mathf.Lerp (rects[meshIndex].yMin, rects[meshIndex].yMax, uvs[i].y);
		}
		
		Material newMaterial = new Material(Shader.Find("Diffuse"));
		newMaterial.mainTexture = newTexture;
		
		combinedRenderer.sharedMesh.uv = newUV;
		
		combinedRenderer.sharedMaterial = newMaterial;
		combinedRenderer.bones = bones.ToArray();
		combinedRenderer.sharedMesh.boneWeights = boneWeights.ToArray();
		combinedRenderer.sharedMesh.bindposes = bindPoses.ToArray();
		combinedRenderer.sharedMesh.RecalculateBounds();
	}
}
