// Stand-in for the GOG Galaxy SDK's stats listeners that GalaxyController overrides; nothing here calls them.
namespace Galaxy.Api
{
    public class GalaxyID { }

    public abstract class IUserStatsAndAchievementsRetrieveListener
    {
        public enum FailureReason { FAILURE_REASON_UNDEFINED }
        public abstract void OnUserStatsAndAchievementsRetrieveSuccess(GalaxyID userID);
        public abstract void OnUserStatsAndAchievementsRetrieveFailure(GalaxyID userID, FailureReason failureReason);
    }

    public abstract class IStatsAndAchievementsStoreListener
    {
        public enum FailureReason { FAILURE_REASON_UNDEFINED }
        public abstract void OnUserStatsAndAchievementsStoreSuccess();
        public abstract void OnUserStatsAndAchievementsStoreFailure(FailureReason failureReason);
    }
}
