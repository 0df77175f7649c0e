/*
 * Stores a renderer, which falls back to the GameObject's own renderer, and the material at
 * colorMaterialIndex, exposes both through read-only properties, and then disables itself.
 */
using UnityEngine;

public class RootGODelegator : MonoBehaviour
{
    public Renderer renderer = null;
    public int colorMaterialIndex = 0;

    Material colorMaterial = null;


    public Renderer Render { get { return renderer; } }
    public Material ColorMaterial { get { return colorMaterial; } }


    private void Awake()
    {
        if (renderer == null)
            renderer = base.renderer;
        // If the index is outside the renderer's materials array, ColorMaterial stays null.
        if ( renderer != null && renderer.materials.Length > colorMaterialIndex )
            colorMaterial = renderer.materials[colorMaterialIndex];
        enabled = false;
    }
}
