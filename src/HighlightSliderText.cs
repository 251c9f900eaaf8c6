/*
 * Keeps the Animator's Selected bool true only while the UIManager's EventSystem has the assigned
 * slider selected, and sets it false every frame otherwise. The UIManager must sit on the main
 * camera.
 */
using UnityEngine; 
using UnityEngine.UI; 
using TMPro; 
 
public class HighlightSliderText : MonoBehaviour 
{ 
    [SerializeField] private GameObject associatedSlider; 
 
    private Animator uiAnim; 
    private UIManager ui; 
 
    void Awake() 
    { 
		uiAnim = GetComponent<Animator>(); 
		ui = Camera.main.GetComponent<UIManager>(); 
    } 
 
    void Update() 
    { 
        if (gameObject.activeSelf) 
        { 
            if (ui.mainEventSystem.currentSelectedGameObject == associatedSlider) 
            { 
                uiAnim.SetBool("Selected", true); 
            } 
            else 
            { 
                uiAnim.SetBool("Selected", false); 
            } 
        } 
    } 
} 
