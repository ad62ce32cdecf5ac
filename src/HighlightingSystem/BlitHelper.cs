/*
 * Copies the camera's rendered image to the destination unchanged, in edit mode as well.
 */
namespace HighlightingSystem
{
	using UnityEngine;

	[ExecuteInEditMode]
	[RequireComponent(typeof(Camera))]
	public class BlitHelper : MonoBehaviour 
	{
		void OnRenderImage(RenderTexture src, RenderTexture dst) 
		{
			Graphics.Blit(src, dst);
		}
	}

}
