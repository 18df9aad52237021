namespace GameInterface
{
    /// <summary>
    /// What GameHandler and PowerOutage call on each of the five games.
    /// </summary>
    public interface IGame
    {
        void ActivateGameCall();
        bool GameInPlay();
        void PowerDown();
        void PowerUp();
    }
}
