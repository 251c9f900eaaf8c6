using UnityEngine;

// Shows and hides the sign dialog; it starts hidden.
public class DialogManager : MonoBehaviour
{
    [SerializeField]
    private GameObject dialog;

    void Start()
    {
        dialog.SetActive(false);
    }

    public void ShowDialog()
    {
        dialog.SetActive(true);
    }

    public void HideDialog()
    {
        dialog.SetActive(false);
    }
}
