/*
 * End-to-end xUnit facts that drive the game through the Play and Host helpers and the stubs. Each
 * one sets up a scene, feeds device controls, clicks or direct calls, and advances time with
 * Host.Run or Host.Frame. It then checks components, UI class lists and styles, tile contents, and
 * the Play.Logged counts of sounds, music and scene loads. The UI checks read trees built from
 * .uxml by element name, such as fill, cover, text-holder, character-holder and background.
 * Several Host.Run intervals are paired to land just before and just after a timed change, as 1.55
 * then 0.1 s around a scene load, so changing a game delay means moving both.
 */
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Users;
using UnityEngine.Tilemaps;
using UnityEngine.UIElements;
using Xunit;
using Object = UnityEngine.Object;

public class GameTests
{
    [Fact]
    public void MenuTakesOneClickAfterTheIntroAndFillsIntoCharacterSelection()
    {
        Play.Start();
        Host.Run(4.3f);
        // The first click, at 4.3 s, must not start the game: 0.2 s later no gameStart sound is
        // logged.
        Host.Click("start-button");
        Host.Run(0.2f);
        Assert.Equal(0, Play.Logged("sound: gameStart"));
        // Two quick clicks must still make one start; gameStart and the CharacterSelection load
        // are each counted once after everything has settled.
        Host.Click("start-button");
        Host.Click("start-button");
        Host.Run(2.25f);
        // By 2.25 s after those clicks the fill element carries fill-black, and by 3.95 s one
        // CharacterSelector exists.
        Assert.True(Play.Root<MenuUI>().Q<VisualElement>("fill").ClassListContains("fill-black"));
        Host.Run(1.7f);
        Assert.Single(Host.Find<CharacterSelector>());
        Assert.Equal(1, Play.Logged("sound: gameStart"));
        Assert.Equal(1, Play.Logged("scene: CharacterSelection"));
    }

    [Fact]
    public void LoadOverlayOutlivesTheLoadItTriggersAndThenRemovesItself()
    {
        Play.Start();
        GameManager.Instance.GoToCharacterSelect();
        // The load lands between 1.55 and 1.65 s after the request: no selector before, exactly
        // one after.
        Host.Run(1.55f);
        Assert.Empty(Host.Find<CharacterSelector>());
        Host.Run(0.1f);
        Assert.Single(Host.Find<CharacterSelector>());
        // Just after the load the overlay still holds cover-in over the new scene; 2 s later no
        // LoadUI is left, and the scene was loaded once.
        Assert.True(Play.Root<LoadUI>().Q<VisualElement>("cover").ClassListContains("cover-in"));
        Host.Run(2);
        Assert.Empty(Host.Find<LoadUI>());
        Assert.Equal(1, Play.Logged("scene: CharacterSelection"));
    }

