/*
 * Counts up the last level's results on a hover board. CountScore restarts the count, and Update
 * then shows the time, the collected count and the score scaled by the elapsed fraction of
 * CountingTime. SkipScoreCounting jumps straight to the final figures. State goes from Idle to
 * Counting to Finished, and only Counting drives updates.
 */
using System;
using UnityEngine;

public class LevelProgressHoverBoard : GameBaseBehaviour
{
    public TextMesh TimeText;
    public TextMesh WoblingsText;
    public TextMesh ScoreText;
    public float CountingTime = 2f;

    private float countingElapsed;

    public LevelProgressBoardState State { get; private set; }

    public void CountScore()
    {
        countingElapsed = 0f;
        State = LevelProgressBoardState.Counting;
        ShowFigures(0f);
    }

    public void SkipScoreCounting()
    {
        if (State != LevelProgressBoardState.Counting)
            return;

        ShowFigures(1f);
        State = LevelProgressBoardState.Finished;
    }

    private void Update()
    {
        if (State != LevelProgressBoardState.Counting)
            return;

        countingElapsed += Time.deltaTime;
        // Clamp01 caps the fraction at 1. With CountingTime 2 and 0.5 s elapsed, done is 0.25, so
        // a score of 1000 shows as 250.
        float done = Mathf.Clamp01(countingElapsed / CountingTime);
        ShowFigures(done);
        if (done >= 1f)
            State = LevelProgressBoardState.Finished;
    }

    private void ShowFigures(float done)
    {
        GameManager game = GameManager.Instance;
        TimeSpan time = TimeSpan.FromSeconds(game.LastLevelTime.TotalSeconds * done);
        TimeText.text = string.Format("{0:00}:{1:00}", (int)time.TotalMinutes, time.Seconds);
        WoblingsText.text = (int)(game.LastLevelCollectibles * done) + " / " + LevelPack.Instance.GetBonusesCount(game.CurrentLevelIndex);
        ScoreText.text = ((int)(game.LastLevelScore * done)).ToString();
    }

    public enum LevelProgressBoardState
    {
        Idle,
        Counting,
        Finished
    }
}
