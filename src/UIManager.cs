/*
 * Drives the in-game heads-up display and every menu layer drawn over it. This covers the health,
 * coin and crystal counters, dialog boxes with yes/no choices, screen fades, the race countdown
 * and results, the title and story sequences, signs, timed message prompts and the pause and
 * options screens. Awake puts every panel into a known shown or hidden state. Start picks up the
 * scene manager that matches the current level, and Update refreshes the counters each frame from
 * the player's Health and from GameManager. Most visible changes run as coroutines that pair a
 * LeanTween scale, rotate or alpha tween with a WaitForSeconds of the same length, then switch
 * objects on or off once the tween is done. Menu transitions share canTransition, the three
 * sub-panel flags and GameManager.optionsMenuOpen, so Cancel in Update knows which layer to close
 * and is ignored while a transition is still animating.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

/// <summary>
/// Holds references to the UI objects assigned in the Inspector. Most public methods just start a
/// coroutine, so several animations can overlap unless a method cancels the earlier tween itself,
/// as the counter and navigation methods do.
/// </summary>
public class UIManager: MonoBehaviour
{
    #region Private Variables
    /// <summary>
    /// Found through the Player tag in Awake. Its currentHealth feeds the bar and the counter, and
    /// its GameObject also supplies the PlayerMove component that signs lock and unlock.
    /// </summary>
    private Health playerHealth;
    /// <summary>
    /// Health value last written to healthCounter. Update compares against it, so the spin and the
    /// text change happen only on frames where health has actually changed.
    /// </summary>
    private float lastHealth;

    /// <summary>
    /// Start looks up only the manager that matches GameManager.instance.level, so in any one scene
    /// at most one of these four fields is set and the rest stay null.
    /// </summary>
    private SceneManager_Hub managerHub;
    private SceneManager_One managerOne;
    private SceneManager_Two managerTwo;
    private SceneManager_Three managerThree;

    /// <summary>
    /// Set false while any options coroutine is animating and set true again at its end.
    /// HandleMenuNavigation ignores Cancel while it is false, so a second close cannot begin in the
    /// middle of a transition.
    /// </summary>
    private bool canTransition = true;
    /// <summary>
    /// The sub-panel coroutines set these flags on open and clear them on close. Cancel closes
    /// whichever sub-panel is flagged, or the root options panel when none is.
    /// </summary>
    private bool graphicsOptionsOpen = false;
    private bool soundOptionsOpen = false;
    private bool inputOptionsOpen = false;
    #endregion

    #region Public Variables

    /// <summary>
    /// Used both to set the selected button for keyboard and gamepad navigation and to reach the
    /// KeyboardInputModule, whose allowInput is switched off during options transitions.
    /// </summary>
    public EventSystem mainEventSystem;

    [Header("Canvas")]
    public GameObject mainCanvas;

    public GameObject optionsCanvas;
    /// <summary>
    /// CanvasGroup whose alpha is tweened for every fade, while fadeImage supplies the color laid
    /// over the screen.
    /// </summary>
    [SerializeField]
    private CanvasGroup fadeMask;
    [SerializeField]
    private GameObject titleCanvas;
    [SerializeField]
    private RawImage fadeImage;
    [SerializeField]
    private GameObject navigationCanvas;
    [SerializeField]
    private GameObject defaultConfirmationCanvas;

    [Header("Main Canvas Assignments")]
    [SerializeField]
    private EnergyBar healthBar;
    [SerializeField]
    private TextMeshProUGUI healthCounter;
    [SerializeField]
    private TextMeshProUGUI coinsCounter;
    [SerializeField]
    private TextMeshProUGUI platinumCoinsCounter;
    [SerializeField]
    private TextMeshProUGUI crystalsCounter;
    [SerializeField]
    private GameObject dialogPanel;
    [SerializeField]
    private TextMeshProUGUI dialogText;
    [SerializeField]
    private GameObject dialogYes;
    [SerializeField]
    private GameObject dialogNo;
    [SerializeField]
    private GameObject activationPrompt;
    /// <summary>
    /// Letters of the crystal-collected banner. Awake activates the parent of element 0 and hides
    /// each letter, so the array must hold at least one element.
    /// </summary>
    [SerializeField]
    private GameObject[] collectedTextLetters;
    [SerializeField]
    private TextMeshProUGUI raceCountdown;
    [SerializeField]
    private TextMeshProUGUI raceTimeDisplay;
    [SerializeField]
    private TextMeshProUGUI raceLapCounter;
    [SerializeField]
    private GameObject raceFinished;
    [SerializeField]
    private GameObject raceFinishedSlow;
    [SerializeField]
    private GameObject pausePanel;
    public GameObject signImage;
    [SerializeField]
    private GameObject updatePrompt;

    /// <summary>
    /// Cached in Awake from updatePrompt, so the fade callback can rewrite the text color's alpha
    /// at every tween step without looking the component up again.
    /// </summary>
    private TextMeshProUGUI updateTextObject;

    [SerializeField]
    [Header("Sound Effects")]
    private AudioClip countdown;
    [SerializeField]
    private AudioClip countdownGo;

    [SerializeField]
    [Header("Main Pause Panel Buttons")]
    private GameObject resumeButton;
    [SerializeField]
    private GameObject optionsButton;

    [Header("Options Object Panels")]
    [SerializeField]
    private TextMeshProUGUI optionsTitle;
    [SerializeField]
    private GameObject optionsPanel;
    [SerializeField]
    private GameObject soundPanel;
    [SerializeField]
    private GameObject graphicsPanel;
    [SerializeField]
    private GameObject inputPanel;

    [Header("Options Button Assignments")]
    [SerializeField]
    private GameObject closeOptionsButton;
    [SerializeField]
    private GameObject soundButton;
    [SerializeField]
    private GameObject graphicsButton;
    [SerializeField]
    private GameObject inputMapButton;
    public Toggle fullscreenToggle;
    public Scrollbar resolutionScrollbar;
    [SerializeField]
    private GameObject backFromSound;
    [SerializeField]
    private GameObject backFromGraphics;
    [SerializeField]
    private GameObject backFromInput;

    [Header("Navigation")]
    [SerializeField]
    private GameObject navigationButtonsPanel;
    [SerializeField]
    private RawImage movementButton;
    [SerializeField]
    private RawImage acceptButton;
    [SerializeField]
    private RawImage cancelButton;
    [SerializeField]
    private Texture2D keyboardMovement;
    [SerializeField]
    private Texture2D gamepadMovement;
    [SerializeField]
    private Texture2D keyboardEnter;
    [SerializeField]
    private Texture2D gamepadEnter;
    [SerializeField]
    private Texture2D keyboardCancel;
    [SerializeField]
    private Texture2D gamepadCancel;

    [Header("Title Sequence")]
    [SerializeField]
    private GameObject titleLogo;
    [SerializeField]
    private GameObject studioLogo;
    [SerializeField]
    private TextMeshProUGUI titleStoryText;
    [SerializeField]
    private GameObject pressEnterStoryPrompt;
    [SerializeField]
    private GameObject titleMenuPanel;
    [SerializeField]
    private GameObject titleOptionsButton;
    [SerializeField]
    private GameObject titleStartButton;
    [SerializeField]
    private GameObject buildNumber;
    [SerializeField]
    private GameObject titleUpdateDialog;
    /// <summary>
    /// Cached in Awake from titleUpdateDialog for the same reason as updateTextObject.
    /// </summary>
    private TextMeshProUGUI titleUpdateText;

    /// <summary>
    /// Set false when either typing coroutine starts. It is set true when TypeDialogText writes its
    /// last letter or when ShowFullDialogMessage skips ahead; TypeTitleText never sets it back to
    /// true.
    /// </summary>
    [HideInInspector]
    public bool finishedTypingDialog = false;
    /// <summary>
    /// The running TypeDialogText instance, stored so that ShowFullDialogMessage stops that exact
    /// coroutine.
    /// </summary>
    private IEnumerator typingRoutine;
    /// <summary>
    /// Kept so a show can stop a hide still waiting to deactivate the navigation canvas.
    /// </summary>
    private IEnumerator navigationHideRoutine;
    #endregion

    // Use this for initialization
    void Awake()
    {
        // Fetched first because lastHealth and the counter text at the end of Awake both read from
        // it.
        playerHealth = GameObject.FindGameObjectWithTag("Player").GetComponent<Health>();
        updateTextObject = updatePrompt.GetComponent<TextMeshProUGUI>();

        //set staring conditions
        navigationCanvas.SetActive(false);
        navigationButtonsPanel.SetActive(false);
        // The confirmation canvas is made non-interactable as well as inactive, so reactivating
        // the object alone does not make its buttons selectable.
        defaultConfirmationCanvas.GetComponent<CanvasGroup>().interactable = false;
        defaultConfirmationCanvas.SetActive(false);

        // The HUD starts visible, and the title canvas and all menus start hidden. ShowTitleCanvas
        // and ToggleToMainCanvas swap the two canvases later.
        mainCanvas.SetActive(true);
        healthBar.gameObject.SetActive(true);
        coinsCounter.transform.parent.gameObject.SetActive(true);
        platinumCoinsCounter.transform.parent.gameObject.SetActive(true);
        crystalsCounter.transform.parent.gameObject.SetActive(true);

        optionsCanvas.SetActive(false);
        optionsCanvas.GetComponent<CanvasGroup>().interactable = false;
        titleCanvas.GetComponent<CanvasGroup>().interactable = false;
        titleCanvas.SetActive(false);
        // The fade mask starts fully clear and inactive. Fade and ShowTitleCanvas set its alpha
        // explicitly before showing it.
        fadeMask.alpha = 0;
        fadeMask.gameObject.SetActive(false);

        titleMenuPanel.SetActive(false);

        signImage.SetActive(false);
        updatePrompt.SetActive(false);
        dialogPanel.SetActive(false);
        activationPrompt.SetActive(false);

        dialogYes.SetActive(false);
        dialogNo.SetActive(false);

        // Turns on the shared parent of the letters while each letter stays hidden, so
        // AnimateCrystalsCollectedText only has to switch the letters themselves.
        collectedTextLetters[0].transform.parent.gameObject.SetActive(true);

        for (int i = 0; i < collectedTextLetters.Length; i++)
        {
            collectedTextLetters[i].SetActive(false);
        }

        raceCountdown.gameObject.SetActive(false);
        raceTimeDisplay.gameObject.SetActive(false);
        raceLapCounter.gameObject.SetActive(false);
        raceFinished.SetActive(false);
        raceFinishedSlow.SetActive(false);

        pausePanel.SetActive(false);
        optionsPanel.SetActive(false);
        soundPanel.SetActive(false);
        graphicsPanel.SetActive(false);
        // The ControlMapper is closed before its panel is deactivated, so it starts closed.
        // AnimateInputOptions opens it again whenever the input panel is shown.
        inputPanel.GetComponent<Rewired.UI.ControlMapper.ControlMapper>().Close(false);
        inputPanel.SetActive(false);

        // Clears any selection, so no button is highlighted until a menu selects one.
        mainEventSystem.SetSelectedGameObject(null);

        titleUpdateText = titleUpdateDialog.GetComponent<TextMeshProUGUI>();
        titleUpdateDialog.SetActive(false);

        //only set to false during intro
        titleLogo.SetActive(false);
        studioLogo.SetActive(false);
        titleStoryText.gameObject.SetActive(false);
        pressEnterStoryPrompt.SetActive(false);

        buildNumber.SetActive(false);

        // Seeding lastHealth here stops Update from spinning the counter on the first frame.
        lastHealth = playerHealth.currentHealth;
        healthCounter.text = playerHealth.currentHealth.ToString();

        // The navigation hints start with keyboard textures. SetButtonsGamepad swaps all three at
        // once.
        SetButtonsKeyboard();
    }

    private void Start()
    {
        // Each branch finds the object tagged SceneManager and takes the component type for that
        // level. Only the branch matching the current level runs.
        if (GameManager.instance.level == GameManager.activeScene.MainHub)
        {
            managerHub = GameObject.FindGameObjectWithTag("SceneManager").GetComponent<SceneManager_Hub>();
        }

        if (GameManager.instance.level == GameManager.activeScene.LevelOne)
        {
            managerOne = GameObject.FindGameObjectWithTag("SceneManager").GetComponent<SceneManager_One>();
        }

        if (GameManager.instance.level == GameManager.activeScene.LevelTwo)
        {
            managerTwo = GameObject.FindGameObjectWithTag("SceneManager").GetComponent<SceneManager_Two>();
        }

        if (GameManager.instance.level == GameManager.activeScene.LevelThree)
        {
            managerThree = GameObject.FindGameObjectWithTag("SceneManager").GetComponent<SceneManager_Three>();
        }

        // Sets the bar's range from 0 to the player's original health. For example, originalHealth
        // 5 with currentHealth 3 shows the bar at 3 of 5.
        healthBar.valueMax = playerHealth.originalHealth;
        healthBar.valueMin = 0;
    }

    // Update is called once per frame
    void Update()
    {
        // The counters are rewritten every frame from their sources, so the numbers stay correct
        // even when no Animate method is called.
        healthBar.valueCurrent = playerHealth.currentHealth;
        coinsCounter.text = GameManager.instance.currentCoins.ToString();
        platinumCoinsCounter.text = GameManager.instance.platinumCoins.ToString();
        crystalsCounter.text = GameManager.instance.currentCrystals.ToString();
        // Animate when player health is updated

        if ((playerHealth.currentHealth != lastHealth) && !playerHealth.dead)
        {
            // Spins the counter one full turn in 0.65 s on any frame where health differs from the
            // last shown value and the player is not dead. While the player is dead, the text and
            // lastHealth keep their old values.
            LeanTween.rotateAroundLocal(healthCounter.gameObject, Vector3.up, 360, 0.65f).setEase(LeanTweenType.easeInOutQuad);

            healthCounter.text = playerHealth.currentHealth.ToString();
            lastHealth = playerHealth.currentHealth;
        }

        // raceTimeDisplay is active only between RaceStart and RaceFinish, so its activeSelf gates
        // both race read-outs. The lap figures come from managerOne.
        if (raceTimeDisplay.gameObject.activeSelf)
        {
            raceTimeDisplay.text = "Race Time: " + GameManager.instance.ConvertFloatToTime(GameManager.instance.raceTime);
            raceLapCounter.text = "Lap: " + managerOne.currentLap + " / " + managerOne.totalLaps;
        }

        // While options are open, Cancel goes to the options stack. Otherwise Cancel only resumes
        // the game, and only when the game is paused.
        if (GameManager.instance.optionsMenuOpen)
        {
            HandleMenuNavigation();
        }
        else
        {
            if (Rewired.ReInput.players.GetPlayer(0).GetButtonDown("Cancel") && GameManager.instance.gamePaused)
            {
                Button_ResumeGame();
            }
        }
    }

    /// <summary>
    /// Closes one menu layer per Cancel press. StartCoroutine runs the chosen close coroutine up to
    /// its first yield at once, which sets canTransition false, so further presses are ignored
    /// until that animation ends. The sub-panel flags are cleared only after the wait, so the
    /// checks that follow in this method still see the same flag.
    /// </summary>
    private void HandleMenuNavigation()
    {
        if (Rewired.ReInput.players.GetPlayer(0).GetButtonDown("Cancel") && canTransition)
        {
            if (!graphicsOptionsOpen && !soundOptionsOpen && !inputOptionsOpen)
            {
                Button_CloseOptions();
            }

            if (graphicsOptionsOpen)
            {
                Button_CloseGraphics();
            }

            if (soundOptionsOpen)
            {
                Button_CloseSound();
            }

            if (inputOptionsOpen)
            {
                Button_CloseInputMap();
            }
        }
    }

    /// <summary>
    /// Cancels an unfinished pop on the counter and resets it to scale 1 first. Rapid pickups
    /// therefore restart from normal size instead of growing from a scale already partway up.
    /// </summary>
    public void AnimateCoinCounter()
    {
        if (LeanTween.isTweening(coinsCounter.gameObject))
        {
            LeanTween.cancel(coinsCounter.gameObject);
            coinsCounter.transform.localScale = Vector3.one;
        }

        StartCoroutine(AnimateCoins());
    }

    /// <summary>
    /// The pop lasts 0.2 s: 0.1 s up to 1.3x, then 0.1 s back to 1. The wait matches the first
    /// tween, so the shrink begins as the grow ends.
    /// </summary>
    IEnumerator AnimateCoins()
    {
        //scale up
        LeanTween.scale(coinsCounter.gameObject, new Vector3(1.3f, 1.3f, 1.3f), 0.1f)
            .setEase(LeanTweenType.easeInQuad);
        yield return new WaitForSeconds(0.1f);

        //scale down
        LeanTween.scale(coinsCounter.gameObject, Vector3.one, 0.1f)
            .setEase(LeanTweenType.easeOutQuad);
    }

    /// <summary>
    /// Same cancel-and-restart pattern as AnimateCoinCounter, applied to the platinum counter.
    /// </summary>
    public void AnimatePlatinumCoinCounter()
    {
        if (LeanTween.isTweening(platinumCoinsCounter.gameObject))
        {
            LeanTween.cancel(platinumCoinsCounter.gameObject);
            platinumCoinsCounter.transform.localScale = Vector3.one;
        }

        StartCoroutine(AnimatePlatinumCoins());
    }

    IEnumerator AnimatePlatinumCoins()
    {
        //scale up
        LeanTween.scale(platinumCoinsCounter.gameObject, new Vector3(1.3f, 1.3f, 1.3f), 0.1f)
            .setEase(LeanTweenType.easeInQuad);
        yield return new WaitForSeconds(0.1f);

        //scale down
        LeanTween.scale(platinumCoinsCounter.gameObject, Vector3.one, 0.1f)
            .setEase(LeanTweenType.easeOutQuad);
    }

    /// <summary>
    /// Also starts the letter-by-letter collected banner, which runs alongside the counter pop.
    /// </summary>
    public void AnimateCrystalCounter()
    {
        if (LeanTween.isTweening(crystalsCounter.gameObject))
        {
            LeanTween.cancel(crystalsCounter.gameObject);
            crystalsCounter.transform.localScale = Vector3.one;
        }

        StartCoroutine(AnimateCrystals());
        StartCoroutine(AnimateCrystalsCollectedText());
    }

    /// <summary>
    /// A larger, slower pop than the coins: 0.5 s up to 2x, then 0.25 s back, 0.75 s in all.
    /// </summary>
    IEnumerator AnimateCrystals()
    {
        //scale up
        LeanTween.scale(crystalsCounter.gameObject, new Vector3(2, 2, 2), 0.5f)
            .setEase(LeanTweenType.easeInQuad);
        yield return new WaitForSeconds(0.5f);

        //scale down
        LeanTween.scale(crystalsCounter.gameObject, Vector3.one, 0.25f)
            .setEase(LeanTweenType.easeOutQuad);
    }

    /// <summary>
    /// Runs in three phases. Letters first shrink in one at a time from 10x, then pulse to 1.2x in
    /// a running wave twice, then each shrinks to zero and is hidden. With n letters this takes
    /// about 0.08n + 2(0.05n + 0.2) + 0.05n seconds; for 9 letters that is 0.72 + 1.3 + 0.45 = 2.47
    /// s, plus frame rounding.
    /// </summary>
    IEnumerator AnimateCrystalsCollectedText()
    {
        Vector3 letterScale = Vector3.one;
        Vector3 preScale = new Vector3(10, 10, 10);
        Vector3 pulseScale = new Vector3(1.2f, 1.2f, 1.2f);

        //scale in text letters
        for (int i = 0; i < collectedTextLetters.Length; i++)
        {
            // The start scale is set before activation, so a letter never shows for a frame at
            // normal size.
            collectedTextLetters[i].transform.localScale = preScale;

            collectedTextLetters[i].SetActive(true);
            LeanTween.scale(collectedTextLetters[i], letterScale, 0.075F);
            yield return new WaitForSeconds(0.08f);
        }

        //pulse the letters twice
        for(int i = 0; i < 2; i++)
        {
            for (int l = 0; l < collectedTextLetters.Length; l++)
            {
                LeanTween.scale(collectedTextLetters[l], pulseScale, 0.05f);
                // Each letter's return tween starts as the next letter begins to grow, which gives
                // the wave.
                yield return new WaitForSeconds(0.05f);
                LeanTween.scale(collectedTextLetters[l], letterScale, 0.05f);
            }

            yield return new WaitForSeconds(0.2f);
        }
        //scale out text letters
        for (int i = 0; i < collectedTextLetters.Length; i++)
        {
            // A letter is deactivated only after its 0.05 s shrink has finished.
            LeanTween.scale(collectedTextLetters[i], Vector3.zero, 0.05f);
            yield return new WaitForSeconds(0.05f);
            collectedTextLetters[i].SetActive(false);
        }
    }

    /// <summary>
    /// Looks up the prompt's TextMeshProUGUI on every call. The text remains after
    /// HideActivationPrompt, and the next call replaces it.
    /// </summary>
    public void ShowActivationPrompt(string message)
    {
        activationPrompt.GetComponent<TextMeshProUGUI>().text = message;
        activationPrompt.SetActive(true);
    }

    public void HideActivationPrompt()
    {
        activationPrompt.SetActive(false);
    }

    /// <summary>
    /// Turns off interaction on the main canvas and clears the text before the 0.5 s scale-in, so
    /// no earlier message shows while the window grows.
    /// </summary>
    public void ShowDialogWindow()
    {
        mainCanvas.GetComponent<CanvasGroup>().interactable = false;
        dialogText.text = string.Empty;
        dialogPanel.transform.localScale = Vector3.zero;
        dialogPanel.SetActive(true);

        LeanTween.scale(dialogPanel, Vector3.one, 0.5f)
            .setEase(LeanTweenType.easeInOutQuad);
    }

    public void HideDialogWindow()
    {
        StartCoroutine(HideDialog());
    }

    /// <summary>
    /// Waits out the 0.5 s shrink before clearing the text and deactivating the panel, so the text
    /// stays visible while the window closes.
    /// </summary>
    IEnumerator HideDialog()
    {
        LeanTween.scale(dialogPanel, Vector3.zero, 0.5f)
            .setEase(LeanTweenType.easeInOutQuad);
        yield return new WaitForSeconds(0.5f);

        dialogText.text = string.Empty;
        dialogPanel.SetActive(false);
    }

    /// <summary>
    /// Stores the coroutine before starting it, so ShowFullDialogMessage can stop this instance.
    /// </summary>
    public void UpdateDialogMessage(string dialog, float letterWaitTime)
    {
        typingRoutine = TypeDialogText(dialog, letterWaitTime);
        StartCoroutine(typingRoutine);
    }

    /// <summary>
    /// Appends one character per step and waits one frame plus letterDelay seconds between
    /// characters. A 20-character message at 0.05 s therefore takes at least 1 s plus 20 frames. An
    /// empty message sets finishedTypingDialog true straight away.
    /// </summary>
    IEnumerator TypeDialogText(string message, float letterDelay)
    {
        finishedTypingDialog = false;
        dialogText.text = string.Empty;
        foreach (char letter in message)
        {

            dialogText.text += letter;
            yield return null;
            yield return new WaitForSeconds(letterDelay);
        }
        finishedTypingDialog = true;
    }

    /// <summary>
    /// Stops the typing and replaces the text outright with message, rather than completing it from
    /// where typing stopped.
    /// </summary>
    public void ShowFullDialogMessage(string message)
    {
        StopCoroutine(typingRoutine);
        dialogText.text = message;
        finishedTypingDialog = true;
    }

    /// <summary>
    /// Both buttons start at zero scale with their Animators off while LeanTween drives the scale.
    /// The main canvas stays non-interactable until AnimateShowDialogChoices ends, so no choice can
    /// be made before both buttons are fully shown.
    /// </summary>
    public void ShowDialogChoices(string yesText, string noText)
    {
        mainCanvas.GetComponent<CanvasGroup>().interactable = false;
        dialogYes.GetComponent<Animator>().enabled = false;
        dialogNo.GetComponent<Animator>().enabled = false;
        dialogYes.transform.localScale = Vector3.zero;
        dialogNo.transform.localScale = Vector3.zero;
        dialogYes.SetActive(true);
        dialogNo.SetActive(true);

        dialogYes.GetComponentInChildren<TextMeshProUGUI>().text = yesText;
        dialogNo.GetComponentInChildren<TextMeshProUGUI>().text = noText;

        MenuNavigation_Show();

        StartCoroutine(AnimateShowDialogChoices());
    }

    /// <summary>
    /// Grows to a 1.1x overshoot in 0.2 s and settles to 1x in 0.1 s. It then waits 0.15 s before
    /// turning the Animators back on, re-enabling interaction and selecting Yes as the default.
    /// </summary>
    IEnumerator AnimateShowDialogChoices()
    {
        LeanTween.scale(dialogYes, new Vector3(1.1f, 1.1f, 1.1f), 0.2f)
            .setEase(LeanTweenType.easeInQuad);
        LeanTween.scale(dialogNo, new Vector3(1.1f, 1.1f, 1.1f), 0.2f)
            .setEase(LeanTweenType.easeInQuad);
        yield return new WaitForSeconds(0.2f);

        LeanTween.scale(dialogYes, Vector3.one, 0.1f)
            .setEase(LeanTweenType.easeOutQuad);
        LeanTween.scale(dialogNo, Vector3.one, 0.1f)
            .setEase(LeanTweenType.easeOutQuad);
        yield return new WaitForSeconds(0.15f);

        dialogYes.GetComponent<Animator>().enabled = true;
        dialogNo.GetComponent<Animator>().enabled = true;

        mainCanvas.GetComponent<CanvasGroup>().interactable = true;
        mainEventSystem.SetSelectedGameObject(dialogYes);
    }

    /// <summary>
    /// Interaction on the main canvas stays off after the choices hide; this path never turns it
    /// back on.
    /// </summary>
    public void HideDialogChoices()
    {
        mainCanvas.GetComponent<CanvasGroup>().interactable = false;
        dialogYes.GetComponent<Animator>().enabled = false;
        dialogNo.GetComponent<Animator>().enabled = false;

        MenuNavigation_Hide();

        StartCoroutine(AnimateHideDialogChoices());
    }

    /// <summary>
    /// The Animators come back on only after the buttons have shrunk to zero and been deactivated.
    /// The selection is then cleared, so no hidden button stays selected.
    /// </summary>
    IEnumerator AnimateHideDialogChoices()
    {
        LeanTween.scale(dialogYes, Vector3.zero, 0.2f)
            .setEase(LeanTweenType.easeInOutQuad);
        LeanTween.scale(dialogNo, Vector3.zero, 0.2f)
            .setEase(LeanTweenType.easeInOutQuad);
        yield return new WaitForSeconds(0.2f);

        dialogYes.GetComponent<Animator>().enabled = true;
        dialogNo.GetComponent<Animator>().enabled = true;
        dialogYes.SetActive(false);
        dialogNo.SetActive(false);

        mainEventSystem.SetSelectedGameObject(null);
    }

    /// <summary>
    /// The whole fade takes time + wait seconds. For example, time 2 and wait 1 gives 1 s to
    /// opaque, 1 s held, then 1 s back to clear, 3 s in all.
    /// </summary>
    public void CallFade(float time, float wait, Color color)
    {
        StartCoroutine(Fade(time, wait, color));
    }

    IEnumerator Fade(float fadeTime, float waitTime, Color fadeColor)
    {
        // Alpha is reset to 0 first, so each fade starts from clear, whatever state an earlier
        // fade left the mask in.
        fadeMask.alpha = 0;
        fadeImage.color = fadeColor;
        fadeMask.gameObject.SetActive(true);

        LeanTween.alphaCanvas(fadeMask, 1.0f, fadeTime / 2);
        yield return new WaitForSeconds(fadeTime / 2 + waitTime);
        LeanTween.alphaCanvas(fadeMask, 0.0f, fadeTime / 2);
        yield return new WaitForSeconds((fadeTime / 2));

        fadeMask.gameObject.SetActive(false);
    }

	public void CallRaceStart()
    {
        StartCoroutine(RaceStart());
    }

    /// <summary>
    /// Shows the race HUD, waits 1 s, then counts 3, 2, 1 and GO one second apart. Each label
    /// shrinks from 10x to 1x over 0.3 s with an optional sound. managerOne.StartRace runs 0.3 s
    /// after GO appears, about 4.3 s after the call, and GO is removed 0.6 s after that.
    /// </summary>
    IEnumerator RaceStart()
    {
        raceTimeDisplay.gameObject.SetActive(true);
        raceLapCounter.gameObject.SetActive(true);
        // Written at once, so the lap counter is filled before Update's next refresh.
        raceLapCounter.text = "Lap: " + managerOne.currentLap + " / " + managerOne.totalLaps; 
        yield return new WaitForSeconds(1.0f);

        Vector3 scale = new Vector3(10, 10, 10);

        raceCountdown.transform.localScale = scale;
        raceCountdown.text = "3";
        raceCountdown.gameObject.SetActive(true);
        LeanTween.scale(raceCountdown.gameObject, Vector3.one, 0.3f)
            .setEase(LeanTweenType.easeInOutQuad);
        // A sound plays only when a clip is assigned. The factor of 1 passes the SFX volume
        // through unchanged.
        if (countdown)
        {
			SoundManager.PlaySFX(countdown, true, 0, SoundManager.GetVolumeSFX() * 1, 1, transform.position);
        }
        yield return new WaitForSeconds(1);

        raceCountdown.text = "2";
        raceCountdown.transform.localScale = scale;
        LeanTween.scale(raceCountdown.gameObject, Vector3.one, 0.3f)
            .setEase(LeanTweenType.easeInOutQuad);
        if (countdown)
        {
			SoundManager.PlaySFX(countdown, true, 0, SoundManager.GetVolumeSFX() * 1, 1, transform.position);
        }
        yield return new WaitForSeconds(1);

        raceCountdown.text = "1";
        raceCountdown.transform.localScale = scale;
        LeanTween.scale(raceCountdown.gameObject, Vector3.one, 0.3f)
            .setEase(LeanTweenType.easeInOutQuad);
        if (countdown)
        {
			SoundManager.PlaySFX(countdown, true, 0, SoundManager.GetVolumeSFX() * 1, 1, transform.position);
        }
        yield return new WaitForSeconds(1);

        raceCountdown.text = "GO";
        raceCountdown.transform.localScale = scale;
        LeanTween.scale(raceCountdown.gameObject, Vector3.one, 0.3f)
            .setEase(LeanTweenType.easeInOutQuad);
        if (countdownGo)
        {
			SoundManager.PlaySFX(countdownGo, true, 0, SoundManager.GetVolumeSFX() * 1, 1, transform.position);
        }
        yield return new WaitForSeconds(0.3f);

        // The race begins while GO is still on screen, then the label shrinks away 0.5 s later.
        managerOne.StartRace();    
        yield return new WaitForSeconds(0.5f);

        LeanTween.scale(raceCountdown.gameObject, Vector3.zero, 0.1f)
            .setEase(LeanTweenType.easeInOutQuad);
        yield return new WaitForSeconds(0.1f);

        raceCountdown.gameObject.SetActive(false);
    }

    public void CallRaceFinish(bool earnedCrystal)
    {
        StartCoroutine(RaceFinish(earnedCrystal));
    }

    /// <summary>
    /// Hides the race read-outs, which also stops Update from rewriting them. On failure, a second
    /// banner appears 0.5 s later with the failed jingle. The banners stay for 3 s after that
    /// point, shrink over 0.2 s and are deactivated; raceFinishedSlow is deactivated in both cases,
    /// which has no visible effect when it was never shown.
    /// </summary>
    IEnumerator RaceFinish(bool showSuccess)
    {
        raceFinished.transform.localScale = Vector3.zero;
        raceFinished.SetActive(true);
        raceTimeDisplay.gameObject.SetActive(false);
        raceLapCounter.gameObject.SetActive(false);
        LeanTween.scale(raceFinished, Vector3.one, 0.2f)
            .setEase(LeanTweenType.easeInOutQuad);

        if (!showSuccess)
        {
            yield return new WaitForSeconds(0.5F);
            raceFinishedSlow.transform.localScale = Vector3.zero;
            raceFinishedSlow.SetActive(true);
            LeanTween.scale(raceFinishedSlow, Vector3.one, 0.2f)
                .setEase(LeanTweenType.easeInOutQuad);

            GameManager.instance.PlayJingle(GameManager.instance.failedJingle);
        }

        yield return new WaitForSeconds(3.0f);

        LeanTween.scale(raceFinished, Vector3.zero, 0.2f)
            .setEase(LeanTweenType.easeInOutQuad);
        if (!showSuccess)
        {
            LeanTween.scale(raceFinishedSlow, Vector3.zero, 0.2f)
            .setEase(LeanTweenType.easeInOutQuad);
        }

        yield return new WaitForSeconds(0.2f);
        raceFinished.SetActive(false);
        raceFinishedSlow.SetActive(false);
    }

    /// <summary>
    /// Covers the title with an opaque black mask, and InitialFade clears it over 1 s. The HUD
    /// canvas is off while the title is up, and ToggleToMainCanvas reverses the swap.
    /// </summary>
    public void ShowTitleCanvas()
    {
        fadeImage.color = Color.black;
        fadeMask.gameObject.SetActive(true);

        fadeMask.alpha = 1;

        titleCanvas.SetActive(true);
        mainCanvas.SetActive(false);

        StartCoroutine(InitialFade());
    }

    public void ToggleToMainCanvas()
    {
        titleCanvas.SetActive(false);
        mainCanvas.SetActive(true);
    }

    public IEnumerator InitialFade()
    {
        LeanTween.alphaCanvas(fadeMask, 0, 1);
        yield return new WaitForSeconds(1.0f);
        fadeMask.gameObject.SetActive(false);
    }

    /// <summary>
    /// Title canvas alpha is set to 0 here, so LogoSequence can fade it in.
    /// </summary>
    public void CallLogoSequence()
    {
        titleCanvas.GetComponent<CanvasGroup>().alpha = 0;
        StartCoroutine(LogoSequence());
    }

    /// <summary>
    /// The timeline runs as follows. Logos turn on at 0 s, and the canvas fades to full over 1 s
    /// starting at 1 s. The menu and navigation hints scale in at 6 s. At 6.2 s the canvas becomes
    /// interactable and Start is selected.
    /// </summary>
    IEnumerator LogoSequence()
    {
        titleLogo.SetActive(true);
        studioLogo.SetActive(true);
        buildNumber.SetActive(true);

        yield return new WaitForSeconds(1);

        LeanTween.alphaCanvas(titleCanvas.GetComponent<CanvasGroup>(), 1, 1).setEase(LeanTweenType.easeInOutQuad);

        yield return new WaitForSeconds(5.0f);

        titleMenuPanel.transform.localScale = Vector3.zero;
        titleMenuPanel.SetActive(true);
        navigationCanvas.SetActive(true);
        navigationButtonsPanel.transform.localScale = Vector3.zero;
        navigationButtonsPanel.SetActive(true);
        LeanTween.scale(titleMenuPanel, Vector3.one, 0.2f).setEase(LeanTweenType.easeInOutQuad);
        LeanTween.scale(navigationButtonsPanel, Vector3.one, 0.2f).setEase(LeanTweenType.easeInOutQuad);

        yield return new WaitForSeconds(0.2f);

        // Interaction is turned on only after the menu has fully scaled in, so a press cannot land
        // on a half-grown button.
        titleCanvas.GetComponent<CanvasGroup>().interactable = true;
        titleCanvas.GetComponent<CanvasGroup>().blocksRaycasts = true;
        mainEventSystem.SetSelectedGameObject(titleStartButton);
    }

    public void TransitionToGame()
    {
        StartCoroutine(ShowGameSequence());
    }

    /// <summary>
    /// Removes the title menu, logos and navigation hints at once, waits 7 s, then types the hub's
    /// story text. managerHub must be set, which happens only when the level is MainHub.
    /// </summary>
    public IEnumerator ShowGameSequence()
    {
        titleCanvas.GetComponent<CanvasGroup>().interactable = false;
        titleMenuPanel.SetActive(false);

        titleLogo.SetActive(false);
        studioLogo.SetActive(false);
        buildNumber.SetActive(false);
        navigationButtonsPanel.SetActive(false);
        navigationCanvas.SetActive(false);

        yield return new WaitForSeconds(7.0f);

        titleStoryText.text = string.Empty;
        titleStoryText.gameObject.SetActive(true);
        StartCoroutine(TypeTitleText(managerHub.storyText, true));
    }

    /// <summary>
    /// Reuses the title canvas and story text field to type the hub's completion text, with isTitle
    /// false so it ends in the restart prompt. The text is cleared first because TypeTitleText
    /// appends to whatever is already there.
    /// </summary>
    public void GameComplete()
    {
        titleCanvas.SetActive(true);
        titleLogo.SetActive(false);
        buildNumber.SetActive(false);
        studioLogo.SetActive(false);
        pressEnterStoryPrompt.SetActive(false);
        titleStoryText.text = string.Empty;
        titleStoryText.gameObject.SetActive(true);
        StartCoroutine(TypeTitleText(managerHub.gameCompleteText, false));
    }

    /// <summary>
    /// Unlike TypeDialogText, it does not clear the text, and it waits one frame plus a fixed 0.005
    /// s per character. On the story path, 1 s after typing ends it shows the begin prompt and lets
    /// the hub pass the story, then enables pausing 0.5 s later. On the completion path, it waits 8
    /// s before showing the restart prompt and allowing a restart.
    /// </summary>
    IEnumerator TypeTitleText(string message, bool isTitle)
    {
        finishedTypingDialog = false;
        foreach (char letter in message)
        {

            titleStoryText.text += letter;
            yield return null;
            yield return new WaitForSeconds(0.005f);
        }

        if (isTitle)
        {
            yield return new WaitForSeconds(1.0f);
            pressEnterStoryPrompt.GetComponent<TextMeshProUGUI>().text = "Press Enter to begin";
            pressEnterStoryPrompt.SetActive(true);
            managerHub.canPassStory = true;
            yield return new WaitForSeconds(0.5f);
            GameManager.instance.canPause = true;
        }
        else
        {
            yield return new WaitForSeconds(8.0f);
            pressEnterStoryPrompt.GetComponent<TextMeshProUGUI>().text = "Press Enter to restart";
            pressEnterStoryPrompt.SetActive(true);
            managerHub.canRestartGame = true;

        }
    }

    #region Button Functions

    public void Button_TitleStartGame()
    {
        managerHub.StartStorySequence();
    }

    public void Button_OpenTitleOptions()
    {
        ToggleOptionsMainTitle(true);
    }

    public void Button_TitleDeleteSave()
    {
        GameManager.instance.DeleteSaveGame();
    }

    public void Button_TitleQuitGame()
    {
        // Application.Quit has no effect when running inside the editor.
        Application.Quit();
    }

    public void Button_ResumeGame()
    {
        GameManager.instance.TogglePauseOff();
    }

    public void Button_OpenOptions()
    {
        ToggleOptionsRoot(true);
    }

    /// <summary>
    /// Picks the title or the pause version of the close animation. managerHub is set only in the
    /// hub scene, so in other levels Unity's null check fails the test, and showingTitle tells
    /// whether the title screen is up.
    /// </summary>
    public void Button_CloseOptions()
    {
        if (managerHub && managerHub.showingTitle)
        {
            ToggleOptionsMainTitle(false);
        }
        else
        {
            ToggleOptionsRoot(false);
        }
    }

    public void Button_OpenSound()
    {
        ToggleSoundOptions(true);
    }

    public void Button_CloseSound()
    {
        ToggleSoundOptions(false);
    }

    public void Button_OpenGraphics()
    {
        ToggleGraphicsOptions(true);
    }

    /// <summary>
    /// Every close of the graphics panel first calls RevertGraphicsQualitySettings on GameManager,
    /// including the close that ApplyGraphicsSettings triggers after applying.
    /// </summary>
    public void Button_CloseGraphics()
    {
        GameManager.instance.RevertGraphicsQualitySettings();
        ToggleGraphicsOptions(false);
    }

    public void Button_OpenInputMap()
    {
        ToggleInputOptions(true);
    }

    public void Button_CloseInputMap()
    {
        ToggleInputOptions(false);
    }

    /// <summary>
    /// The answer is written before awaitingDialogChoice is cleared, so once the wait flag reads
    /// false the answer is already in place.
    /// </summary>
    public void Button_DialogChoseYes()
    {
        GameManager.instance.dialogChoseYes = true;
        GameManager.instance.awaitingDialogChoice = false;
    }

    public void Button_DialogChoseNo()
    {
        GameManager.instance.dialogChoseYes = false;
        GameManager.instance.awaitingDialogChoice = false;
    }

    #endregion

    /// <summary>
    /// On show, Resume is selected so gamepad and keyboard navigation have a starting point. On
    /// hide, the selection is cleared before the panel is deactivated, and main canvas interaction
    /// goes back off.
    /// </summary>
    public void TogglePause(bool showPause)
    {
        if (showPause)
        {
            MenuNavigation_Show();

            mainCanvas.GetComponent<CanvasGroup>().interactable = true;
            pausePanel.SetActive(true);
            mainEventSystem.SetSelectedGameObject(resumeButton);
        }
        else
        {
            MenuNavigation_Hide();

            mainEventSystem.SetSelectedGameObject(null);
            pausePanel.SetActive(false);
            mainCanvas.GetComponent<CanvasGroup>().interactable = false;
        }
    }

    public void ToggleOptionsMainTitle(bool showOptions)
    {
        StartCoroutine(AnimateTitleOptions(showOptions));
    }

    /// <summary>
    /// Locks both Cancel handling and keyboard input for the 0.35 s swap. Opening cross-fades
    /// options in and the title out while the options panel scales up with a full spin; closing
    /// reverses this. optionsMenuOpen turns true at the start of opening but false only at the end
    /// of closing, so Cancel stays routed to HandleMenuNavigation, where canTransition blocks it,
    /// throughout.
    /// </summary>
    IEnumerator AnimateTitleOptions(bool openTitleOptions)
    {
        canTransition = false;
        mainEventSystem.GetComponent<KeyboardInputModule>().allowInput = false;

        if (openTitleOptions)
        {
            titleCanvas.GetComponent<CanvasGroup>().interactable = false;
            optionsTitle.text = "Options";
            GameManager.instance.optionsMenuOpen = true;

            // The options canvas starts transparent because it fades in from 0 here, whereas
            // AnimateRootOptions sets it straight to 1.
            optionsCanvas.GetComponent<CanvasGroup>().alpha = 0;
            optionsCanvas.SetActive(true);
            optionsPanel.transform.localScale = Vector3.zero;
            optionsPanel.SetActive(true);
            LeanTween.scale(optionsPanel, Vector3.one, 0.35f).setEase(LeanTweenType.easeInOutQuad);
            LeanTween.rotateAroundLocal(optionsPanel, Vector3.up, 360, 0.35f);
            LeanTween.scale(titleMenuPanel, Vector3.zero, 0.35f).setEase(LeanTweenType.easeInOutQuad);
            LeanTween.alphaCanvas(optionsCanvas.GetComponent<CanvasGroup>(), 1, 0.35f).setEase(LeanTweenType.easeInOutQuad);
            LeanTween.alphaCanvas(titleCanvas.GetComponent<CanvasGroup>(), 0, 0.35f).setEase(LeanTweenType.easeInOutQuad);

            yield return new WaitForSeconds(0.35f);
            titleMenuPanel.SetActive(false);
            // The title canvas is deactivated once it has faded out, so its buttons cannot be
            // reached behind the options.
            titleCanvas.SetActive(false);
            optionsCanvas.GetComponent<CanvasGroup>().interactable = true;
            mainEventSystem.SetSelectedGameObject(closeOptionsButton);
        }
        else
        {
            optionsCanvas.GetComponent<CanvasGroup>().interactable = false;
            titleCanvas.SetActive(true);
            titleMenuPanel.transform.localScale = Vector3.zero;
            titleMenuPanel.SetActive(true);
            LeanTween.scale(titleMenuPanel, Vector3.one, 0.35f).setEase(LeanTweenType.easeInOutQuad);
            LeanTween.rotateAroundLocal(titleMenuPanel, Vector3.up, -360, 0.35f);
            LeanTween.scale(optionsPanel, Vector3.zero, 0.35f).setEase(LeanTweenType.easeInOutQuad);
            LeanTween.alphaCanvas(optionsCanvas.GetComponent<CanvasGroup>(), 0, 0.35f).setEase(LeanTweenType.easeInOutQuad);
            LeanTween.alphaCanvas(titleCanvas.GetComponent<CanvasGroup>(), 1, 0.35f).setEase(LeanTweenType.easeInOutQuad);

            yield return new WaitForSeconds(0.35f);
            optionsPanel.SetActive(false);
            optionsCanvas.SetActive(false);
            titleCanvas.GetComponent<CanvasGroup>().interactable = true;
            GameManager.instance.optionsMenuOpen = false;
            mainEventSystem.SetSelectedGameObject(titleOptionsButton);
        }

        mainEventSystem.GetComponent<KeyboardInputModule>().allowInput = true;
        canTransition = true;
    }

    public void ToggleOptionsRoot(bool showOptions)
    {
        StartCoroutine(AnimateRootOptions(showOptions));
    }

    /// <summary>
    /// Pause-menu version of the options swap. It fades the whole main canvas, HUD and pause panel
    /// included, to 0 while options scale in. On close it restores the canvas and reselects the
    /// Options button.
    /// </summary>
    IEnumerator AnimateRootOptions(bool openOptions)
    {
        canTransition = false;
        mainEventSystem.GetComponent<KeyboardInputModule>().allowInput = false;

        if (openOptions)
        {
            mainCanvas.GetComponent<CanvasGroup>().interactable = false;
            optionsTitle.text = "Options";
            GameManager.instance.optionsMenuOpen = true;

            // Closing the options from the title fades this canvas to 0, so it is made opaque again.
            optionsCanvas.GetComponent<CanvasGroup>().alpha = 1;
            optionsCanvas.SetActive(true);
            optionsPanel.transform.localScale = Vector3.zero;
            optionsPanel.SetActive(true);
            LeanTween.scale(optionsPanel, Vector3.one, 0.35f).setEase(LeanTweenType.easeInOutQuad);
            LeanTween.rotateAroundLocal(optionsPanel, Vector3.up, 360, 0.35f);
            LeanTween.scale(pausePanel, Vector3.zero, 0.35f).setEase(LeanTweenType.easeInOutQuad);
            LeanTween.alphaCanvas(mainCanvas.GetComponent<CanvasGroup>(), 0, 0.35f).setEase(LeanTweenType.easeInOutQuad);

            yield return new WaitForSeconds(0.35f);
            pausePanel.SetActive(false);
            optionsCanvas.GetComponent<CanvasGroup>().interactable = true;
            mainEventSystem.SetSelectedGameObject(closeOptionsButton);
        }
        else
        {
            optionsCanvas.GetComponent<CanvasGroup>().interactable = false;
            pausePanel.transform.localScale = Vector3.zero;
            pausePanel.SetActive(true);
            LeanTween.scale(pausePanel, Vector3.one, 0.35f).setEase(LeanTweenType.easeInOutQuad);
            LeanTween.rotateAroundLocal(pausePanel, Vector3.up, -360, 0.35f);
            LeanTween.scale(optionsPanel, Vector3.zero, 0.35f).setEase(LeanTweenType.easeInOutQuad);
            LeanTween.alphaCanvas(mainCanvas.GetComponent<CanvasGroup>(), 1, 0.35f).setEase(LeanTweenType.easeInOutQuad);

            yield return new WaitForSeconds(0.35f);
            optionsPanel.SetActive(false);
            optionsCanvas.SetActive(false);
            mainCanvas.GetComponent<CanvasGroup>().interactable = true;
            GameManager.instance.optionsMenuOpen = false;
            mainEventSystem.SetSelectedGameObject(optionsButton);
        }

        mainEventSystem.GetComponent<KeyboardInputModule>().allowInput = true;
        canTransition = true;
    }

    public void ToggleSoundOptions(bool showSound)
    {
        StartCoroutine(AnimateSoundOptions(showSound));
    }

    /// <summary>
    /// Swaps the root options panel for the sound panel inside the same canvas. The title changes
    /// to Sound at the start of opening but returns to Options only after closing finishes.
    /// soundOptionsOpen is also cleared only at the end, so the next Cancel closes the root panel
    /// only once this transition is over.
    /// </summary>
    IEnumerator AnimateSoundOptions(bool openSound)
    {
        canTransition = false;
        mainEventSystem.GetComponent<KeyboardInputModule>().allowInput = false;

        if (openSound)
        {
            optionsCanvas.GetComponent<CanvasGroup>().interactable = false;
            optionsTitle.text = "Sound";
            soundOptionsOpen = true;

            soundPanel.transform.localScale = Vector3.zero;
            soundPanel.SetActive(true);
            LeanTween.scale(soundPanel, Vector3.one, 0.35f).setEase(LeanTweenType.easeInOutQuad);
            LeanTween.rotateAroundLocal(soundPanel, Vector3.up, 360, 0.35f);
            LeanTween.scale(optionsPanel, Vector3.zero, 0.35f).setEase(LeanTweenType.easeInOutQuad);

            yield return new WaitForSeconds(0.35f);
            optionsPanel.SetActive(false);
            optionsCanvas.GetComponent<CanvasGroup>().interactable = true;
            // Back is selected on open, and the Sound button on close, so navigation returns to
            // where it started.
            mainEventSystem.SetSelectedGameObject(backFromSound);
        }
        else
        {
            optionsCanvas.GetComponent<CanvasGroup>().interactable = false;
            optionsPanel.transform.localScale = Vector3.zero;
            optionsPanel.SetActive(true);
            LeanTween.scale(optionsPanel, Vector3.one, 0.35f).setEase(LeanTweenType.easeInOutQuad);
            LeanTween.rotateAroundLocal(optionsPanel, Vector3.up, -360, 0.35f);
            LeanTween.scale(soundPanel, Vector3.zero, 0.35f).setEase(LeanTweenType.easeInOutQuad);

            yield return new WaitForSeconds(0.35f);
            optionsTitle.text = "Options";
            soundPanel.SetActive(false);
            soundOptionsOpen = false;
            optionsCanvas.GetComponent<CanvasGroup>().interactable = true;
            mainEventSystem.SetSelectedGameObject(soundButton);
        }

        mainEventSystem.GetComponent<KeyboardInputModule>().allowInput = true;
        canTransition = true;
    }

    public void ToggleGraphicsOptions(bool showGraphics)
    {
        StartCoroutine(AnimateGraphicsOptions(showGraphics));
    }

    /// <summary>
    /// Same sequence as AnimateSoundOptions, applied to the graphics panel and its flag, title and
    /// buttons.
    /// </summary>
    IEnumerator AnimateGraphicsOptions(bool openGraphics)
    {
        canTransition = false;
        mainEventSystem.GetComponent<KeyboardInputModule>().allowInput = false;

        if (openGraphics)
        {
            optionsCanvas.GetComponent<CanvasGroup>().interactable = false;
            optionsTitle.text = "Graphics";
            graphicsOptionsOpen = true;

            graphicsPanel.transform.localScale = Vector3.zero;
            graphicsPanel.SetActive(true);
            LeanTween.scale(graphicsPanel, Vector3.one, 0.35f).setEase(LeanTweenType.easeInOutQuad);
            LeanTween.rotateAroundLocal(graphicsPanel, Vector3.up, 360, 0.35f);
            LeanTween.scale(optionsPanel, Vector3.zero, 0.35f).setEase(LeanTweenType.easeInOutQuad);

            yield return new WaitForSeconds(0.35f);
            optionsPanel.SetActive(false);
            optionsCanvas.GetComponent<CanvasGroup>().interactable = true;
            mainEventSystem.SetSelectedGameObject(backFromGraphics);
        }
        else
        {
            optionsCanvas.GetComponent<CanvasGroup>().interactable = false;
            optionsPanel.transform.localScale = Vector3.zero;
            optionsPanel.SetActive(true);
            LeanTween.scale(optionsPanel, Vector3.one, 0.35f).setEase(LeanTweenType.easeInOutQuad);
            LeanTween.rotateAroundLocal(optionsPanel, Vector3.up, -360, 0.35f);
            LeanTween.scale(graphicsPanel, Vector3.zero, 0.35f).setEase(LeanTweenType.easeInOutQuad);

            yield return new WaitForSeconds(0.35f);
            optionsTitle.text = "Options";
            graphicsPanel.SetActive(false);
            graphicsOptionsOpen = false;
            optionsCanvas.GetComponent<CanvasGroup>().interactable = true;
            mainEventSystem.SetSelectedGameObject(graphicsButton);
        }

        mainEventSystem.GetComponent<KeyboardInputModule>().allowInput = true;
        canTransition = true;
    }

    public void ToggleInputOptions(bool showInput)
    {
        StartCoroutine(AnimateInputOptions(showInput));
    }

    /// <summary>
    /// Opens the ControlMapper as the panel appears and closes it only after the 0.35 s shrink.
    /// Unlike the other panels, the input panel scales in without a spin.
    /// </summary>
    IEnumerator AnimateInputOptions(bool openInput)
    {
        canTransition = false;
        mainEventSystem.GetComponent<KeyboardInputModule>().allowInput = false;

        if (openInput)
        {
            optionsCanvas.GetComponent<CanvasGroup>().interactable = false;
            optionsTitle.text = "Input";
            inputOptionsOpen = true;

            inputPanel.transform.localScale = Vector3.zero;
            inputPanel.SetActive(true);
            inputPanel.GetComponent<Rewired.UI.ControlMapper.ControlMapper>().Open();
            LeanTween.scale(inputPanel, Vector3.one, 0.35f).setEase(LeanTweenType.easeInOutQuad);
            LeanTween.scale(optionsPanel, Vector3.zero, 0.35f).setEase(LeanTweenType.easeInOutQuad);

            yield return new WaitForSeconds(0.35f);
            optionsPanel.SetActive(false);
            optionsCanvas.GetComponent<CanvasGroup>().interactable = true;
            mainEventSystem.SetSelectedGameObject(backFromInput);
        }
        else
        {
            optionsCanvas.GetComponent<CanvasGroup>().interactable = false;
            optionsPanel.transform.localScale = Vector3.zero;
            optionsPanel.SetActive(true);
            LeanTween.scale(optionsPanel, Vector3.one, 0.35f).setEase(LeanTweenType.easeInOutQuad);
            LeanTween.rotateAroundLocal(optionsPanel, Vector3.up, -360, 0.35f);
            LeanTween.scale(inputPanel, Vector3.zero, 0.35f).setEase(LeanTweenType.easeInOutQuad);

            yield return new WaitForSeconds(0.35f);
            optionsTitle.text = "Options";
            inputPanel.GetComponent<Rewired.UI.ControlMapper.ControlMapper>().Close(false);
            inputPanel.SetActive(false);
            inputOptionsOpen = false;
            optionsCanvas.GetComponent<CanvasGroup>().interactable = true;
            mainEventSystem.SetSelectedGameObject(inputMapButton);
        }

        mainEventSystem.GetComponent<KeyboardInputModule>().allowInput = true;
        canTransition = true;
    }

    /// <summary>
    /// Records only the toggle state as a pending value and marks the settings as changed. The
    /// screen mode itself is not changed here.
    /// </summary>
    public void ToggleFullscreen()
    {
        GameManager.instance.tempRunInFullscreen = fullscreenToggle.isOn;
        GameManager.instance.settingHaveChangedFromOriginal = true;
    }

    /// <summary>
    /// Applies through GameManager first, then closes through Button_CloseGraphics, which also
    /// calls the revert step.
    /// </summary>
    public void ApplyGraphicsSettings()
    {
        GameManager.instance.ApplyCurrentGraphicsSettings();
        Button_CloseGraphics();
    }

    public void MenuNavigation_Show()
    {
        StartCoroutine(ToggleMenuNavigation(true));
    }

    public void MenuNavigation_Hide()
    {
        navigationHideRoutine = ToggleMenuNavigation(false);
        StartCoroutine(navigationHideRoutine);
    }

    /// <summary>
    /// Show stops any pending hide, cancels the panel's tween and regrows the hints from zero over
    /// 0.3 s. Hide cancels the tween, shrinks the panel over 0.3 s, then deactivates the panel and
    /// canvas. Without stopping the pending hide, a show within 0.3 s of a hide would be switched
    /// off by the hide's final step.
    /// </summary>
    IEnumerator ToggleMenuNavigation(bool show)
    {
        if (show)
        {
            if (navigationHideRoutine != null)
            {
                StopCoroutine(navigationHideRoutine);
            }
            LeanTween.cancel(navigationButtonsPanel);

            navigationCanvas.SetActive(true);
            navigationButtonsPanel.transform.localScale = Vector3.zero;
            navigationButtonsPanel.SetActive(true);
            LeanTween.scale(navigationButtonsPanel, Vector3.one, 0.3f).setEase(LeanTweenType.easeInOutQuad);
        }
        else
        {
            LeanTween.cancel(navigationButtonsPanel);
            LeanTween.scale(navigationButtonsPanel, Vector3.zero, 0.3f).setEase(LeanTweenType.easeInOutQuad);
            yield return new WaitForSeconds(0.3f);
            navigationButtonsPanel.SetActive(false);
            navigationCanvas.SetActive(false);
        }
    }

    public void SetButtonsKeyboard()
    {
        movementButton.texture = keyboardMovement;
        acceptButton.texture = keyboardEnter;
        cancelButton.texture = keyboardCancel;
    }

    public void SetButtonsGamepad()
    {
        movementButton.texture = gamepadMovement;
        acceptButton.texture = gamepadEnter;
        cancelButton.texture = gamepadCancel;
    }

    /// <summary>
    /// Disables movement through the PlayerMove on the player's object, then scales and spins the
    /// sign in. Control returns only at the end of HideSign's close animation.
    /// </summary>
    public void ShowSign(Texture2D signTexture)
    {
        playerHealth.GetComponent<PlayerMove>().disableControl = true;
        signImage.transform.localScale = Vector3.zero;
        signImage.GetComponent<RawImage>().texture = signTexture;
        signImage.SetActive(true);
        StartCoroutine(AnimateSign(true));
    }

    public void HideSign()
    {
        StartCoroutine(AnimateSign(false));
    }

    /// <summary>
    /// Both directions tween for 0.35 s and wait 0.4 s before changing state. On open, the prompt
    /// then offers closing and showingSign becomes true. On close, the prompt switches back to the
    /// view message rather than hiding, the sign is deactivated, and control is restored last.
    /// </summary>
    IEnumerator AnimateSign(bool open)
    {
        if (open)
        {
            LeanTween.scale(signImage, Vector3.one, 0.35f).setEase(LeanTweenType.easeInOutQuad);
            LeanTween.rotateAroundLocal(signImage, Vector3.up, 360, 0.35f).setEase(LeanTweenType.easeInOutQuad);
            yield return new WaitForSeconds(0.4f);
            ShowActivationPrompt("Press 'Jump' to close sign");
            GameManager.instance.showingSign = true;
        }
        else
        {
            LeanTween.scale(signImage, Vector3.zero, 0.35f).setEase(LeanTweenType.easeInOutQuad);
            LeanTween.rotateAroundLocal(signImage, Vector3.up, -360, 0.35f).setEase(LeanTweenType.easeInOutQuad);
            yield return new WaitForSeconds(0.4f);
            ShowActivationPrompt("Press 'Attack' to view sign");
            signImage.SetActive(false);
            GameManager.instance.showingSign = false;
            playerHealth.GetComponent<PlayerMove>().disableControl = false;
        }
    }

    /// <summary>
    /// The text starts at alpha 0 and fades in over 0.5 s, holds until displayTime from the start,
    /// then fades out over 1 s. For example, a displayTime of 3 gives full alpha from 0.5 s to 3 s
    /// and the prompt gone at 4 s.
    /// </summary>
    public void DisplayUpdateMessagePrompt(string message, float displayTime)
    {
        updateTextObject.text = message;
        updateTextObject.color = new Color(updateTextObject.color.r, updateTextObject.color.g, updateTextObject.color.b, 0);
        updatePrompt.SetActive(true);
        StartCoroutine(AnimateUpdatePrompt(displayTime));
    }

    IEnumerator AnimateUpdatePrompt(float displayLength)
    {
        // LeanTween.value passes each interpolated alpha to UpdateMessageAlpha. The fade-out reads
        // the current alpha when it begins, so a displayTime under 0.5 s fades out from a partial
        // alpha.
        LeanTween.value(updatePrompt, UpdateMessageAlpha, updateTextObject.color.a, 1.0f, 0.5f).setEase(LeanTweenType.easeInQuad);
        yield return new WaitForSeconds(displayLength);

        LeanTween.value(updatePrompt, UpdateMessageAlpha, updateTextObject.color.a, 0.0f, 1.0f).setEase(LeanTweenType.easeInQuad);
        yield return new WaitForSeconds(1.0f);
        updatePrompt.SetActive(false);
    }

    /// <summary>
    /// Only the alpha changes; the red, green and blue values are kept from the current color.
    /// </summary>
    private void UpdateMessageAlpha(float newAlpha)
    {
        updateTextObject.color = new Color(updateTextObject.color.r, updateTextObject.color.g, updateTextObject.color.b, newAlpha);
    }

    /// <summary>
    /// Title-screen counterpart of DisplayUpdateMessagePrompt, using titleUpdateDialog and its
    /// cached text with the same timings.
    /// </summary>
    public void TitleDisplayUpdateMessagePrompt(string message, float displayTime)
    {
        titleUpdateText.text = message;
        titleUpdateText.color = new Color(titleUpdateText.color.r, titleUpdateText.color.g, titleUpdateText.color.b, 0);
        titleUpdateDialog.SetActive(true);
        StartCoroutine(TitleAnimateUpdatePrompt(displayTime));
    }

    IEnumerator TitleAnimateUpdatePrompt(float displayLength)
    {
        LeanTween.value(titleUpdateDialog, TitleUpdateMessageAlpha, titleUpdateText.color.a, 1.0f, 0.5f).setEase(LeanTweenType.easeInQuad);
        yield return new WaitForSeconds(displayLength);

        LeanTween.value(titleUpdateDialog, TitleUpdateMessageAlpha, titleUpdateText.color.a, 0.0f, 1.0f).setEase(LeanTweenType.easeInQuad);
        yield return new WaitForSeconds(1.0f);
        titleUpdateDialog.SetActive(false);
    }

    private void TitleUpdateMessageAlpha(float newAlpha)
    {
        titleUpdateText.color = new Color(titleUpdateText.color.r, titleUpdateText.color.g, titleUpdateText.color.b, newAlpha);
    }
}
