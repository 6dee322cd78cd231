// A screen that can be the gameplay's root control (Gameplay.RootControl).
public interface IGameState
{
    void Close(System.Action callBack);
    void SaveState(GameSession session);
    void LoadState(GameSession session);
}
