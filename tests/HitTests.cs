/*
 * Covers what a hit does across the game: the score and labels when an arrow strikes a raised
 * target, misses on the ground, arrows passing lowered targets, the category and bonus rules of
 * HitInfo, the counters and events of GameStatisticsManager, and the pool refusing to spawn past
 * its capacity or for a prefab it has no configuration for. The tests that use Play drive a
 * session through text commands and read its console output; the others build their objects
 * directly.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class HitTests
{
    [Fact]
    public void AnArrowShotAtARaisedTargetsRingScoresIt()
    {
        using (var play = new Play())
        {
            play.ShootAtMiddleTarget();
            var statistics = Play.Game.StatisticsManager;
            Assert.Equal(1, statistics.Hits);
            // Which ring gets hit is not fixed, so the score only has to be one of the ring
            // values.
            Assert.Contains(statistics.Score, new[] { 5, 10, 25, 50, 100 });
            Assert.Equal(statistics.Score.ToString(), ((ArcheryHud)ArcheryRange.MenuManager.Hud).ScoreText.text);
            // Exactly one flying label is spawned, and it shows the same score as the HUD.
            var label = Assert.Single(ArcheryRange.Pool.GetComponentsInChildren<FlyingScore>());
            Assert.Equal(statistics.Score.ToString(), label.GetComponent<TextMesh>().text);
            Assert.Contains("Sound: TargetHit", play.Output);
            // The arrow stuck in the target is the only pooled object under the first holder, and
            // its parent is the struck target's controller.
            var prop = Assert.Single(ArcheryRange.TargetHolders[0].GetComponentsInChildren<PooledGameObject>());
            var target = prop.transform.parent.GetComponent<UpDownArcheryTargetController>();
            Assert.Contains(target, ArcheryRange.Targets);
            // By 0.6 s later the struck target is expected to be down.
            play.Run("wait 0.6");
            Assert.False(target.IsActive);
        }
    }

    [Fact]
    public void AnArrowThatMeetsTheGroundIsAMissThatLowersTheAccuracy()
    {
        using (var play = new Play())
        {
            play.ShootAtMiddleTarget();
            // The mouse pitches the view down, so the second arrow meets the ground, which gives 2
            // shots, 1 hit and 1 miss.
            play.Run("mouse 0 3 1", "hold Fire1 2", "wait 1");
            var statistics = Play.Game.StatisticsManager;
            Assert.Equal(new[] { 2, 1, 1 }, new[] { statistics.Shots, statistics.Hits, statistics.Misses });
            Assert.Contains(ArcheryRange.Pool.GetComponentsInChildren<FlyingScore>(), l => l.GetComponent<TextMesh>().text == "miss");
            // The arrow that missed stays stuck in what it struck, so the pooled arrow's parent
            // under the second holder is named Obstacles.
            Assert.Equal("Obstacles", ArcheryRange.TargetHolders[1].GetComponentInChildren<PooledGameObject>().transform.parent.gameObject.name);

            // Waiting out the round shows the score board, where one hit in two shots reads 50%.
            play.Run("wait 60");
            Assert.Equal("50%", ((ArcheryScoreBoard)ArcheryRange.MenuManager.ScoreBoard).AccuracyText.text);
        }
    }

    [Fact]
    public void ADownTargetLetsArrowsThrough()
    {
        using (var play = new Play())
        {
            play.Run("click Start", "hold Fire1 2");
            // The arrow is already in flight here, and every raised target is lowered before the
            // arrow reaches it.
            foreach (var target in ArcheryRange.Targets.Where(t => t.IsActive))
            {
                target.Deactivate();
            }

            // The director raises none of them again into the arrow's way.
            foreach (var target in ArcheryRange.Targets)
            {
                target.CanBeActivated = false;
            }

            play.Run("wait 1");
            // With every target down, the arrow passes through and counts only as a miss.
            Assert.Equal(0, Play.Game.StatisticsManager.Hits);
            Assert.Equal(1, Play.Game.StatisticsManager.Misses);
        }
    }

    [Fact]
    public void HitCategoriesComeFromTheRawScoreAndADistantTargetDoublesIt()
    {
        // There is one raw score per category, from headshot down to five, and each hit flags only
        // its own category, so the expected arrays form a diagonal.
        var scores = new[] { 150, 100, 50, 25, 10, 5 };
        var hits = scores.Select(s => new HitInfo(Vector3.zero, Vector3.forward, s, true)).ToArray();
        Assert.Equal(new[] { true, false, false, false, false, false }, hits.Select(h => h.IsHeadshot));
        Assert.Equal(new[] { false, true, false, false, false, false }, hits.Select(h => h.IsBullseye));
        Assert.Equal(new[] { false, false, true, false, false, false }, hits.Select(h => h.IsFifty));
        Assert.Equal(new[] { false, false, false, true, false, false }, hits.Select(h => h.IsTwentyFive));
        Assert.Equal(new[] { false, false, false, false, true, false }, hits.Select(h => h.IsTen));
        Assert.Equal(new[] { false, false, false, false, false, true }, hits.Select(h => h.IsFive));
        // With no bonus, the score is the raw score and the message is just the number.
        Assert.Equal(50, hits[2].ScoreWithBonuses);
        Assert.Equal("50", hits[2].GetDecoratedHitMessage());

        // The sixth argument marks a distant hit. It doubles the score to 100, while the category
        // still follows the raw 50 and the message gains "x2".
        var distant = new HitInfo(Vector3.zero, Vector3.forward, 50, true, false, true);
        Assert.True(distant.IsFifty);
        Assert.Equal(100, distant.ScoreWithBonuses);
        Assert.Equal("50 x2", distant.GetDecoratedHitMessage());
    }

    [Fact]
    public void StatisticsCountEveryShotAndItsCategories()
    {
        var statistics = new GameStatisticsManager();
        var raised = 0;
        // One counter is hooked to four events. Of the hits below, only the bullseye, the fifty,
        // the distant hit and the moving hit raise them, which makes four.
        StatisticIncremented count = () => raised++;
        statistics.BullseyesIncremented += count;
        statistics.FiftiesIncremented += count;
        statistics.DistantHitsIncremented += count;
        statistics.MovingHitsIncremented += count;
        // With no shots yet, accuracy reads 0.
        Assert.Equal(0, statistics.Accuracy);

        statistics.AddHit(new HitInfo(Vector3.zero, Vector3.forward, 100, true));
        statistics.AddHit(new HitInfo(Vector3.zero, Vector3.forward, 50, true, false, true));
        // The fifth argument marks a moving hit; it is counted in MovingHits.
        statistics.AddHit(new HitInfo(Vector3.zero, Vector3.forward, 25, true, true));
        // A HitInfo built from only a point and a direction counts as a shot and a miss.
        statistics.AddHit(new HitInfo(Vector3.zero, Vector3.forward));

        // 100 + 50 × 2 for the distant hit + 25 = 225; the miss adds nothing.
        Assert.Equal(225, statistics.Score);
        Assert.Equal(new[] { 4, 3, 1 }, new[] { statistics.Shots, statistics.Hits, statistics.Misses });
        Assert.Equal(new[] { 1, 1, 1, 0 }, new[] { statistics.Bullseyes, statistics.Fifties, statistics.TwentyFives, statistics.HeadShots });
        // The two static hits are the ones not marked as moving: the 100 and the distant 50.
        Assert.Equal(new[] { 1, 1, 2 }, new[] { statistics.DistantHits, statistics.MovingHits, statistics.StaticHits });
        // Accuracy is hits over shots as a whole percentage, so 3 of 4 gives 75.
        Assert.Equal(75, statistics.Accuracy);
        Assert.Equal(4, raised);
    }

    [Fact]
    public void ADrainedPoolThrows()
    {
        GameObject pooled = null;
        Engine.RegisterScene("Pool", () =>
        {
            pooled = Engine.Prefab(new GameObject("Prop"));
            new GameObject("GameObjectPool").AddComponent<GameObjectPool>().poolConfigurations = new[]
            {
                new GameObjectPool.GameObjectPoolConfiguration { prefab = pooled, lifetime = 1 }
            };
        });
        Engine.LoadScene("Pool");

        // The pool is expected to hold a single Prop. The first spawn takes it at the position
        // given, and the second finds the pool drained.
        var spawned = GameObjectPool.Instance.Spawn(pooled, Vector3.one, Quaternion.identity);
        Assert.Equal(Vector3.one, spawned.transform.position);
        var error = Assert.Throws<Exception>(() => GameObjectPool.Instance.Spawn(pooled, Vector3.zero, Quaternion.identity));
        Assert.Equal("Object pool for prefab 'Prop' has been drained!", error.Message);
        // A prefab with no pool configuration throws as well.
        Assert.Throws<Exception>(() => GameObjectPool.Instance.Spawn(new GameObject("Unpooled"), Vector3.zero, Quaternion.identity));
    }
}