    [Fact]
    public void TwoPlayersJoinPickDistinctCharactersAndStartTheMatch()
    {
        // devices[0] is the keyboard and devices[1] an idle gamepad; the gamepad added here joins
        // before the keyboard, so it owns row 0 and the first place in every list checked below.
        List<InputDevice> devices = Play.ToSelection(1);
        InputDevice keyboard = devices[0];
        Gamepad gamepad = InputSystem.AddDevice<Gamepad>();
        Play.Tap(gamepad, "buttonSouth");
        Play.Tap(keyboard, "enter");
        List<VisualElement> rows = Play.Root<CharacterSelector>().Q<VisualElement>("text-holder").Children().ToList();
        // A joined row hides its third child and shows its second.
        Assert.Equal(DisplayStyle.None, rows[0][2].style.display);
        Assert.Equal(DisplayStyle.Flex, rows[0][1].style.display);
        // After the keyboard's second enter and the gamepad's buttonSouth, the two rows must carry
        // different background colours.
        Play.Tap(keyboard, "enter");
        Play.Tap(gamepad, "buttonSouth");
        Assert.NotEqual(rows[1].style.backgroundColor, rows[0].style.backgroundColor);
        // One dpad left from the gamepad gives the options holder option-2, option-3 and option-4,
        // with its first child lacking character-background at index 3; the confirmed picks come
        // out as Character 4 for the gamepad and Character 1 for the keyboard.
        Play.Tap(gamepad, "dpad/left");
        VisualElement options = Play.Root<CharacterSelector>().Q<VisualElement>("character-holder")[0];
        Assert.All(new[] { "option-2", "option-3", "option-4" }, c => Assert.True(options.ClassListContains(c)));
        Assert.Equal(3, options.Children().ToList().FindIndex(o => !o.ClassListContains("character-background")));
        Play.Tap(gamepad, "buttonSouth");

        GameManager game = GameManager.Instance;
        Assert.Equal(new[] { "Character 4", "Character 1" }, game.userCharacterPrefabs.Select(p => p.name));
        // Users are compared by id, in join order, against the users paired to each device, and
        // none of their actions may still be enabled once the match starts.
        Assert.Equal(new[] { gamepad, keyboard }.Select(d => InputUser.FindUserPairedToDevice(d).Value.id), game.connectedUsers.Select(u => u.id));
        Assert.All(game.connectedUsers, u => Assert.DoesNotContain(u.actions, a => a.enabled));
        Play.NextLevel();
        // Entering the level gives one Character per joined player.
        Assert.Equal(2, Host.Find<Character>().Count);
        // The idle gamepad no longer joins, and a gamepad plugged in now is left unpaired.
        Assert.False(((Controls)InputUser.FindUserPairedToDevice(devices[1]).Value.actions).Connecting.Connect.enabled);
        Assert.False(InputUser.FindUserPairedToDevice(InputSystem.AddDevice<Gamepad>()).HasValue);
    }

    [Fact]
    public void BackUnreadiesThenLeavesAndOnlyFourPlayersJoin()
    {
        List<InputDevice> devices = Play.ToSelection(4);
        // Every device in the list presses the join control Play.Connect names for it, devices[4]
        // included.
        devices.ForEach(d => Play.Tap(d, Play.Connect(d)));
        List<VisualElement> rows = Play.Root<CharacterSelector>().Q<VisualElement>("text-holder").Children().ToList();
        // All rows hide their third child, so each one has been filled.
        Assert.All(rows, r => Assert.Equal(DisplayStyle.None, r[2].style.display));
        Play.Tap(devices[0], "enter");
        // rows[0] after one enter gives the ready colour; rows[2], joined and never readied, keeps
        // the other colour and serves as the not-ready reference.
        Color ready = rows[0].style.backgroundColor;
        // devices[1] is not yet at the ready colour after one buttonSouth and reaches it only
        // after its second.
        Play.Tap(devices[1], "buttonSouth");
        Assert.NotEqual(ready, rows[1].style.backgroundColor);
        // The first escape only unreadies, returning row 0 to the colour of rows[2]; the second
        // escape leaves the row, which shows its third child again and hides its first, and enter
        // then joins it again.
        Play.Tap(devices[0], "escape");
        Assert.Equal(rows[2].style.backgroundColor, rows[0].style.backgroundColor);
        Play.Tap(devices[1], "buttonSouth");
        Assert.Equal(ready, rows[1].style.backgroundColor);
        Play.Tap(devices[0], "escape");
        Assert.Equal(DisplayStyle.Flex, rows[0][2].style.display);
        Assert.Equal(DisplayStyle.None, rows[0][0].style.display);
        Play.Tap(devices[0], "enter");
        Assert.Equal(DisplayStyle.None, rows[0][2].style.display);
        Play.Tap(devices[4], "buttonSouth");
        // Although devices[4] pressed its join control, its Select action stays disabled, so no
        // fifth player is let in.
        Assert.False(((Controls)InputUser.FindUserPairedToDevice(devices[4]).Value.actions).Menu.Select.enabled);
    }

