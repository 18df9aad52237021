/*
 * Runs the asteroid minigame. Once started, a coroutine takes a comet from the CometPool every 3
 * to 5 seconds and places it at a random x along the spawn line. The comets report back through
 * CometClose, HitPod, BlowUpAudio and CollectSimulationComet. Each pod hit lowers lives and shows
 * one of three damage effects before GameOver. In diagnostics, RunSimulation starts the same
 * spawning, stops it after five collected comets and then hands control back to the GameHandler.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AsteroidDestroyer : MonoBehaviour, GameInterface.IGame
{

    public CometPool cometPool;
    public int lives = 3;
    public float xBound;
    public float ySpawn;

    public ParticleSystem f1;
    public ParticleSystem f2;
    public ParticleSystem f3;

	public AudioClip incomingDebris;
	public AudioClip destroyAsteroidSound;
	public AudioClip podHitByAsteroid;


	public GameObject panel;
	private bool playingAudio = false;


	private AudioSource asteroidAudio;
	private int simulationI;
    private bool inPlay;
	private Vector3 origPos;

	/// <summary>
	/// The inPlay guard stops a second call, from the P key or from RunSimulation while running,
	/// from starting a second spawn loop.
	/// </summary>
	public void ActivateGameCall ()
	{
		if (inPlay){
			return;
		}
		inPlay = true;
		Debug.Log ("start asteroids");
		StartCoroutine (SpawnComets ());
	}

	public bool GameInPlay(){
		return inPlay;
	}

	public void PowerDown(){
		// PowerDown must come before PowerUp, since PowerUp restores the position saved here.
		origPos = panel.transform.position;
		panel.transform.position = new Vector3 (0, -1000, 0);
	}

	public void PowerUp(){
		panel.transform.position = origPos;
	}

	public void CollectSimulationComet(){
		simulationI++;
		// Counts destroyed comets during a simulation, and the fifth one ends it.
		if (simulationI >= 5) {
			StopSimulation ();
			GameObject.Find ("GameHandler").GetComponent<GameHandler> ().DiagnosticsRoutine ();
		}
	}

	public void RunSimulation(){
		simulationI = 0;
		ActivateGameCall ();
	}

	public void CometClose(){
		// Comets call this on every 0.1 s step while near the pod, so the flag lets the warning
		// play at most once per two-second PlayAudio run.
		if (playingAudio == false) {
			playingAudio = true;
			StartCoroutine (PlayAudio());
		}
	}

	public void HitPod(){
		asteroidAudio.PlayOneShot (podHitByAsteroid);
		lives--;
		// Four hits in total: starting from 3, the hits land on 2 (f1), 1 (f2) and 0 (f3), and the
		// fourth makes lives −1, which falls to the default GameOver.
		switch (lives) {
		case 2:
			f1.gameObject.SetActive (true);
			f1.Play ();
			break;
		case 1:
			f2.gameObject.SetActive (true);
			f2.Play ();
			break;
		case 0:
			f3.gameObject.SetActive (true);
			f3.Play ();
			break;
		default:
			GameObject.Find ("GameHandler").GetComponent<GameHandler> ().GameOver ();
			break;
		}
	}

	private void StopSimulation(){
		StopAllCoroutines ();
		// PlayAudio is stopped too, so the warning is allowed again by hand.
		playingAudio = false;
		cometPool.CollectAllComents ();
		inPlay = false;
	}


    IEnumerator SpawnComets()
    {
        // Runs until StopAllCoroutines in StopSimulation, since nothing else ends it.
        while (true)
        {
            var newComet = cometPool.GetComet();
            var newPos = new Vector3(Random.Range(-xBound, xBound), ySpawn, 0.0f);
            newComet.transform.localPosition = newPos;
            yield return new WaitForSeconds(Random.Range(3.0f, 5.0f));
        }
    }

	// Use this for initialization
	void Start ()
    {
        // Replaces any cometPool set in the inspector with the scene object found by name.
        cometPool = GameObject.Find("CometPool").GetComponent<CometPool>();
		asteroidAudio = GameObject.Find ("AsteroidAudio").GetComponent <AudioSource> ();
        f1.Stop();
        f2.Stop();
        f3.Stop();
    }
	
	// Update is called once per frame
	void Update ()
    {
		if (Input.GetKeyDown (KeyCode.P)) {
			ActivateGameCall ();
		}

    }

	public void BlowUpAudio(){

		asteroidAudio.PlayOneShot (destroyAsteroidSound);

	}


	IEnumerator PlayAudio(){
		asteroidAudio.PlayOneShot (incomingDebris);
	
		yield return new WaitForSeconds(2.0f);
		playingAudio = false;
	}
}
