using UnityEngine;
using System.IO;

public class Showcase_HDScreenshots : MonoBehaviour 
{
	[Range(1,6)] public int enlarge = 1;
	[SerializeField] private KeyCode screenshotKey = KeyCode.F8;

	void Awake()
	{
		// Stays disabled unless the CameraFollow on this object allows debug functions.
		if(!GetComponent<CameraFollow>().allowDebugFunctions)
		{
			this.enabled = false;
		}
	}

	public static string ScreenShotName() 
	{
		// Names resolve to the second, so two shots in the same second share a name. The file goes
		// in the screenshots folder beside the data path, which Update creates.
		return string.Format("{0}/../screenshots/Screen_{1}.png", Application.dataPath, System.DateTime.Now.ToString("MM-dd-yyyy_HH-mm-ss"));
	}
 	
	void Update() 
	{
		if (Input.GetKeyDown(screenshotKey)) 
		{
			// Screenshot file's name
			string name = ScreenShotName();
 
			// If folder doesn't exists, create it
			if (!Directory.Exists(Application.dataPath + "/../screenshots/")) 
			{
				Directory.CreateDirectory(Application.dataPath + "/../screenshots/");
			}
 
			// Take a screenshot
			Application.CaptureScreenshot(name, enlarge);
			Debug.Log(string.Format("Took screenshot to: {0}", name));
		}
	}
}
