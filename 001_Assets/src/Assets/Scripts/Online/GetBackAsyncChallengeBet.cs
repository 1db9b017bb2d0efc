/*
 * Refunds a challenge stake as background Work. It closes the challenge, and in the Close
 * completion callback, whatever its closedSuccessfully argument, it moves to the main thread.
 * There it adds the prize to the stored player's money, persists it and calls the optional
 * callback.
 */
using Fusion;
using Fusion.Concurrency;
using System;

public class GetBackAsyncChallengeBet : Work
{
    private AsyncChallenge challenge;
    private Action callback;

    public GetBackAsyncChallengeBet(AsyncChallenge challenge, Action callback = null)
    {
        this.challenge = challenge;
        this.callback = callback;
    }

    // Runs concurrently (do NOT manipulate UnityObjects!)
    override protected void DoInternalWork()
    {
        challenge.Close(closedSuccessfully => UnityThreading.RunInMainThread(() => DoInUnityThread()));
    }

    // Runs on Unity's main thread (safe to manipulate UnityObjects)
    private void DoInUnityThread()
    {
        Player player = new SystemInfoDAO().GetPlayer();
        // Adds Prize once, so 500 restores 500, unlike the doubled amounts in
        // GetAsyncChallengeReward.
        player.Money += challenge.Prize;
        new PlayerDAO().Persist(player);
        if (this.callback != null)
        {
            this.callback();
        }
    }
}
