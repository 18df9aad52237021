/*
 * Runs the alignment minigame. Starting it plays the lever sequence forward, sets the pivot to a
 * random angle and enables the arrow and check buttons. The arrows turn the pivot 6° per press.
 * The check button ends the game only when the pivot is within a few degrees of zero, and
 * otherwise re-arms itself after a short delay. Ending plays the lever back in reverse and stops
 * every coroutine, including the countdown that calls GameOver outside diagnostics.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TrajectoryAlignment : MonoBehaviour, GameInterface.IGame
{

    /// <summary>
    /// Half-width of the random start angle, in whole degrees.
    /// </summary>
    public int randomIntABSRange;
    public float checkBuffer = 6f;
    private bool inPlay;
    public GameObject powerDownScreen;
    public GameObject buttonsLocation;
    public Transform rotationPivot;
    private Text alignedText;

    // reference game light to control off
    public Indicator gameLight;

    // reference to rotation start and stop intructions for lever
    public WellFired.USSequencer leverSequence;

    // reference to left, right, and target buttons
    public Button leftArrow;
    public Button rightArrow;
    public Button checkButton;

    public Text timeLeftText;
    public int timeLimit = 0;
    public int timeLeft = 0;

	public AudioClip trajectoryUp;
	public AudioClip trajectoryDown;
	public AudioClip buttonpress;
	public AudioClip powerUp;

	private AudioSource trajectoryAudio;
	private AudioSource UIAudio;


    void Start()
    {
        alignedText = GameObject.Find("AlignedText").GetComponent<Text>();
		trajectoryAudio = GameObject.Find ("TrajectoryAudio").GetComponent <AudioSource> ();
		UIAudio = GameObject.Find ("TrajectoryAudioUI").GetComponent <AudioSource> ();
    }

    public void ActivateGameCall()
    {
        if (inPlay == true)
        {
            return;
        }
        inPlay = true;
        leftArrow.ActivateButton();
        rightArrow.ActivateButton();
        checkButton.ActivateButton();
        alignedText.text = "Misaligned";
        alignedText.color = Color.red;
        gameLight.ChangeIndicator("bad");
        leverSequence.PlaybackRate = 1.0f;
        leverSequence.Play();
        RandomizeTarget();
		if (!GameHandler.InDiagnostics()) {
            StartCoroutine(TimeCountdown());
			trajectoryAudio.PlayOneShot (trajectoryDown);
		}
    }

    public void MoveLeftRight(bool left)
    {
        // The z read back lies in 0–360, and going past either end is fine because
        // Quaternion.Euler wraps it, so 2 − 6 reads back as 356.
        var currAngles = rotationPivot.rotation.eulerAngles;
		UIAudio.PlayOneShot (buttonpress);
        if (left == true)
        {
            currAngles.z += 6;
        }
        else
        {
            currAngles.z -= 6;
        }
        rotationPivot.rotation = Quaternion.Euler(currAngles);
    }

    public void CheckTarget()
    {
        // Aligned means z below 3 or above 356. The whole degrees in that window are 357, 358,
        // 359, 0, 1 and 2, six values to match the 6° step.
        if (rotationPivot.rotation.eulerAngles.z < 3 || rotationPivot.rotation.eulerAngles.z > 356f)
        {
            DeactivateGame();
			UIAudio.PlayOneShot (powerUp);
        }
        else
        {
            // A miss leaves the game running, and the check button is re-activated 0.32 s later.
            StartCoroutine(FixButtonColor());
        }
    }

    IEnumerator FixButtonColor()
    {
        yield return new WaitForSeconds(0.32f);
        checkButton.ActivateButton();
    }

	public bool GameInPlay(){
		return inPlay;
	}
    public void PowerUp()
    {
        powerDownScreen.SetActive(false);
        // The buttons are looked up under buttonsLocation on every power change.
        var buttons = buttonsLocation.GetComponentsInChildren<Button>();
        foreach (var button in buttons)
        {
            button.PowerButtonOn();
        }
    }

    public void PowerDown()
    {
        powerDownScreen.SetActive(true);
        var buttons = buttonsLocation.GetComponentsInChildren<Button>();
        foreach (var button in buttons)
        {
            button.PowerButtonOff();
        }
    }

    private void DeactivateGame()
    {
        inPlay = false;
        alignedText.text = "Aligned";
        alignedText.color = Color.green;
        leftArrow.DeactivateButton();
        rightArrow.DeactivateButton();
        checkButton.DeactivateButton();
        // A negative rate plays the lever sequence backwards, undoing the motion started in
        // ActivateGameCall.
        leverSequence.PlaybackRate = -1.0f;
        leverSequence.Play();
        gameLight.ChangeIndicator("good");
		if (GameHandler.InDiagnostics ()) {
			GameObject.Find ("GameHandler").GetComponent<GameHandler> ().DiagnosticsRoutine ();
		} else {
			trajectoryAudio.PlayOneShot (trajectoryUp);
		}
        // Also cancels any pending FixButtonColor, which would otherwise re-activate the check
        // button just turned off.
        StopAllCoroutines();
        timeLeftText.text = string.Empty;
    }

    private void RandomizeTarget()
    {
        // Integer Random.Range excludes the top value, so range 30 gives −30 to 29, and −30 reads
        // back as 330.
        var randomInt = Random.Range(-randomIntABSRange, randomIntABSRange);
        var randomAngle = rotationPivot.rotation.eulerAngles;
        randomAngle.z = randomInt;
        rotationPivot.rotation = Quaternion.Euler(randomAngle);
    }

    IEnumerator TimeCountdown()
    {
        // Shows timeLimit down to 0, so GameOver comes after timeLimit + 1 seconds.
        timeLeft = timeLimit;
        while (timeLeft >= 0)
        {
            timeLeftText.text = timeLeft.ToString();
            yield return new WaitForSeconds(1.0f);
            timeLeft--;
        }
        GameObject.Find("GameHandler").GetComponent<GameHandler>().GameOver();
    }
}
