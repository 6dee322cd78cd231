namespace Alpha
{
    // What SceneController.TakeScreenshot captures.
    public enum ViewType
    {
        World
    }
}
