/*
 * Runs a memory minigame. StartGame draws four random button numbers, and ShowSequence flashes
 * them after a two-second pause, then unblocks the buttons and starts the countdown. CheckAnswer
 * matches each press against the sequence: a wrong press turns the buttons off and starts a fresh
 * sequence half a second later, while four correct presses end the game through StopGame. The
 * countdown runs once per game across retries, starts a second spark effect from its halfway point
 * and calls GameOver when it ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SimonSays : MonoBehaviour, GameInterface.IGame
{
    public Button b1;
    public Button b2;
    public Button b3;
    public Button b4;

    public Indicator leftInd;
    public Indicator rightInd;
    public Indicator gameLight;

    public bool inPlay;

    public Image errorScreen;
    public GameObject powerDownScreen;
    public GameObject buttonsHolder;
    public GameObject buttonBlock;

    public ParticleSystem sparks;
    public ParticleSystem sparks2;


    public Text timeLeftText;
    public int timeLimit = 0;
    public int timeLeft = 0;

	public AudioClip simonDown;
	public AudioClip simonUp;
	public AudioClip buttonPress;
	public AudioClip wrongAnswer;
	public AudioClip powerUp;

	private AudioSource simonAudio;
	private AudioSource UIAudio;

	private int[] randomSequence;
    /// <summary>
    /// Read by RandomizeSequence, ShowSequence and CheckAnswer alike, and a value above 8 would run
    /// past the array RandomizeSequence makes.
    /// </summary>
    private int numbersInSequence = 4;
    private int currIndex;
    private Button[] buttons;

    /// <summary>
    /// Set while ShowSequence runs, so a second ShowSequence started meanwhile exits at once.
    /// </summary>
    private bool showingSequence;
    private bool countdownActive;

    // Use this for initialization
    void Start()
    {
        buttons = GetComponentsInChildren<Button>();
		simonAudio = GameObject.Find ("SimonAudio").GetComponent <AudioSource> ();
		UIAudio = GameObject.Find ("SimonAudioUI").GetComponent <AudioSource> ();
    }

    public void ActivateGameCall()
    {
        if (inPlay)
        {
            return;
        }
        inPlay = true;
        sparks.Play();
        errorScreen.enabled = true;
        // Cleared because StopAllCoroutines in StopGame can cancel ShowSequence while this flag is
        // still set, which would block every later sequence.
        showingSequence = false;
        if (!GameHandler.InDiagnostics())
        {
			simonAudio.PlayOneShot (simonDown);
        }
        StartGame();
    }

    IEnumerator DelayStartGame()
    {
        yield return new WaitForSeconds(0.5f);
        StartGame();
    }

    void StartGame()
    {
        buttonBlock.SetActive(true);
        leftInd.ChangeIndicator("bad");
        rightInd.ChangeIndicator("bad");
        gameLight.ChangeIndicator("bad");
        randomSequence = RandomizeSequence();
        StartCoroutine(ShowSequence());
        currIndex = 0;
        // The buttons are switched on at once, while buttonBlock stays up until ShowSequence
        // finishes.
        ActivateSequenceButtons();
    }

    public void StopGame()
    {
        StopAllCoroutines();
        // Cleared by hand because the countdown that would clear it was stopped above, and without
        // this no later game would start a countdown.
        countdownActive = false;
        sparks.Stop();
        sparks2.Stop();
		

        errorScreen.enabled = false;
        inPlay = false;
        gameLight.ChangeIndicator("good");

		// Started after StopAllCoroutines so it survives it, and the buttons turn off one second
		// later.
		StartCoroutine (DelayStop ());

        if (GameHandler.InDiagnostics())
        {
            GameObject.Find("GameHandler").GetComponent<GameHandler>().DiagnosticsRoutine();
        } else 
		{
			simonAudio.PlayOneShot (simonUp);	
		}
        timeLeftText.text = string.Empty;
    }

    public void PowerUp()
    {
        powerDownScreen.SetActive(false);
        ActivateSequenceButtons();
    }

    public void PowerDown()
    {
        powerDownScreen.SetActive(true);
        DeactivateSequenceButtons();
    }

	IEnumerator DelayStop(){
		yield return new WaitForSeconds (1.0f);
		DeactivateSequenceButtons ();
	}


    public void CheckAnswer(int ans)
    {
        if (!inPlay)
        {
            return;
        }
		// currIndex counts the correct presses so far: for a sequence 2, 0, 3, 1, the answers must
		// come as 2, 0, 3, 1 in that order.
		if (ans == randomSequence [currIndex]) {
			UIAudio.PlayOneShot (buttonPress);
		} else 
		{
			// StartGame resets currIndex and turns the buttons back on. The running countdown keeps
			// going across retries.
			DeactivateSequenceButtons ();
			StartCoroutine (DelayStartGame());
			UIAudio.PlayOneShot (wrongAnswer);
			return;
		}
        currIndex++;
        // The fourth correct press brings currIndex to 4 and ends the game.
        if (currIndex >= numbersInSequence)
        {
            StopGame();
			UIAudio.PlayOneShot (powerUp);
            return;
        }
    }

    IEnumerator ShowSequence()
    {
        if (showingSequence)
        {
            yield break;
        }
        showingSequence = true;
        yield return new WaitForSeconds(2);
        for (int i = 0; i < numbersInSequence; i++)
        {
            FlashButton(randomSequence[i]);
            yield return new WaitForSeconds(0.5f);
        }
        yield return new WaitForSeconds(0.5f);
        buttonBlock.SetActive(false);
        leftInd.ChangeIndicator("neutral");
        rightInd.ChangeIndicator("neutral");
        inPlay = true;
        if (!GameHandler.InDiagnostics())
        {
            StartCoroutine(TimeCountdown());
        }

        showingSequence = false;
    }

    void FlashButton(int button)
    {
        if (!inPlay)
        {
            return;
        }
        switch (button)
        {
            case 0:
                b1.FlashButton(true);
                break;
            case 1:
                b2.FlashButton(true);
                break;
            case 2:
                b3.FlashButton(true);
                break;
            case 3:
                b4.FlashButton(true);
                break;

        }
    }

    int[] RandomizeSequence()
    {
        // Has eight slots, but only the first numbersInSequence are filled and read.
        // Random.Range(0, 4) on ints yields 0 to 3, matching the four cases in FlashButton.
        int[] randomNums = new int[8];
        for (int i = 0; i < numbersInSequence; i++)
        {
            randomNums[i] = Random.Range(0, 4);
        }
        return randomNums;

    }

    void ActivateSequenceButtons()
    {
        b1.ActivateButton();
        b2.ActivateButton();
        b3.ActivateButton();
        b4.ActivateButton();
    }

    void DeactivateSequenceButtons()
    {
        b1.DeactivateButton();
        b2.DeactivateButton();
        b3.DeactivateButton();
        b4.DeactivateButton();
    }


	public bool GameInPlay(){
		return inPlay;
	}
    IEnumerator TimeCountdown()
    {
        if (countdownActive)
        {
            yield break;
        }
        countdownActive = true;
        timeLeft = timeLimit;
        while (timeLeft >= 0)
        {
            // Uses integer halving, so timeLimit 15 gives 7, and sparks2.Play is called on each
            // second from 7 down to 0.
            if (timeLeft <= (timeLimit / 2))
            {
                sparks2.Play();
            }
            timeLeftText.text = timeLeft.ToString();
            yield return new WaitForSeconds(1.0f);
            timeLeft--;
        }
        GameObject.Find("GameHandler").GetComponent<GameHandler>().GameOver();
        countdownActive = false;
    }
}
