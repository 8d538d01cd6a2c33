// The Game scene: the building, its tenants, the HUD and windows, and the quest tree.
public static class GameScene
{
    public static void Build()
    {
        Common.Basics();
        Common.SaveLoad();
    }
}
