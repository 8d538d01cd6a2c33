// The Game scene's world part (see GameScene.cs).
public static class GameWorld
{
    public static void Build(GameRefs refs)
    {
    }
}