    [Fact]
    public void LevelIsARoomPathFromATopStartToABottomExitInsideABorder()
    {
        Play.ToLevel(1);
        // Four levels are built in a row and each is checked afresh, with width and height reread
        // every time.
        for (int build = 0; build < 4; build++)
        {
            int width = GameManager.Instance.levelWidth, height = GameManager.Instance.levelHeight;
            var map = new int[width, height];
            List<Transform> placed = Enumerable.Range(0, LevelManager.Instance.transform.childCount)
                .Select(i => LevelManager.Instance.transform.GetChild(i)).ToList();
            foreach (Transform room in placed.Where(t => t.gameObject.name.StartsWith("Room")))
            {
                // Rooms are 10 by 8 cells and stack downward, so a room named Room 2 at (20, -8)
                // is stored as 2 in map[2, 1]; name[5] is the digit after the word and its space.
                map[(int)room.position.x / 10, (int)-room.position.y / 8] = room.gameObject.name[5] - '0';
            }
            Assert.Equal(width * height, placed.Count(t => t.gameObject.name.StartsWith("Room")));
            // Row 0 holds exactly one type 4 room, the entry. In each row the rooms must form one
            // unbroken run that contains the column entered from above: columns 1 to 3 give a
            // count of 3 = 3 - 1 + 1. The row's single exit, type 2, or type 5 in the last row,
            // must sit at one end of the run and becomes the next row's entry.
            int entry = Enumerable.Range(0, width).Single(x => map[x, 0] == 4);
            for (int y = 0; y < height; y++)
            {
                List<int> path = Enumerable.Range(0, width).Where(x => map[x, y] != 0).ToList();
                Assert.Equal(path.Count, path.Last() - path.First() + 1);
                int exit = path.Single(x => map[x, y] == (y == height - 1 ? 5 : 2));
                Assert.Contains(entry, path);
                Assert.True(exit == path.First() || exit == path.Last());
                entry = exit;
            }

            Tilemap ground = Host.Find<TilemapCollider2D>().Single().GetComponent<Tilemap>();
            // For a 4 by 2 level, right is 40 and bottom is -16: rows 1, 0, -17 and -18 must be
            // solid from x = -2 to 41, and columns -2, -1, 40 and 41 from y = -16 to -1.
            int right = width * 10, bottom = -height * 8;
            for (int x = -2; x <= right + 1; x++)
            {
                Assert.All(new[] { 1, 0, bottom - 1, bottom - 2 }, y => Assert.True(ground.HasTile(new Vector3Int(x, y, 0))));
            }
            for (int y = bottom; y < 0; y++)
            {
                Assert.All(new[] { -2, -1, right, right + 1 }, x => Assert.True(ground.HasTile(new Vector3Int(x, y, 0))));
                // Column 0 may hold ground only on rows that are multiples of 8.
                Assert.False(ground.HasTile(new Vector3Int(0, y, 0)) && y % 8 != 0);
            }
            // The cell (4, -8), below room (0, 0), is ground exactly when that room is not type 2.
            Assert.Equal(map[0, 0] != 2, ground.HasTile(new Vector3Int(4, -8, 0)));
            // The second tilemap must also cover the outer corners and the cell (4, -8).
            Tilemap background = Host.Find<Tilemap>().Single(t => t != ground);
            Assert.All(new[] { new Vector3Int(-2, bottom - 2, 0), new Vector3Int(right + 1, 1, 0), new Vector3Int(4, -8, 0) }, p => Assert.True(background.HasTile(p)));
            // The confiner path runs clockwise from (-1, 1) through (right + 1, 1) and (right + 1,
            // bottom - 1) to (-1, bottom - 1), in that order.
            Assert.Equal(new[] { new Vector2(-1, 1), new Vector2(right + 1, 1), new Vector2(right + 1, bottom - 1), new Vector2(-1, bottom - 1) },
                Host.Find<PolygonCollider2D>().Single().GetPath(0));

            // None of these components may remain anywhere once the level is built.
            Assert.Empty(Host.Find<GroundTile>());
            Assert.Empty(Host.Find<Obstical>());
            Assert.Empty(Host.Find<Spawner>());
            Vector3 exitRoom = placed.Single(t => t.gameObject.name == "Room 5").position;
            // The finish line sits 5.5 right of and 6 below the exit room's position, and every
            // type 0 room has spikes 3.5 right of and 6.5 below its own position.
            Assert.Equal(exitRoom + new Vector3(5.5f, -6, 0), Host.Find<FinishLine>().Single().transform.position);
            foreach (Transform room in placed.Where(t => t.gameObject.name == "Room 0"))
            {
                Assert.Contains(placed, t => t.GetComponent<Spikes>() != null && t.position == room.position + new Vector3(3.5f, -6.5f, 0));
            }
            // Going to the level again and then on to the next builds a fresh level for the
            // following pass.
            GameManager.Instance.GoToLevel();
            Play.NextLevel();
        }
    }

