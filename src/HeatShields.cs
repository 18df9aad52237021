/*
 * Runs the heat-shield minigame. Three rings spin in Update, with ring 2 turning the other way and
 * ring 3 at half speed, and each press stops the next ring from 3 down to 1. Rings 2 and 1 must
 * each stop near a quarter-turn multiple of the ring stopped before them, or all three spin again
 * from ring 3. Presses are ignored for half a second after each one. Stopping ring 1 ends the
 * game, and outside diagnostics a countdown runs alongside that calls GameOver when it runs out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HeatShields : MonoBehaviour, GameInterface.IGame {

	public Transform ring1;
	public Transform ring2;
	public Transform ring3;

	public Image r1i;
	public Image r2i;
	public Image r3i;

	public float ringSpeed;
	public float baseNum;
	public float errorMargin = 5.0f;

	public Indicator gameLight;

	public GameObject heatShieldsPanel;

	private int currentRing = 3;
	private bool inPlay;
	private bool canPress = true;

    public Text timeLeftText;
    public int timeLimit = 0;
    public int timeLeft = 0;

	public AudioClip heatShieldsDown;
	public AudioClip heatShieldsUp;
	public AudioClip heatTap;
	public AudioClip heatPower;
	public AudioClip wrongAnswer;

	private AudioSource heatAudio;
	private AudioSource UIAudio;

	private bool r1s;
	private bool r2s;
	private bool r3s;

    void Update ()
	{
		if (r1s) {
			ring1.Rotate (Vector3.forward * Time.deltaTime * ringSpeed);
		}

		if (r2s) {
			ring2.Rotate (-Vector3.forward * Time.deltaTime * ringSpeed);
		}

		if (r3s) {
			ring3.Rotate (Vector3.forward / 2.0f *Time.deltaTime * ringSpeed);
		}

	}

	void Start ()
	{
		heatAudio = GameObject.Find ("HeatAudio").GetComponent <AudioSource> ();
		UIAudio = GameObject.Find ("HeatAudioUI").GetComponent <AudioSource> ();

	}

    public void StopRing()
    {
		// Allows one press per 0.5 s, and StopRingDelay re-enables presses, including after a
		// miss.
		if (canPress == false) {
			return;
		}
		canPress = false;
		StartCoroutine (StopRingDelay());
		switch (currentRing) {
		case 3:
			r3s = false;
			// Ring 3 sets the reference and cannot miss, and later checks read the ring angles
			// directly.
			baseNum = ring3.rotation.eulerAngles.z;
			r3i.color = Color.white;
			r2i.color = Color.blue;
			UIAudio.PlayOneShot (heatTap);
			break;
		case 2:
			r2s = false;
			if (CheckAngles (ring3.rotation.eulerAngles.z, ring2.rotation.eulerAngles.z) == false) {
				// A miss returns before currentRing is lowered, so the next press stops ring 3
				// again.
				RestartGame ();
				return;
			} 
			r2i.color = Color.white;
			r1i.color = Color.blue;
			UIAudio.PlayOneShot (heatTap);
			break;
		case 1:
			r1s = false;
			if (CheckAngles (ring2.rotation.eulerAngles.z, ring1.rotation.eulerAngles.z) == false) {
				RestartGame ();
				return;
			} 
			UIAudio.PlayOneShot (heatPower);
			r1i.color = Color.white;
			break;
		}
		currentRing--;
		if (currentRing == 0) {
			DeactivateGameCall ();
		}
    }

	IEnumerator StopRingDelay(){
		yield return new WaitForSeconds (0.5f);
		canPress = true;
	}

	public void ActivateGameCall ()
	{
		// Reset here as well as in StopRingDelay, because StopAllCoroutines in DeactivateGameCall
		// can cancel the delay and leave presses blocked.
		canPress = true;
		if (inPlay == true) {
			return;
		}
		r3i.color = Color.blue;
		currentRing = 3;
		gameLight.ChangeIndicator ("bad");
		r1s = r2s = r3s = true;
        inPlay = true;
		if (!GameHandler.InDiagnostics()) {
            StartCoroutine(TimeCountdown());
			heatAudio.PlayOneShot (heatShieldsDown);
		}
	}

	private void DeactivateGameCall ()
	{
		StopAllCoroutines ();
		gameLight.ChangeIndicator ("good");
		inPlay = false;
		if (GameHandler.InDiagnostics()) {
			GameObject.Find ("GameHandler").GetComponent<GameHandler> ().DiagnosticsRoutine ();
		} else {
			heatAudio.PlayOneShot (heatShieldsUp);
		}
        timeLeftText.text = string.Empty;
	}

	public bool GameInPlay(){
		return false;
	}

	public void PowerUp(){
		heatShieldsPanel.SetActive (true);
	}

	public void PowerDown(){
		heatShieldsPanel.SetActive (false);
	}

	/// <summary>
	/// Builds four targets at base+90, +180, +270 and +360, wrapped above 359, so base 300 gives
	/// 30, 120, 210 and 300. A compare of 118 against target 120 gives a DeltaAngle of −2, so 118
	/// lies within 120 ± errorMargin (5) and passes.
	/// </summary>
	bool CheckAngles(float baseNum, float compareNum){
		float[] checks = new float[4];
		float tempBase = baseNum;
		for (int i = 0; i < 4; i++) {
			tempBase += 90.0f;
			if (tempBase > 359) {
				tempBase -= 360;
			}
			checks [i] = tempBase;
		}
		foreach (var c in checks) {
			float overCheck = c + errorMargin;
			float underCheck = c - errorMargin;
			// Measured the short way round, so that 358 and 2 are 4° apart.
			float compare = c + Mathf.DeltaAngle (c, compareNum);
			if (compare <= overCheck && compare >= underCheck) {
				return true;
			}
		}
		heatAudio.PlayOneShot (wrongAnswer);
		return false;
	
	}

	void RestartGame(){
		currentRing = 3;
		r1s = r2s = r3s = true;
		r1i.color = Color.white;
		r2i.color = Color.white;
		r3i.color = Color.blue;
	}
    IEnumerator TimeCountdown()
    {
        // Shows timeLimit down to 0, one number per second, so GameOver comes after timeLimit + 1
        // seconds: with 10, that is 11 s.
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
