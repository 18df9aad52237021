/*
 * Passes a press on the screen to the linked HeatShields' StopRing.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeatShieldPress : MonoBehaviour
{
    public HeatShields myHS;

    public void PressedScreen()
    {
        myHS.StopRing();
    }

}
