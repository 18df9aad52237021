using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A game's status light: "good" is green, "bad" red and "neutral" yellow.
/// </summary>
public class Indicator : MonoBehaviour
{
    public void ChangeIndicator(string state)
    {
        var image = GetComponent<Image>();
        switch (state)
        {
            case "good":
                image.color = Color.green;
                break;
            case "bad":
                image.color = Color.red;
                break;
            case "neutral":
                image.color = Color.yellow;
                break;
        }
    }
}