    [Fact]
    public void ProbabilisticNeverPicksAZeroWeightAndMayPickNothing()
    {
        Play.Start();
        var picked = new GameObject("picked");
        var never = new GameObject("never");
        GameObject Marker(params (GameObject, int)[] chances)
        {
            var marker = new GameObject("Probabilistic");
            Scenes.Chances(marker.AddComponent<Probabilistic>(), chances);
            return marker;
        }
        // zero weighs never at 0 and picked at 1, and nothing offers a single null entry at weight
        // 1, a choice of no object. So each copy of zero must yield picked and each copy of
        // nothing yields no object, while no Probabilistic marker, the two templates included,
        // survives the frame.
        GameObject zero = Marker((never, 0), (picked, 1));
        GameObject nothing = Marker((null, 1));
        for (int i = 0; i < 5; i++)
        {
            Object.Instantiate(zero);
            Object.Instantiate(nothing);
        }
        Host.Frame();
        List<string> names = Host.Find<Transform>().Select(t => t.gameObject.name).ToList();
        Assert.Equal(5, names.Count(n => n == "picked"));
        Assert.DoesNotContain("never", names);
        Assert.DoesNotContain("Probabilistic", names);
    }

    [Fact]
    public void EachPlayerGetsItsCharacterAtItsSpawnPointWithItsControlsInTheCameraGroup()
    {
        List<Character> characters = Play.ToRace(2);
        Transform spawner = Host.Find<CharacterSpawner>().Single().transform;
        List<CinemachineTargetGroup.Target> targets = Host.Find<CinemachineTargetGroup>().Single().m_Targets;
        for (int i = 0; i < 2; i++)
        {
            Assert.Equal(i, characters[i].characterNum);
            // Slot i shows the sprite numbered i + 1, so player 0 stands as 1 standing.
            Assert.Equal($"{i + 1} standing", characters[i].GetComponent<SpriteRenderer>().sprite.name);
            Assert.Equal(spawner.GetChild(i).position.x, characters[i].transform.position.x);
            // x must match the spawn point exactly, while y gets three decimals of tolerance.
            Assert.Equal(spawner.GetChild(i).position.y, characters[i].transform.position.y, 3);
            Assert.Contains(targets, t => t.target == characters[i].transform);
        }
        // Only the second device's stick is pushed, and only character 1 moves: character 0 keeps
        // its spawn x, so each character answers just to its own device.
        InputSystem.devices[1].Set("leftStick/x", 1);
        Host.Run(0.3f);
        Assert.Equal(spawner.GetChild(0).position.x, characters[0].transform.position.x);
        Assert.True(characters[1].transform.position.x > spawner.GetChild(1).position.x + 0.2f);
    }

    [Fact]
    public void CountdownShowsThreeTwoOneGoAndOnlyThenEnablesMovement()
    {
        Character character = Play.ToLevel(1)[0];
        VisualElement ui = Play.Root<LevelUI>();
        InputDevice keyboard = InputSystem.devices[0];
        float start = character.transform.position.x;
        // Timeline from entering the level: three-count is still hidden at 1.95 s and shown at
        // 2.05 s along with the main theme, one-count is shown at 3.25 s, go at 3.85 s, and go is
        // hidden again at 4.45 s.
        Host.Run(1.95f);
        Assert.Equal(DisplayStyle.None, ui.Q<Label>("three-count").style.display);
        Host.Run(0.1f);
        Assert.Equal(DisplayStyle.Flex, ui.Q<Label>("three-count").style.display);
        Assert.Equal(1, Play.Logged("music: mainTheme"));
        Host.Run(1.2f);
        Assert.Equal(DisplayStyle.Flex, ui.Q<Label>("one-count").style.display);
        // d is held from before go; at go the character has still not left its start, even though
        // Play.Moves(0) reports true.
        keyboard.Set("d", 1);
        Host.Run(0.6f);
        Assert.Equal(DisplayStyle.Flex, ui.Q<Label>("go-count").style.display);
        Assert.Equal(start, character.transform.position.x);
        Assert.True(Play.Moves(0));
        // d is released and pressed anew, and within 0.6 s the character is more than one unit
        // right of its start.
        keyboard.Set("d", 0);
        keyboard.Set("d", 1);
        Host.Run(0.6f);
        Assert.Equal(DisplayStyle.None, ui.Q<Label>("go-count").style.display);
        Assert.True(character.transform.position.x > start + 1);
    }

