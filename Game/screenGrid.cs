/*
 * Runs each rendered camera frame through a material's shader before it is displayed.
 */
using UnityEngine;

[System.Serializable]
public class screenGrid : MonoBehaviour 
{
    public Material mat;

    public virtual void Start () 
	{
	}
	
	public virtual void Update ()
	{
	}

    public virtual void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
        // Blit binds src as the shader's _MainTex and writes the shaded result into dest.
        Graphics.Blit(src, dest, mat);
    }

    public virtual void Main() { }
}
