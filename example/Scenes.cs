// The engine's part of the game, which the Unity editor does for the real one: the prefabs and the
// five scenes, built with the stand-in in stubs/. Sprites and sounds are named blank placeholders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Cinemachine;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Tilemaps;
using UnityEngine.UIElements;

public static class Scenes
{
    /// <summary>
    /// Prefabs built by MakePrefabs and shared by every later Setup; the scene builders below hand
    /// them to their objects' fields.
    /// </summary>
    private static GameObject[] _characters;
    private static GameObject[] _rooms;
    private static GameObject _spikes;
    private static GameObject _spring;
    private static GameObject _loadUI;

    /// <summary>
    /// Resets the host, plugs in the keyboard and starts the game in the Menu scene.
    /// </summary>
    public static void Setup()
    {
        Host.Reset();
        // _characters shows whether the prefabs exist, so only the first Setup builds them and
        // later calls reuse the same objects.
        if (_characters == null)
        {
            MakePrefabs();
        }
        // Each scene name is paired with the method that builds its objects; the keyboard is added
        // before Menu is loaded.
        Host.Scene("Menu", Menu);
        Host.Scene("CharacterSelection", CharacterSelection);
        Host.Scene("Level", Level);
        Host.Scene("Scoreboard", () => UI("Scoreboard", "Scoreboard").AddComponent<ScoreboardUI>());
        Host.Scene("EndGame", () => UI("EndGame", "EndGame").AddComponent<EndGameUI>());
        // Program looks this keyboard up as InputSystem.devices[0].
        InputSystem.AddDevice<Keyboard>();
        Host.Load("Menu");
    }

    private static void MakePrefabs()
    {
        _characters = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            _characters[i] = Character(i + 1);
        }

        _spikes = Obstacle("Spikes", new Sprite("Spikes"));
        _spikes.AddComponent<Spikes>();
        var closed = new Sprite("closed spring");
        _spring = Obstacle("Spring", closed);
        Spring spring = _spring.AddComponent<Spring>();
        // The closed sprite is both on the renderer and in _closedSprite, so the spring starts
        // closed with one shared Sprite object.
        Host.Set(spring, "_closedSprite", closed);
        Host.Set(spring, "_openSprite", new Sprite("open spring"));

        var finishLine = new GameObject("FinishLine");
        finishLine.AddComponent<SpriteRenderer>().sprite = new Sprite("Finish flag");
        BoxCollider2D line = finishLine.AddComponent<BoxCollider2D>();
        line.isTrigger = true;
        // One unit wide and two tall, as a trigger, so it reports overlaps without blocking.
        line.size = new Vector2(1, 2);
        finishLine.AddComponent<FinishLine>();

        _loadUI = new GameObject("LoadUI");
        _loadUI.AddComponent<UIDocument>().visualTreeAsset = "UI/LoadUI.uxml";
        _loadUI.AddComponent<LoadUI>();

