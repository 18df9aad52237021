using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A lit button can be pressed. Powered off, it hides its image and ignores presses, but keeps
/// whether it is lit.
/// </summary>
public class Button : MonoBehaviour
{
    public Color onColor = Color.green;
    public Color offColor = Color.grey;
    public Color flashColor = Color.white;

    // Wired by the scene, as Unity's inspector would.
    public UnityEvent onClick = new UnityEvent();

    private bool isOn;
    private bool poweredOff;

    void Start()
    {
        FlashButton(false);
    }

    public void Pressed()
    {
        if (isOn && !poweredOff)
        {
            onClick.Invoke();
        }
    }

    public void ActivateButton()
    {
        isOn = true;
        FlashButton(false);
    }

    public void DeactivateButton()
    {
        isOn = false;
        FlashButton(false);
    }

    public bool IsButtonOn()
    {
        return isOn;
    }

    /// <summary>
    /// True shows the flash colour for 0.3 s, then the button's own colour again; false shows its
    /// own colour at once.
    /// </summary>
    public void FlashButton(bool flash)
    {
        GetComponent<Image>().color = flash ? flashColor : (isOn ? onColor : offColor);
        if (flash)
        {
            StartCoroutine(EndFlash());
        }
    }

    IEnumerator EndFlash()
    {
        yield return new WaitForSeconds(0.3f);
        FlashButton(false);
    }

    public void PowerButtonOff()
    {
        poweredOff = true;
        GetComponent<Image>().enabled = false;
    }

    public void PowerButtonOn()
    {
        poweredOff = false;
        GetComponent<Image>().enabled = true;
    }
}
