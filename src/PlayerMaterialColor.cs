using UnityEngine;

/// <summary>
/// Paints a menu preview model in the player's colour.
/// </summary>
public class PlayerMaterialColor : MonoBehaviour
{
	public Renderer[] coloredRenderers;
	private Color playerColor = Color.white;

	public Color PlayerColor
	{
		get { return playerColor; }
	}

	public void SetPlayerColor(Color color)
	{
		playerColor = color;
		foreach (Renderer coloredRenderer in coloredRenderers)
		{
			coloredRenderer.material.color = color;
		}
	}
}