        // Six room types, indexed 0 to 5; Menu gives each GameManager room list exactly one of
        // them.
        _rooms = new GameObject[6];
        for (int type = 0; type < 6; type++)
        {
            _rooms[type] = new GameObject($"Room {type}");
            // The floor on the bottom row; a drop room leaves a gap in its middle.
            for (int x = 0; x < GameManager.ROOM_WIDTH; x++)
            {
                // x + 0.5 centres a tile in its cell, so x = 0 gives 0.5; room type 2 skips x = 4
                // and 5, the two cells of its gap.
                if (type != 2 || x < 4 || x > 5)
                {
                    Child(_rooms[type], "Ground", x + 0.5f, -7.5f).AddComponent<GroundTile>();
                }
            }
        }
        // Marker puts the obstacle at cell + 1 on x, so cell 3 of room 0 stands at x 4, y -7.
        Marker(_rooms[0], "G", 3);
        Probabilistic probabilistic = Child(_rooms[1], "Probabilistic", 7, -7).AddComponent<Probabilistic>();
        // Three entries of weight 1 each: an unparented G marker, an unparented A marker and null.
        Chances(probabilistic, (Marker(null, "G", -1), 1), (Marker(null, "A", -1), 1), (null, 1));
        Marker(_rooms[2], "A", 1);
        Marker(_rooms[3], "G", 7);
        GameObject spawner = Child(_rooms[4], "CharacterSpawner", 0, 0);
        spawner.AddComponent<CharacterSpawner>();
        // Four spawn points 2 units apart, at x 2.5, 4.5, 6.5 and 8.5, one unit above the floor
        // tiles' centres at -7.5.
        for (int i = 0; i < 4; i++)
        {
            Child(spawner, "Spawn point", 2.5f + 2 * i, -6.5f);
        }
        // Room 5 holds a Spawner given the FinishLine object as its _gameObject.
        Host.Set(Child(_rooms[5], "Spawner", 5.5f, -6).AddComponent<Spawner>(), "_gameObject", finishLine);
    }

    private static GameObject Character(int number)
    {
        // Each character gets its own sprites named by its number, e.g. 2 standing and 2 jumping.
        var standing = new Sprite($"{number} standing");
        var character = new GameObject($"Character {number}") { tag = "Player" };
        character.AddComponent<SpriteRenderer>().sprite = standing;
        character.AddComponent<Rigidbody2D>();
        character.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 1);
        CharacterMovement movement = character.AddComponent<CharacterMovement>();
        Host.Set(movement, "_groundedSprite", standing);
        Host.Set(movement, "_airbornSprite", new Sprite($"{number} jumping"));
        character.AddComponent<Character>();
        return character;
    }

    // A trigger half a unit tall at the bottom of its cell.
    private static GameObject Obstacle(string name, Sprite sprite)
    {
        var obstacle = new GameObject(name);
        obstacle.AddComponent<SpriteRenderer>().sprite = sprite;
        BoxCollider2D box = obstacle.AddComponent<BoxCollider2D>();
        box.isTrigger = true;
        box.size = new Vector2(1, 0.5f);
        // With size 0.5 and offset -0.25 the box spans -0.5 to 0 around the object's centre, the
        // lower half of a one-unit cell.
        box.offset = new Vector2(0, -0.25f);
        return obstacle;
    }

    // An Obstical marker whose obstacle stands on the floor in the given cell of the room.
    private static GameObject Marker(GameObject room, string type, int cell)
    {
        // Without a room the marker is a loose object, used only as a Chances entry; with one it
        // becomes a child at (cell + 1, -7).
        GameObject marker = room == null ? new GameObject("Obstical " + type) : Child(room, "Obstical " + type, cell + 1, -7);
        Host.Set(marker.AddComponent<Obstical>(), "_type", type);
        return marker;
    }

    public static void Chances(Probabilistic probabilistic, params (GameObject spawn, int weight)[] chances)
    {
        // Chance is a non-public nested type of Probabilistic, so it can only be reached by
        // reflection; with BindingFlags.NonPublic alone, a public Chance would not be found and
        // this would give null.
        Type chance = typeof(Probabilistic).GetNestedType("Chance", BindingFlags.NonPublic);
        // MakeGenericType yields a List<Chance>, which is filled through the non-generic IList
        // because Chance cannot be named in code here.
        var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(chance));
        foreach ((GameObject spawn, int weight) in chances)
        {
            object entry = Activator.CreateInstance(chance);
            Host.Set(entry, "spawn", spawn);
            Host.Set(entry, "weight", weight);
            list.Add(entry);
        }
        Host.Set(probabilistic, "_chances", list);
    }

    private static GameObject Child(GameObject parent, string name, float x, float y)
    {
        var child = new GameObject(name);
        // The parent is set while the child still sits at the origin, and localPosition is written
        // afterwards, so x and y end up relative to the parent; the order matters because the
        // parent setter keeps the world position.
        child.transform.parent = parent.transform;
        child.transform.localPosition = new Vector3(x, y, 0);
        return child;
    }

    private static GameObject UI(string name, string view)
    {
        var ui = new GameObject(name);
        // view names the layout file, so UI("Scoreboard", "Scoreboard") loads UI/Scoreboard.uxml.
        ui.AddComponent<UIDocument>().visualTreeAsset = $"UI/{view}.uxml";
        return ui;
    }

    private static void Menu()
    {
        GameManager gameManager = new GameObject("GameManager").AddComponent<GameManager>();
        for (int type = 0; type < 6; type++)
        {
            // The fields _room0List to _room5List each get a one-element array, so each room type
            // has a single choice.
            Host.Set(gameManager, $"_room{type}List", new[] { _rooms[type] });
        }
        Host.Set(gameManager, "_obsticalGList", new[] { _spikes });
        Host.Set(gameManager, "_obsticalAList", new[] { _spring });
        Host.Set(gameManager, "_loadUI", _loadUI);

        var audio = new GameObject("AudioManager");
        audio.AddComponent<AudioSource>();
        AudioManager audioManager = audio.AddComponent<AudioManager>();
        // Each clip goes into the field named with a leading underscore, e.g. mainTheme into
        // _mainTheme.
        foreach (string clip in new[] { "mainTheme", "menuTheme", "flagReached", "gameStart", "scoreCount", "scoreFinalized", "spikeHit", "springBounce", "winnerSound" })
        {
            Host.Set(audioManager, "_" + clip, new AudioClip(clip));
        }

        UI("Menu", "Menu").AddComponent<MenuUI>();
    }

    private static void CharacterSelection()
    {
        GameObject ui = UI("CharacterSelection", "CharacterSelect");
        CharacterSelectUI selectUI = ui.AddComponent<CharacterSelectUI>();
        Host.Set(selectUI, "_readyColor", new Color(0.2f, 0.8f, 0.2f));
        Host.Set(selectUI, "_unreadyColor", new Color(0.9f, 0.7f, 0.1f));
        Host.Set(selectUI, "_unconnectedColor", new Color(0.3f, 0.3f, 0.3f));
        // _orderedPrefabs gets the characters in number order, Character 1 at index 0.
        Host.Set(ui.AddComponent<CharacterSelector>(), "_orderedPrefabs", _characters);
    }

    private static void Level()
    {
        LevelManager levelManager = new GameObject("LevelManager").AddComponent<LevelManager>();
        var ground = new GameObject("Ground");
        Host.Set(levelManager, "_groundTilemap", ground.AddComponent<Tilemap>());
        ground.AddComponent<TilemapCollider2D>();
        Host.Set(levelManager, "_backgroundTilemap", new GameObject("Background").AddComponent<Tilemap>());
        Host.Set(levelManager, "_groundTile", new RuleTile());
        Host.Set(levelManager, "_cameraTargetGroup", new GameObject("TargetGroup").AddComponent<CinemachineTargetGroup>());
        PolygonCollider2D confiner = new GameObject("Confiner").AddComponent<PolygonCollider2D>();
        confiner.isTrigger = true;
        Host.Set(levelManager, "_cinemachineConfinerCollider", confiner);

        UI("LevelUI", "Level").AddComponent<LevelUI>();
    }
}
