// The Game scene: the HUD and windows, the building with its tenants, and the quest tree, built in that order
// so that each part can wire what the parts before it hold.
public static class GameScene
{
    public static void Build()
    {
        Common.Basics();
        Common.SaveLoad();
        var refs = new GameRefs();
        GameUi.Build(refs);
        GameWorld.Build(refs);
        GameQuests.Build(refs);
    }
}
