// The Game scene's ui part (see GameScene.cs).
public static class GameUi
{
    public static void Build(GameRefs refs)
    {
    }
}