    [Fact]
    public void RunningIsCappedBrakesToAStopAndJumpsOnceMoreInTheAir()
    {
        List<Character> characters = Play.ToRace(2);
        Rigidbody2D body = characters[0].GetComponent<Rigidbody2D>();
        InputDevice keyboard = InputSystem.devices[0];
        keyboard.Set("d", 1);
        Host.Run(1);
        // The cap is 6, with room for one fixed step's push on top: the physics stub turns a force
        // of 35 at mass 1 into 35 × 0.02 = 0.7 of speed in one step, so up to 6.7 passes.
        Assert.InRange(body.velocity.x, 6f, 6f + 35 * 0.02f + 1e-4f);
        Assert.Equal(Quaternion.identity, characters[0].transform.rotation);
        keyboard.Set("d", 0);
        keyboard.Set("a", 1);
        Host.Run(0.1f);
        // Turning left shows as a 180 degree turn about y within 0.1 s.
        Assert.Equal(Quaternion.Euler(0, 180, 0), characters[0].transform.rotation);
        keyboard.Set("a", 0);
        Host.Run(0.5f);
        // With no key held the character brakes to a full stop of exactly 0 within 0.5 s.
        Assert.Equal(0, body.velocity.x);
        // A stick tilt of -0.4 must leave character 1 with no x speed at all.
        InputSystem.devices[1].Set("leftStick/x", -0.4f);
        Host.Run(0.2f);
        Assert.Equal(0, characters[1].GetComponent<Rigidbody2D>().velocity.x);

        float ground = characters[0].transform.position.y;
        keyboard.Set("space", 1);
        // A jump sets the vertical speed to 8.5 at the press itself, before any more time runs.
        Assert.Equal(8.5f, body.velocity.y);
        keyboard.Set("space", 0);
        Host.Run(0.3f);
        Assert.Equal("1 jumping", characters[0].GetComponent<SpriteRenderer>().sprite.name);
        // A second press 0.3 s into the air jumps again with the same 8.5, while a third press 0.1
        // s later leaves the rising speed untouched.
        keyboard.Set("space", 1);
        Assert.Equal(8.5f, body.velocity.y);
        keyboard.Set("space", 0);
        Host.Run(0.1f);
        float rising = body.velocity.y;
        keyboard.Set("space", 1);
        Assert.Equal(rising, body.velocity.y);
        keyboard.Set("space", 0);
        Host.Run(3);
        // After landing, y is back at the ground within three decimals, the standing sprite
        // returns, and a jump is available again.
        Assert.Equal(ground, characters[0].transform.position.y, 3);
        Assert.Equal("1 standing", characters[0].GetComponent<SpriteRenderer>().sprite.name);
        keyboard.Set("space", 1);
        Assert.Equal(8.5f, body.velocity.y);
    }

    [Fact]
    public void SpikesHalveTheSpeedCapForTwoSecondsWhileBlinking()
    {
        Character character = Play.ToRace(1)[0];
        Rigidbody2D body = character.GetComponent<Rigidbody2D>();
        SpriteRenderer sprite = character.GetComponent<SpriteRenderer>();
        InputDevice keyboard = InputSystem.devices[0];
        // Spikes are obstacle G, placed 0.8 right of the character, so the hit is logged within
        // 0.05 s.
        GameObject spikes = Object.Instantiate(GameManager.Instance.GetObstical('G'), character.transform.position + new Vector3(0.8f, 0, 0), Quaternion.identity, LevelManager.Instance.transform);
        Host.Run(0.05f);
        Assert.Equal(1, Play.Logged("sound: spikeHit"));
        // The hit halves the sprite alpha to 0.5, and the spikes are then destroyed so they cannot
        // hit again.
        Assert.Equal(0.5f, sprite.color.a);
        Object.Destroy(spikes);
        keyboard.Set("d", 1);
        Host.Run(0.8f);
        // The cap drops to half: the run speed sits between 3 and 3.7 plus a margin, the same
        // one-step allowance used for the full cap of 6.
        Assert.InRange(body.velocity.x, 3f, 3f + 35 * 0.02f + 1e-4f);
        keyboard.Set("d", 0);
        Host.Run(1.2f);
        // By 2.05 s after the hit the alpha is 1 again, and a run to the left then passes 5, so
        // the full cap is back.
        Assert.Equal(1f, sprite.color.a);
        keyboard.Set("a", 1);
        Host.Run(0.6f);
        Assert.True(body.velocity.x < -5);
    }

