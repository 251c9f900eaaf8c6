/*
 * Each frame, sets the Animator's Selected bool to true only while the UIManager's EventSystem has
 * the assigned UI object selected, and to false otherwise.
 */
using UnityEngine; 
using UnityEngine.UI; 
using TMPro; 
 
public class AnimateParentText : MonoBehaviour 
{ 
    [SerializeField] private GameObject associatedUIObject; 
 
    private Animator uiAnim; 
    private UIManager ui; 
 
    void Awake() 
    { 
		uiAnim = GetComponent<Animator>(); 
		// Requires a UIManager on the main camera when Awake runs.
		ui = Camera.main.GetComponent<UIManager>(); 
    } 
 
    void Update() 
    { 
        if (gameObject.activeSelf) 
        { 
            if (ui.mainEventSystem.currentSelectedGameObject == associatedUIObject) 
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
