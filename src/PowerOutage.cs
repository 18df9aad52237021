/*
 * Runs the power-outage event. The room lights flicker twice, then every IGame found under games
 * is powered down, the work light and extra panels appear, and a set number of random outage
 * buttons are switched on. Each button switched off calls PowerButtonOff, and when none remain the
 * games and lights power up again, with the next outage needing one more button. Outside
 * diagnostics, a countdown shows the remaining life as a percentage and calls GameOver when it
 * runs out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PowerOutage : MonoBehaviour, GameInterface.IGame {

    /// <summary>
    /// Filled once in Start from the children of games, held as MonoBehaviour and cast to IGame on
    /// each use.
    /// </summary>
    private List<MonoBehaviour> gameI = new List<MonoBehaviour>();

	public GameObject games;
	public GameObject workLight;
    public GameObject otherPanels;
    public GameObject buttonGO;
    public GameObject powerPanel;

    public int buttonsAmount = 3;
    public int activeButtons;

    public Text lifeLeftL;
    public Text lifeLeftR;
    public Light preGameLight;

    public float timeLimit;
    public float timeLeft;

	public AudioClip powerAudioDown;
	public AudioClip powerAudioUp;
	public AudioClip powerDownNoise;
	public AudioClip powerUpNoise;

	private AudioSource powerAudio;
    private Button[] powerOutageButtons;
    private Lights roomLights;
    private MonoBehaviour[] monos;
	private bool inPlay;

    // Use this for initialization
    void Start()
    {
        roomLights = GameObject.Find("RoomLights").GetComponent<Lights>();
		powerAudio = GameObject.Find ("PowerAudio").GetComponent <AudioSource> ();
        GetAllGameI();
    }

    void Update()
    {
		if (Input.GetKeyDown (KeyCode.L)) {
			ActivateGameCall ();
		}
    }

	public void ActivateGameCall ()
	{
		if (inPlay) {
			return;
		}
		inPlay = true;
		StartCoroutine (LightFlicker());
		if (GameHandler.InDiagnostics ()) {
			preGameLight.enabled = false;
		}
	}

    /// <summary>
    /// The lights go off 0.3 s, on 1 s, off 0.3 s and on 1 s, and then the outage itself begins,
    /// about 2.6 s after the call.
    /// </summary>
    IEnumerator LightFlicker()
    {

        PowerDownLights();
        yield return new WaitForSeconds(0.3f);
        PowerUpLights();

        yield return new WaitForSeconds(1);
        PowerDownLights();

        yield return new WaitForSeconds(0.3f);
        PowerUpLights();

        yield return new WaitForSeconds(1);
        PowerDown();

        GetPowerOutageButtons();
        AssignOutageButtons();
		if (!GameHandler.InDiagnostics()) {
			StartCoroutine (TimeCountdown ());
			powerAudio.PlayOneShot (powerAudioDown);
			powerAudio.PlayOneShot (powerDownNoise);
		}

    }

	public bool GameInPlay(){
		return inPlay;
	}

    public void PowerUp()
    {
        // Also clears inPlay so the next ActivateGameCall can start another outage.
        inPlay = false;
        PowerUpGames();
        PowerUpLights();
        workLight.SetActive(false);
        otherPanels.SetActive(false);
        powerPanel.SetActive(false);
		if (GameHandler.InDiagnostics ()) {
			preGameLight.enabled = true;
			GameObject.Find ("GameHandler").GetComponent<GameHandler> ().DiagnosticsRoutine ();
		} else {
			// Stops the countdown here, and in diagnostics none was started.
			StopAllCoroutines ();
			powerAudio.PlayOneShot (powerAudioUp);
			powerAudio.PlayOneShot (powerUpNoise);
		}
    }
    public void PowerDown()
    {
        PowerDownGames();
        PowerDownLights();
        workLight.SetActive(true);
        otherPanels.SetActive(true);
    }

    private void PowerDownLights()
    {
        roomLights.ToggleLight(false);
    }
    private void PowerUpLights()
    {
        roomLights.ToggleLight(true);
    }

    private void PowerDownGames()
    {
        foreach (var mono in gameI)
        {
            var game = (GameInterface.IGame)mono;
            game.PowerDown();
        }
    }
    private void PowerUpGames()
    {
        foreach (var mono in gameI)
        {
            var game = (GameInterface.IGame)mono;
            game.PowerUp();
        }
    }

    private void GetAllGameI()
    {
        monos = games.GetComponentsInChildren<MonoBehaviour>();
        foreach (var m in monos)
        {
            if (m is GameInterface.IGame)
            {
                gameI.Add(m);
            }
        }
    }

    private void GetPowerOutageButtons()
    {
        powerOutageButtons = buttonGO.GetComponentsInChildren<Button>();
    }

    private void AssignOutageButtons()
    {
        // Picks random indices until n buttons that were off are switched on. A pick that lands on
        // a button already on is retried, so at least buttonsAmount buttons must be off for the
        // loop to finish.
        var n = buttonsAmount;
        while (n > 0)
        {
            var rIndex = Random.Range(0, powerOutageButtons.Length);
            if (powerOutageButtons[rIndex].IsButtonOn())
            {
                continue;
            }
            powerOutageButtons[rIndex].ActivateButton();
            n--;
        }
        activeButtons = buttonsAmount;
    }

    public void PowerButtonOff()
    {
        activeButtons--;
        if (activeButtons <= 0)
        {
            // Each cleared outage raises the count for the next one: 3 buttons, then 4, then 5.
            buttonsAmount++;
            PowerUp();
        }
    }

    IEnumerator TimeCountdown()
    {
        powerPanel.SetActive(true);
        timeLeft = timeLimit;
        while (timeLeft >= 0)
        {
            // Gives the percentage of time left as a float: with timeLimit 20 and timeLeft 15,
            // life is 75, and it reaches 0 on the last second shown.
            var life = (timeLeft / timeLimit) * 100;
            lifeLeftL.text = life.ToString();
            lifeLeftR.text = life.ToString();
            yield return new WaitForSeconds(1.0f);
            timeLeft--;
        }
        GameObject.Find("GameHandler").GetComponent<GameHandler>().GameOver();
    }
}
