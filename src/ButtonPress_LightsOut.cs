using UnityEngine;

// A lights-out button: stepping on it toggles it and its linked buttons. The puzzle is solved
// when no button in the scene's set is lit.
public class ButtonPress_LightsOut : MonoBehaviour
{
    public bool lit;
    [SerializeField]
    private ButtonPress_LightsOut[] linkedButtons;
    [SerializeField]
    private Material litMaterial;
    [SerializeField]
    private Material unlitMaterial;

    private bool startingLit;
    private Renderer render;

    void Start()
    {
        render = GetComponentInChildren<Renderer>();
        startingLit = lit;
        ShowState();
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            Toggle();

            for (int i = 0; i < linkedButtons.Length; i++)
            {
                linkedButtons[i].Toggle();
            }

            SceneManager_Two scene = GameObject.FindGameObjectWithTag("SceneManager").GetComponent<SceneManager_Two>();
            if (scene.CheckForLightsOutComplete())
            {
                scene.LightsOutCompleted();
            }
        }
    }

    void Toggle()
    {
        lit = !lit;
        ShowState();
    }

    public void ResetButtonState()
    {
        lit = startingLit;
        ShowState();
    }

    void ShowState()
    {
        render.material = lit ? litMaterial : unlitMaterial;
    }
}
