/*
 * Gathers the distinct shared materials of all mesh and skinned mesh renderers and sorts them by
 * render queue in Load. Set then spreads their queues apart by list position, so it depends on the
 * list Load builds.
 */
using UnityEngine;
using System.Collections.Generic;

public class MaterialQueque : MonoBehaviour {

	[System.Serializable]
	public class qMaterial{
		public Material material;
		public int queque;
	}

	public List<qMaterial> List;

	public MaterialQueque(){

	}

	public void Load(){
		List.Clear();

		List<Material> materials = new List<Material>();

		MeshRenderer[] meshRenderers = FindObjectsOfType<MeshRenderer>();
		SkinnedMeshRenderer[] skinnedMeshRenderers = FindObjectsOfType<SkinnedMeshRenderer>();


		foreach (MeshRenderer rend in meshRenderers){
			materials.AddRange(rend.sharedMaterials);
		}
		foreach (SkinnedMeshRenderer rend in skinnedMeshRenderers){
			materials.AddRange(rend.sharedMaterials);
		}
			

		Utils.RemoveDuplicates<Material>(ref materials);

		foreach (Material mat in materials){


			qMaterial newQmat = new qMaterial();
			newQmat.material = mat;
			newQmat.queque = mat.renderQueue;

			List.Add(newQmat);
		}



		List.Sort( (qMaterial x, qMaterial y) => x.queque.CompareTo(y.queque));
	}

	public void Set(){
		for (int i = 0; i < List.Count; i++){
			// Example: the third entry (i = 2) with a shader queue of 2000 gets 2002, so materials
			// that shared a queue become distinct in sorted order.
			List[i].material.renderQueue = List[i].material.shader.renderQueue + i;
		}
	}
}
