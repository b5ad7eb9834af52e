/*
 * Swaps the shader on the materials of given mesh renderers and applies the configured float
 * properties, optionally recording each renderer's material array. CachedMesh pairs a mesh object
 * with those recorded arrays so both can be destroyed together, and cacheParent is a holder object
 * created on first use that survives scene loads.
 */
using System.Collections.Generic;
using UnityEngine;

public class MeshShaderReplacer : MonoBehaviour {
	private static Transform _cacheParent;

	[SerializeField] private Shader				_shader	 = null;
	[SerializeField] private StringFloatPair[]	_floats	 = null;
	
	public static Transform cacheParent {
		get {
			if (_cacheParent == null) {
				GameObject go = new GameObject("HudMeshCache");
				_cacheParent = go.transform;
				DontDestroyOnLoad(go);
			}
			return _cacheParent;
		}
	}

	public Shader shader {
		get { return _shader; }
	}

	[System.Serializable]
	public struct StringFloatPair {
		public string	s;
		public float	f;
	}
	
	public class CachedMesh {
		public GameObject mesh;
		public Dictionary<MeshRenderer, Material[]> mats = new Dictionary<MeshRenderer, Material[]>();

		/// <summary>
		/// Must run at most once: it leaves mats null, so a second call fails in the loop.
		/// </summary>
		public virtual void Cleanup() {
			Destroy(mesh);
			foreach (KeyValuePair<MeshRenderer, Material[]> kv in mats) {
				for (int i = 0; i < kv.Value.Length; i++) {
					Destroy(kv.Value[i]);
				}
			}
			mesh = null;
			mats = null;
		}
	}

	public void ReplaceShaders(MeshRenderer[] meshes, Dictionary<MeshRenderer, Material[]> output = null) {
		for (int i = 0; i < meshes.Length; i++) {
			// Reading materials gives this renderer its own material instances, so shared
			// materials stay untouched and these copies need destroying later.
			Material[] mats = meshes[i].materials;
			if (output != null) {
				output[meshes[i]] = mats;
			}
			for (int m = 0; m < mats.Length; m++) {
				mats[m].shader = _shader;
				
				for (int j = 0; j < _floats.Length; j++) {
					mats[m].SetFloat(_floats[j].s, _floats[j].f);
				}
			}
		}
	}

	public void CleanupMaterials(MeshRenderer[] meshes) {
		foreach (MeshRenderer mesh in meshes) {
			foreach (Material mat in mesh.materials) {
				Destroy(mat);
			}
		}
	}
}
