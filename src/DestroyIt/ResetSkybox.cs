using UnityEngine;

namespace DestroyIt
{
    /// <summary>
    /// Only skyboxes exposing _Blend are changed; the component removes itself after one pass.
    /// </summary>
    public class ResetSkybox : MonoBehaviour {

	    // Resets the skybox at the beginning of a new scene.  It's possible this could stop the "pink skybox" issue.

	    private void Start()
	    {
	        // fix pink skybox here
	        if (RenderSettings.skybox != null && RenderSettings.skybox.HasProperty("_Blend"))
	            RenderSettings.skybox.SetFloat("_Blend", 0f);

	        Destroy(this);
	    }
	}
}
