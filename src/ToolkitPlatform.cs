using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Toolkit platform.
/// Selects the sprite platform from the camera's target resolution, then loads the first scene.
/// </summary>
public class ToolkitPlatform : MonoBehaviour {
    public enum PlatformList {
        /// <summary>
        /// 1x resolution.  
        /// Will choose 1x sprites at runtime.  
        /// This is not recommended unless you have pixel art.
        /// </summary>
        x1,
        /// <summary>
        /// 2x resolution.  
        /// Common name for this is iPhone retina.
        /// </summary>
        x2,
        /// <summary>
        /// 4x resolution.  
        /// Common name for this is iPad retina display.
        /// </summary>
        x4
    }

    /// <summary>
    /// Selected platform specifier.
    /// </summary>
    private PlatformList platforms;

    /// <summary>
    /// The platform is set before the first scene loads so its sprite collections use the chosen
    /// resolution.
    /// </summary>
    private void Awake()
    {
        // Calculate platform based on TargetResolution.  
        if (tk2dCamera.Instance.TargetResolution.y < (768)) { platforms = PlatformList.x2; }
        else { platforms = PlatformList.x4; }

        // Heights under 768 use 2x sprites, 768 and up use 4x: 640 gives 2x, 1536 gives 4x. x1 is
        // never chosen here.
        switch (platforms) {
            case PlatformList.x1: tk2dSystem.CurrentPlatform = "1x"; break;
            case PlatformList.x2: tk2dSystem.CurrentPlatform = "2x"; break;
            case PlatformList.x4: tk2dSystem.CurrentPlatform = "4x"; break;
        }
        // Load the next scene.
        SceneManager.LoadScene("Prepare");
    }
}
