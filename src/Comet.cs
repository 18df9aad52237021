/*
 * Moves one pooled comet image toward homingPos in 0.1-second steps. It explodes when BlowUp is
 * called or when it reaches the target, and reaching the target also costs the pod a life. The
 * explosion shows for half a second, then the comet goes back to the pool and reports to the
 * AsteroidDestroyer for sound, indicator and diagnostics counting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Comet : MonoBehaviour 
{
    public float speed = 1.0f;

    public Image cometImg;
    public Image explosionImg;
    public Transform homingPos;
	public Indicator gameLight;

    private RectTransform myTrans;
    private CometPool cometPool;
	private AsteroidDestroyer astDest;
    private bool active;
    private bool blowingUp;

    public void ActivateComet()
    {
        cometImg.enabled = true;
        active = true;
        // A comet still in flight is reused by the pool; its one MoveDown starts over.
        StopCoroutine("MoveDown");
        StartCoroutine("MoveDown");
    }

    public void DeactivateComet()
    {
        cometImg.enabled = false;
        active = false;
        StopCoroutine("MoveDown");
    }

	// Use this for initialization
    void Start()
    {
        myTrans = GetComponent<RectTransform>();
        cometPool = GameObject.Find("CometPool").GetComponent<CometPool>();
		astDest = GameObject.Find ("AsteroidDestroyer").GetComponent<AsteroidDestroyer> ();
    }

    public void BlowUp()
    {
        if (active)
        {
            StartCoroutine(BlowUpSequence());
        }
    }
	
    IEnumerator BlowUpSequence()
    {
        // Blocks a second explosion while one is running, and the same flag also ends MoveDown's
        // loop.
        if(blowingUp)
        {
            yield break;
        }
        blowingUp = true;

		// A comet that reaches the pod also goes through BlowUp, so it is counted here too and
		// plays the destroy sound.
		if (GameHandler.InDiagnostics()) {
			astDest.CollectSimulationComet ();
		}
		explosionImg.enabled = true;
		yield return new WaitForSeconds (0.5f);
        explosionImg.enabled = false;
        DeactivateComet();
        cometPool.ReturnComet(this);
        blowingUp = false;
		gameLight.ChangeIndicator ("good");
		astDest.BlowUpAudio ();

    }

    IEnumerator MoveDown()
    {
        while (!blowingUp && active)    
        {
            // Each step covers 0.1 × speed units every 0.1 s, so speed is in units per second:
            // with speed 1, a comet 3 units away arrives in about 3 s.
            myTrans.position = Vector3.MoveTowards(myTrans.position, homingPos.position, 0.1f * speed);



            // On arrival, BlowUp sets blowingUp before its first yield, so the loop ends after
            // this pass. The 0.1 check below still runs once and sets the indicator to bad until
            // BlowUpSequence sets it to good.
            if (Vector3.Distance(myTrans.position, homingPos.position) < 0.01f)
            {
                BlowUp();
				astDest.HitPod ();
            }

			if (Vector3.Distance(myTrans.position, homingPos.position) < 0.1f)
			{
				gameLight.ChangeIndicator ("bad");
				astDest.CometClose ();
			}

            yield return new WaitForSeconds(0.1f);
        }
    }
}
