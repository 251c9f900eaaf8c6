using TMPro;
using UnityEngine;

// Menus and game flow: the UI itself is built by BuildCamera; this part adds the screenshot tool
// and reports the graphics panel's resolution label.
public static partial class Scenes
{
    // The screenshot tool on a camera, working only when its CameraFollow allows debug functions.
    public static Showcase_HDScreenshots Screenshots(GameObject camera, bool allowDebugFunctions)
    {
        camera.GetComponent<CameraFollow>().allowDebugFunctions = allowDebugFunctions;
        return camera.AddComponent<Showcase_HDScreenshots>();
    }

    static partial void PlaceMenus(int index)
    {
        Screenshots(MainCamera, true);
        Texts["resolution"] = Get<TextMeshProUGUI>(UI.resolutionScrollbar.GetComponent<ResolutionLevelControl>(), "resolutionStringDisplay");
    }
}
