/*
 * On the first Update after Start, replaces the material of every renderer in the scene with
 * tmpMaterial. It then copies that material's shader, colours and main texture into each of the
 * renderer's materials, and clears assign so the work runs only once.
 */
using UnityEngine;

public class DebugMaterial : MonoBehaviour {
	
	public Material tmpMaterial;
	public bool assign;
		
	// Use this for initialization
	void Start () {
	
		assign = true;
	}
	
	// Update is called once per frame
	void Update () {
	
		if(!assign)return;
		
		GameObject[] objs = FindObjectsOfType(typeof(GameObject)) as GameObject[];
			
		foreach(GameObject g in objs)
		{
			if(g.GetComponent<Renderer>() != null)
			{				
				Renderer r = g.GetComponent<Renderer>();
				
				r.material = tmpMaterial;
				
				
				int iMaxMaterials = r.materials.Length;
				for(int iMat = 0; iMat < iMaxMaterials; iMat++)
				{
					Material mat = r.materials[iMat];
					mat.shader 				 = tmpMaterial.shader;
					mat.SetColor("_Color", tmpMaterial.GetColor("_Color"));
					if(mat.HasProperty("_SpecColor"))
						mat.SetColor("_SpecColor", tmpMaterial.GetColor("_SpecColor"));
				
					mat.SetTexture("_MainTex", tmpMaterial.GetTexture("_MainTex"));
						
				}
				
					
			}
		}
		// Setting assign to true again in the inspector repeats the replacement on the next frame.
		assign = false;
	}
}
