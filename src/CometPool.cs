/*
 * Hands out the child Comet components in round-robin order and parks returned comets far off
 * screen.
 */
using UnityEngine;

public class CometPool : MonoBehaviour
{
    private int currentComet;

    private Comet[] comets;

	// Use this for initialization
	void Start ()
    {
        comets = GetComponentsInChildren<Comet>();
    }

    public Comet GetComet()
    {
        // Wraps to the first comet, so with three comets the calls give 0, 1, 2, 0, and a comet
        // still in flight is handed out again.
        if (currentComet >= comets.Length)
        {
            currentComet = 0;
        }
        var comet = comets[currentComet++];
        comet.ActivateComet();
        return comet;
    }

    public void ReturnComet(Comet comet)
    {
        var pos = comet.transform.localPosition;
        // Moves the comet to y 100000, out of view.
        pos.y = 100000;
        comet.transform.localPosition = pos;
        comet.DeactivateComet();
    }

    public void CollectAllComents()
    {
        foreach (var comet in comets)
        {
            ReturnComet(comet);
        }
    }
}
