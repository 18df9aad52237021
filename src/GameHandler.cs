using System.Collections;
using UnityEngine;

/// <summary>
/// Runs a diagnostic pass of each game in turn, then sets off a random malfunction every
/// minGameDelay–maxGameDelay s until the game is over.
/// </summary>
public class GameHandler : MonoBehaviour
{
    public AsteroidDestroyer asteroidDestroyer;
    public HeatShields heatShields;
    public SimonSays simonSays;
    public TrajectoryAlignment trajectoryAlignment;
    public PowerOutage powerOutage;

    public float minGameDelay;
    public float maxGameDelay;

    public GameObject gameOverPanel;

    private static bool inDiagnostics;
    private int diagnosticsStep;

    public static bool InDiagnostics()
    {
        return inDiagnostics;
    }

    void Start()
    {
        inDiagnostics = true;
        DiagnosticsRoutine();
    }

    /// <summary>
    /// Each game calls this when its diagnostic run ends; it starts the next run, and after the last
    /// it starts the game.
    /// </summary>
    public void DiagnosticsRoutine()
    {
        switch (diagnosticsStep++)
        {
            case 0:
                asteroidDestroyer.RunSimulation();
                break;
            case 1:
                heatShields.ActivateGameCall();
                break;
            case 2:
                simonSays.ActivateGameCall();
                break;
            case 3:
                trajectoryAlignment.ActivateGameCall();
                break;
            case 4:
                powerOutage.ActivateGameCall();
                break;
            default:
                inDiagnostics = false;
                StartCoroutine(Malfunctions());
                break;
        }
    }

    IEnumerator Malfunctions()
    {
        GameInterface.IGame[] games = { asteroidDestroyer, heatShields, simonSays, trajectoryAlignment, powerOutage };
        while (true)
        {
            yield return new WaitForSeconds(Random.Range(minGameDelay, maxGameDelay));
            var game = games[Random.Range(0, games.Length)];
            if (!game.GameInPlay())
            {
                game.ActivateGameCall();
            }
        }
    }

    public void GameOver()
    {
        StopAllCoroutines();
        gameOverPanel.SetActive(true);
        // Every countdown, ring and comet runs on scaled time, so this stops them all.
        Time.timeScale = 0;
    }
}
