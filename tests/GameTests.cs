/*
 * Checks the game scene's behaviour by playing it through the stub engine, one frame at a time,
 * with chosen keys pressed. The constructor loads the scene, and each test then starts a game
 * through GameScene.controller. Private fields are read by reflection through Field. Arrow rows
 * are read back from the arrows' rotations by Row. Harmless picks presses that cannot complete a
 * three-arrow demon pattern, so typing checks are not upset by kills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Each test loads the example's scene "Game" and plays it with frames and keys.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Each row lists one player's keys indexed by (int)Direction, so playerKeys[p][d] is the key
    /// player p presses for direction d; row 0, the arrow keys, also serves single play.
    /// </summary>
    static readonly KeyCode[][] playerKeys =
    {
        new[] { KeyCode.UpArrow, KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.LeftArrow },
        new[] { KeyCode.W, KeyCode.D, KeyCode.S, KeyCode.A },
        new[] { KeyCode.U, KeyCode.K, KeyCode.J, KeyCode.H },
    };

    /// <summary>
    /// xUnit makes a new instance for every test, so each test begins from a freshly built scene:
    /// LoadScene destroys every object left by the previous test and runs Build again, which also
    /// resets GameScene's static fields.
    /// </summary>
    public GameTests()
    {
        SceneManager.Register("Game", GameScene.Build);
        SceneManager.LoadScene("Game");
    }

    /// <summary>
    /// Only components on objects active in hierarchy are counted, which leaves out the inactive
    /// prefabs that Build keeps as originals for copying.
    /// </summary>
    static List<T> All<T>() where T : Component =>
        Engine.sceneObjects.Select(body => body.GetComponent<T>()).Where(found => found != null && found.gameObject.activeInHierarchy).ToList();

    static T Field<T>(object owner, string name) =>
        (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);

    static List<Transform> Arrows(Component owner)
    {
        // The owner's first child must be its direction container, and that container's first
        // child must be the object holding the arrows, as Build arranges with DirectionContainer
        // and Directions.
        Transform directions = owner.transform.GetChild(0).GetChild(0);
        return Enumerable.Range(0, directions.childCount).Select(directions.GetChild).ToList();
    }

    /// <summary>
    /// The arrows above a shaman or a demon, read from their rotation as a player reads them.
    /// </summary>
    static List<Direction> Row(Component owner) =>
        Arrows(owner).Select(arrow => (Direction)((360 - (int)arrow.rotation.eulerAngles.z) % 360 / 90)).ToList();

    /// <summary>
    /// One frame per arrow, always on player 0's keys.
    /// </summary>
    static void Type(IEnumerable<Direction> arrows)
    {
        foreach (Direction arrow in arrows)
        {
            Engine.RunFrame(playerKeys[0][(int)arrow]);
        }
    }

    /// <summary>
    /// The first arrow from the preferred one whose press leaves no demon's pattern at the end of
    /// the typed row, so that typing kills nothing.
    /// </summary>
    static Direction Harmless(List<Direction> typed, int preferred)
    {
        // Only a three-arrow tail is compared, so patterns of any other length never block a
        // choice; with typed [Up, Right] and preferred 1 it tries Right, Down, Left, Up in turn
        // and returns the first for which no demon's row equals [Up, Right, next]; if all four
        // would kill, First throws.
        List<List<Direction>> patterns = All<DemonScript>().Select(Row).ToList();
        return Enumerable.Range(preferred, 4).Select(i => (Direction)(i % 4))
            .First(next => !patterns.Any(pattern => pattern.SequenceEqual(typed.Skip(typed.Count - 2).Append(next))));
    }

    static DemonScript PlayUntilGameOver()
    {
        // 3600 frames at the stub's fixed deltaTime of 1/60 second is one minute of play, the
        // limit for a demon to arrive.
        GameScene.controller.StartGame((int)GameType.single);
        for (int frame = 0; frame < 3600 && !GameScene.gameOverPanel.activeSelf; frame++)
        {
            Engine.RunFrame();
        }
        Assert.True(GameScene.gameOverPanel.activeSelf);
        // The demon that reached the shaman is expected to be the one with its script disabled.
        DemonScript demon = All<DemonScript>().First(found => !found.enabled);
        Vector3 gap = demon.transform.position - All<ShamanScript>()[0].transform.position;
        // A squared distance of at most 1 is the stub engine's contact range, so this confirms
        // that the two actually touched.
        Assert.True(gap.x * gap.x + gap.y * gap.y <= 1f);
        return demon;
    }

    [Fact]
    public void SingleMakesOneShamanOnTheArrowKeysAndTheFirstWave()
    {
        GameScene.controller.StartGame((int)GameType.single);
        Assert.False(GameScene.startPanel.activeSelf);
        ShamanScript shaman = Assert.Single(All<ShamanScript>());
        Assert.Equal(new Vector3(0f, -3.5f, 0f), shaman.transform.position);
        Assert.Equal(playerKeys[0], Field<KeyCode[]>(shaman, "keys"));
        // The first wave is expected to be four demons with three arrows each.
        Assert.Equal(new[] { 3, 3, 3, 3 }, All<DemonScript>().Select(demon => Row(demon).Count));
    }

    [Fact]
    public void TwoMakesThreeShamansEachTypingOnItsOwnKeys()
    {
        GameScene.controller.StartGame((int)GameType.two);
        List<ShamanScript> shamans = All<ShamanScript>().OrderBy(shaman => Field<int>(shaman, "id")).ToList();
        Assert.Equal(new[] { 0, 1, 2 }, shamans.Select(shaman => Field<int>(shaman, "id")));
        var typed = new[] { new List<Direction>(), new List<Direction>(), new List<Direction>() };
        // Presses go round the players 0, 1, 2; press / 3 moves the preferred arrow each round, so
        // press 4 is player 1 preferring Right.
        for (int press = 0; press < 12; press++)
        {
            int player = press % 3;
            Direction next = Harmless(typed[player], press / 3);
            Engine.RunFrame(playerKeys[player][(int)next]);
            typed[player].Add(next);
            // Each shaman's row must show only what its own player typed.
            Assert.Equal(typed, shamans.Select(Row));
        }
    }

    [Fact]
    public void TwoShamansTypingOneDemonsPatternInTheSameFrameKillItOnce()
    {
        GameScene.controller.StartGame((int)GameType.two);
        var died = new List<int>();
        // The event is static, so the handler is removed again below to keep it from recording in
        // later tests.
        DemonScript.EnemyDeath record = died.Add;
        DemonScript.EnemyDied += record;
        foreach (Direction arrow in Row(All<DemonScript>()[0]))
        {
            // Both players press the same arrow in the same frame.
            Engine.RunFrame(playerKeys[0][(int)arrow], playerKeys[1][(int)arrow]);
        }
        DemonScript.EnemyDied -= record;
        Assert.Contains(0, died);
        // No id may be reported twice, so the demon died once despite two matching shamans.
        Assert.Equal(died.Distinct(), died);
    }

    [Fact]
    public void TypingAddsArrowsInOrderAndKeepsTheNewestTen()
    {
        GameScene.controller.StartGame((int)GameType.single);
        ShamanScript shaman = All<ShamanScript>()[0];
        // With LeftArrow and UpArrow pressed together, only Up is expected to be typed.
        Engine.RunFrame(KeyCode.LeftArrow, KeyCode.UpArrow);
        var typed = new List<Direction> { Direction.Up };
        Assert.Equal(typed, Row(shaman));
        for (int press = 0; press < 11; press++)
        {
            typed.Add(Harmless(typed, press));
            Type(typed.TakeLast(1));
            // After the 11 further presses, 12 arrows are typed and only the newest 10 remain, in
            // order.
            Assert.Equal(typed.TakeLast(10), Field<List<Direction>>(shaman, "directionList"));
            Assert.Equal(typed.TakeLast(10), Row(shaman));
        }
        // The ten arrows sit at local x 0, 0.5, and so on up to 4.5.
        Assert.Equal(Enumerable.Range(0, 10).Select(i => i * 0.5f), Arrows(shaman).Select(arrow => arrow.localPosition.x));
    }

    [Fact]
    public void TypingADemonsPatternKillsThatDemonAlone()
    {
        GameScene.controller.StartGame((int)GameType.single);
        ShamanScript shaman = All<ShamanScript>()[0];
        List<DemonScript> demons = All<DemonScript>();
        List<Direction> pattern = Row(demons[0]);
        Direction[] directions = Enum.GetValues<Direction>();
        // Two arrows before the pattern, such that no run of three through them matches a demon.
        List<Direction> before = directions.SelectMany(first => directions.Select(second => new List<Direction> { first, second }))
            .First(pair => !demons.Any(demon => Enumerable.Range(0, 2).Any(start => Row(demon).SequenceEqual(pair.Concat(pattern).Skip(start).Take(3)))));
        Type(before.Concat(pattern.Take(2)));
        // Two arrows of the pattern are not enough, so every demon is still alive.
        Assert.Equal(demons, All<DemonScript>());
        Type(pattern.Skip(2));
        // Completing the pattern kills demons[0] alone, and its three arrows leave the shaman's
        // list, so only the two arrows typed before it remain.
        Assert.Equal(demons.Skip(1), All<DemonScript>());
        Assert.Equal(before, Field<List<Direction>>(shaman, "directionList"));
        Assert.Equal(before, Row(shaman));
        Assert.Equal(new[] { 0f, 0.5f }, Arrows(shaman).Select(arrow => arrow.localPosition.x));
    }

    [Fact]
    public void KillingEveryWaveBringsTheNextAndTheLastPausesPlay()
    {
        GameScene.controller.StartGame((int)GameType.single);
        List<Direction> typed = Field<List<Direction>>(All<ShamanScript>()[0], "directionList");
        Predicate<DemonScript> alive = demon => demon.gameObject.activeInHierarchy;
        // Each pair is one wave's demon count and arrows per demon, six waves in order.
        foreach ((int count, int arrows) in new[] { (4, 3), (4, 4), (5, 3), (5, 4), (6, 4), (5, 5) })
        {
            List<DemonScript> wave = All<DemonScript>();
            Assert.Equal(Enumerable.Repeat(arrows, count), wave.Select(demon => Row(demon).Count));
            // Each pattern typed kills at least one demon.
            for (int tries = 0; tries < 2 * count && wave.Exists(alive); tries++)
            {
                // The first live demon's row is typed in full on player 0's keys.
                Type(Row(wave.Find(alive)));
            }
            Assert.DoesNotContain(wave, alive);
        }
        Assert.Empty(All<DemonScript>());
        // typed is the shaman's live list, so a copy is kept to compare with after one more press
        // that differs from the last arrow typed (or is Right when nothing is typed); after the
        // last wave play is paused, so the press must change nothing.
        List<Direction> paused = typed.ToList();
        Type(new[] { (Direction)(((int)typed.LastOrDefault() + 1) % 4) });
        Assert.Equal(paused, typed);
    }

    [Fact]
    public void ADemonThatReachesTheShamanShowsGameOverAndStops()
    {
        DemonScript demon = PlayUntilGameOver();
        Vector3 reached = demon.transform.position;
        // One more second of frames must leave the demon where it stopped.
        for (int frame = 0; frame < 60; frame++)
        {
            Engine.RunFrame();
        }
        Assert.Equal(reached, demon.transform.position);
    }

    [Fact]
    public void RestartLoadsAFreshSceneForANewGame()
    {
        PlayUntilGameOver();
        // Restart is expected to reload the scene: start panel shown, game over panel hidden, and
        // no shaman or demon until a new game starts.
        GameScene.controller.Restart();
        Assert.True(GameScene.startPanel.activeSelf);
        Assert.False(GameScene.gameOverPanel.activeSelf);
        Assert.Empty(All<ShamanScript>());
        Assert.Empty(All<DemonScript>());
        GameScene.controller.StartGame((int)GameType.single);
        Type(new[] { Direction.Right });
        Assert.Equal(new[] { Direction.Right }, Row(Assert.Single(All<ShamanScript>())));
        Assert.Equal(4, All<DemonScript>().Count);
    }

    [Fact]
    public void KillReportsTheEarliestMatchOnlyAndNothingForALongerPattern()
    {
        GameScene.controller.StartGame((int)GameType.single);
        var reported = new List<(int, int, int)>();
        DemonScript.firstMatch record = (firstMatch, size, shamanId) => reported.Add((firstMatch, size, shamanId));
        DemonScript.matches += record;
        DemonScript demon = All<DemonScript>()[0];
        // Here the first list is the typed row and the second the pattern: a two-arrow pattern
        // against a single typed arrow reports nothing.
        demon.Kill(new List<Direction> { Direction.Up }, new List<Direction> { Direction.Up, Direction.Up }, 5);
        // [Up, Right] occurs in [Right, Up, Right, Up, Right] at indices 1 and 3; only the
        // earliest is expected, giving (1, 2, 5) with the shaman id passed in.
        demon.Kill(new List<Direction> { Direction.Right, Direction.Up, Direction.Right, Direction.Up, Direction.Right },
            new List<Direction> { Direction.Up, Direction.Right }, 5);
        DemonScript.matches -= record;
        Assert.Equal(new[] { (1, 2, 5) }, reported);
    }

    [Fact]
    public void ContainerKeepsItsRowCentredAtHalfUnitSpacing()
    {
        Transform owner = new GameObject("Owner").transform;
        DirectionContainerScript container = UnityEngine.Object.Instantiate(GlobalObjects.directionContainerPrefab, Vector3.zero, Quaternion.identity);
        container.transform.SetParent(owner);
        foreach (Direction arrow in new[] { Direction.Up, Direction.Right, Direction.Down })
        {
            container.AddDirection(arrow);
        }
        // With three arrows the container is expected at local (-1, 1, -1) under its owner, and
        // its arrows at world x -0.5, 0 and 0.5.
        Assert.Equal(new Vector3(-1f, 1f, -1f), container.transform.localPosition);
        Assert.Equal(new[] { -0.5f, 0f, 0.5f }, Arrows(owner).Select(arrow => arrow.position.x));
        // Removing one arrow from index 1 drops Right, and the remaining two are expected to
        // recentre at x -0.25 and 0.25.
        container.RemoveDirection(1, 1);
        Assert.Equal(new[] { Direction.Up, Direction.Down }, Row(owner));
        Assert.Equal(new[] { -0.25f, 0.25f }, Arrows(owner).Select(arrow => arrow.position.x));
    }
}
