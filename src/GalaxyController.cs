/*
 * Adapters that turn Galaxy SDK callbacks for retrieving and storing user stats and achievements
 * into plain C# events. They drop the user ID and the failure reason, so subscribers only learn
 * success or failure.
 */
using UnityEngine;
using Galaxy.Api;
using System;

public class StatsRequestListener : IUserStatsAndAchievementsRetrieveListener
{
    public event Action RequestSuccess;
    public event Action RequestFailed;

    public override void OnUserStatsAndAchievementsRetrieveFailure(GalaxyID userID, IUserStatsAndAchievementsRetrieveListener.FailureReason failureReason)
    {
        // With no subscriber the event is null and the callback does nothing.
        if(RequestFailed != null)
            RequestFailed();
    }

    public override void OnUserStatsAndAchievementsRetrieveSuccess(GalaxyID userID)
    {
        if (RequestSuccess != null)
            RequestSuccess();
    }
}

public class StatsStoreListener : IStatsAndAchievementsStoreListener
{
    public event Action StorageSuccess;
    public event Action StorageFailed;

    public override void OnUserStatsAndAchievementsStoreFailure(IStatsAndAchievementsStoreListener.FailureReason failureReason)
    {
        if (StorageFailed != null)
            StorageFailed();
    }

    public override void OnUserStatsAndAchievementsStoreSuccess()
    {
        if (StorageSuccess != null)
            StorageSuccess();
    }
}
