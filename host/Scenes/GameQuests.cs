// The Game scene's quests part (see GameScene.cs).
public static class GameQuests
{
    public static void Build(GameRefs refs)
    {
    }
}
