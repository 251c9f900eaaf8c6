/*
 * Drives a stepped scrollbar with one step per available screen resolution, stores the choice in
 * GameManager's temp fields and shows its width x height. OnEnable loads the saved scrollbar value
 * and index, and SetResolution then moves the temp index one step per value change.
 */
using UnityEngine; 
using UnityEngine.UI; 
using TMPro; 
 
public class ResolutionLevelControl : MonoBehaviour 
{ 
    private Scrollbar mainScrollbar; 
	private float currentScrollbarValue;

    [SerializeField] private TextMeshProUGUI resolutionStringDisplay;
 
	/// <summary>
	/// Stays false until OnEnable has written the saved value, so a SetResolution call made while
	/// that value is assigned changes nothing.
	/// </summary>
	private bool canSetSlider = false;

    void Awake() 
    { 
		mainScrollbar = GetComponent<Scrollbar>(); 
    }

	void OnEnable()
	{
		mainScrollbar = GetComponent<Scrollbar>(); 
		currentScrollbarValue = GameManager.instance.resolutionScrollbar;
		mainScrollbar.value = GameManager.instance.resolutionScrollbar;
		mainScrollbar.numberOfSteps = Screen.resolutions.Length;
		resolutionStringDisplay.text = Screen.resolutions[GameManager.instance.resolutionSelected].width + " x " + Screen.resolutions[GameManager.instance.resolutionSelected].height;
		canSetSlider = true;
	}

	void OnDisable()
	{
		canSetSlider = false;
	}

    public void SetResolution() 
    { 
		if (!canSetSlider)
		{
			return;
		}

		// Only the direction of the change counts, so a jump of several steps still moves the
		// index by one.
		if (mainScrollbar.value > currentScrollbarValue)
		{
			GameManager.instance.tempResolutionSelected += 1;
		}
		if (mainScrollbar.value < currentScrollbarValue)
		{
			GameManager.instance.tempResolutionSelected -= 1;
		}
			
        currentScrollbarValue = mainScrollbar.value;
        GameManager.instance.tempResolutionScrollbar = mainScrollbar.value;
		resolutionStringDisplay.text = Screen.resolutions[GameManager.instance.tempResolutionSelected].width + " x " + Screen.resolutions[GameManager.instance.tempResolutionSelected].height;

		GameManager.instance.settingHaveChangedFromOriginal = true;
    } 
} 