    [Fact]
    public void SpringsBounceWhatIsNotRisingFastAndOpenForHalfASecond()
    {
        Character character = Play.ToRace(1)[0];
        Rigidbody2D body = character.GetComponent<Rigidbody2D>();
        Vector3 at = character.transform.position;
        // Springs are obstacle A: one sits 0.8 right of the character, and a second sits 2 units
        // above its start.
        GameObject spring = Object.Instantiate(GameManager.Instance.GetObstical('A'), at + new Vector3(0.8f, 0, 0), Quaternion.identity, LevelManager.Instance.transform);
        Object.Instantiate(GameManager.Instance.GetObstical('A'), at + new Vector3(0, 2, 0), Quaternion.identity, LevelManager.Instance.transform);
        Host.Run(0.05f);
        // Within 0.05 s the first spring throws the body upward faster than 15 and shows its open
        // sprite.
        Assert.True(body.velocity.y > 15);
        Assert.Equal("open spring", spring.GetComponent<SpriteRenderer>().sprite.name);
        Host.Run(0.15f);
        Assert.True(character.transform.position.y > at.y + 2.5f);
        // The character passes more than 2.5 above its start, beyond the upper spring, yet
        // springBounce is logged once, so a body already rising this fast is not bounced again.
        Assert.Equal(1, Play.Logged("sound: springBounce"));
        Host.Run(0.35f);
        // The spring, open by 0.05 s, is closed again by 0.55 s.
        Assert.Equal("closed spring", spring.GetComponent<SpriteRenderer>().sprite.name);
    }

    [Fact]
    public void FinishersScoreByOrderAndRoundsGrowTheLevelUntilTheScoreboard()
    {
        List<Character> characters = Play.ToRace(3);
        GameManager game = GameManager.Instance;
        Play.Finish(characters[1]);
        // With three racers the first finisher scores 2 and the second scores 1, as the points
        // after each finish show.
        Assert.Equal(new[] { 0, 2, 0 }, game.characterPoints);
        // A finished character moves to layer 7, leaves the camera group and stops taking input,
        // while the others still move.
        Assert.Equal(7, characters[1].gameObject.layer);
        Assert.DoesNotContain(Host.Find<CinemachineTargetGroup>().Single().m_Targets, t => t.target == characters[1].transform);
        Assert.False(Play.Moves(1));
        Assert.True(Play.Moves(0));
        // Moving the finished character up and finishing it again adds no points and no second
        // flagReached sound.
        characters[1].transform.position += new Vector3(0, 3, 0);
        Host.Run(0.05f);
        Play.Finish(characters[1]);
        Assert.Equal(1, Play.Logged("sound: flagReached"));
        Play.Finish(characters[0]);
        Assert.Equal(new[] { 1, 2, 0 }, game.characterPoints);
        Assert.False(Play.Moves(2));
        // After the second finish the third racer can no longer move and keeps 0. The level size
        // is then 4 by 2, the next level indeed has 8 rooms, and one more round raises the size to
        // 4 by 3.
        Assert.Equal((4, 2), (game.levelWidth, game.levelHeight));

        characters = Play.NextLevel();
        Assert.Equal(8, Host.Find<Transform>().Count(t => t.gameObject.name.StartsWith("Room")));
        Play.Finish(characters[2]);
        Play.Finish(characters[0]);
        Assert.Equal(new[] { 2, 2, 2 }, game.characterPoints);
        Assert.Equal((4, 3), (game.levelWidth, game.levelHeight));
        // The scoreboard appears within 1.6 s of the last finish, and within 0.5 s more the menu
        // theme has been started a second time.
        Host.Run(1.6f);
        Assert.Single(Host.Find<ScoreboardUI>());
        Host.Run(0.5f);
        Assert.Equal(2, Play.Logged("music: menuTheme"));
    }

