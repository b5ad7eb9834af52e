/*
 * Each frame, offsets the second material's texture left by elapsed time times speed.
 */
using UnityEngine;

public class XB1LoaderAnimation : MonoBehaviour  {

    public Renderer innerRenderer;
    public string texturePropertyName = "_Main";
    public float speed = 1;
    
	void Start () {
	}

	void Update () {
        innerRenderer.materials[1].SetTextureOffset(texturePropertyName, (Vector2)(Vector3.left * Time.time * speed));
	}
}
