/*
 * Writes BlurSize, turned into a fraction of the screen width and height, into the shared
 * material's "offsets" vector whenever an inspector value changes.
 */
using UnityEngine;

public class CutsceneBlur : MonoBehaviour 
{
	public float BlurSize = 1.0f;

	void Start () 
	{

	}

	void Update () 
	{
	
	}

	void OnValidate()
	{
		Material material = this.GetComponent<Renderer>().sharedMaterial;
		
		material.SetVector("offsets", new Vector4(BlurSize / Screen.width, BlurSize / Screen.height, 0.0f, 0.0f));
	}
}