    [Fact]
    public void ScoreboardWithNoPointsLeadsToAnotherCycleOfThreeLevels()
    {
        List<Character> characters = Play.ToLevel(1);
        Play.Finish(characters[0]);
        Play.Finish(Play.NextLevel()[0]);
        Host.Run(4);
        // With one player only the first card is shown, carrying that character's standing sprite.
        List<VisualElement> cards = Play.Root<ScoreboardUI>().Q<VisualElement>("background").Children().ToList();
        Assert.Equal(DisplayStyle.Flex, cards[0].style.display);
        Assert.Equal("1 standing", cards[0][0].style.backgroundImage.sprite.name);
        Assert.Equal(DisplayStyle.None, cards[1].style.display);
        Host.Run(3.5f);
        // A lone racer's finishes score 0, and the count plays scoreCount and scoreFinalized once
        // each.
        Assert.Equal("0", cards[0].Q<Label>("score").text);
        Assert.Equal(1, Play.Logged("sound: scoreCount"));
        Assert.Equal(1, Play.Logged("sound: scoreFinalized"));
        // With no points scored no end screen follows; three more levels are raced, and the
        // scoreboard returns 1.6 s after the third finish.
        for (int round = 0; round < 3; round++)
        {
            Assert.Empty(Host.Find<EndGameUI>());
            Play.Finish(Play.NextLevel()[0]);
        }
        Host.Run(1.6f);
        Assert.Single(Host.Find<ScoreboardUI>());
    }

    [Fact]
    public void EndScreenShowsEveryPlayerTiedOnTheTopScore()
    {
        List<Character> characters = Play.ToLevel(3);
        // Level one gives character 1 first place for 2 and character 2 second place for 1; level
        // two reverses them, so both reach 3 while character 0 stays at 0.
        Play.Finish(characters[1]);
        Play.Finish(characters[2]);
        characters = Play.NextLevel();
        Play.Finish(characters[2]);
        Play.Finish(characters[1]);
        Host.Run(1.6f);
        List<VisualElement> cards = Play.Root<ScoreboardUI>().Q<VisualElement>("background").Children().ToList();
        // After 8 s more the scores have counted up; 2 s later the end screen shows both tied
        // winners' standing sprites first and hides the rest.
        Host.Run(8);
        Assert.Equal(new[] { "0", "3", "3" }, cards.Take(3).Select(c => c.Q<Label>("score").text));
        Host.Run(2);
        List<VisualElement> winners = Play.Root<EndGameUI>().Q<VisualElement>("sprites").Children().ToList();
        Assert.Equal(new[] { "2 standing", "3 standing" }, winners.Take(2).Select(w => w.style.backgroundImage.sprite.name));
        Assert.All(winners.Skip(2), w => Assert.Equal(DisplayStyle.None, w.style.display));
        Assert.Equal(1, Play.Logged("sound: winnerSound"));
    }

    [Fact]
    public void ThemeChangesFadeOutSwapAndFadeBackIn()
    {
        Play.Start();
        AudioSource source = Host.Find<AudioSource>().Single();
        // Timeline from the start: volume 0.9, then 0.4 at 1.05 s, the clip swapped to menuTheme
        // at 0.1 by 2.05 s, and full volume 1 by 3.85 s.
        Assert.Equal(0.9f, source.volume);
        Host.Run(1.05f);
        Assert.Equal(0.4f, source.volume);
        Host.Run(1);
        Assert.Equal("menuTheme", source.clip.name);
        Assert.Equal(0.1f, source.volume);
        Host.Run(1.8f);
        Assert.Equal(1f, source.volume);
        AudioManager.Instance.MainTheme();
        // A theme change keeps the old clip for at least 1.9 s and has swapped it by 2.1 s.
        Host.Run(1.9f);
        Assert.Equal("menuTheme", source.clip.name);
        Host.Run(0.2f);
        Assert.Equal("mainTheme", source.clip.name);
        // A one-shot effect is logged at the call itself, with no time run.
        AudioManager.Instance.SpikeHit();
        Assert.Equal(1, Play.Logged("sound: spikeHit"));
    }
}
