using UnityEngine;

/// <summary>
/// The room lights: switches every Light under this object together.
/// </summary>
public class Lights : MonoBehaviour
{
    public void ToggleLight(bool on)
    {
        foreach (var roomLight in GetComponentsInChildren<Light>())
        {
            roomLight.enabled = on;
        }
    }
}
