// The example's scenes: each game's objects built in code as the engine would load them from the scene
// file, with their components and the values the editor would give them. Art and sound are blank.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Each scene method builds one game's objects inside the delegate given to Engine.Load. The
/// scene's canvas is kept in a shared field.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// The canvas of the last loaded scene is kept here. Panel places panels under it, so it must
    /// be set before any Panel call, and Play.Show prints from it.
    /// </summary>
    public static Transform canvas;

    public static void Tower()
    {
        Engine.Load(() =>
        {
            GameObject cam = New("Main Camera", "MainCamera");
            cam.AddComponent<Camera>();
            cam.AddComponent<camController>();

            // The block prefab's six face children carry the same names as blockController's faces
            // list, since it finds them by name.
            GameObject block = New("block", "block");
            // The length 3 is how far a block must slide to be free. camController uses the 0.6
            // height as one floor and the depth of 1 for the tower's axis.
            block.transform.localScale = new Vector3(3, 0.6f, 1);
            foreach (string face in new[] { "F1_1", "F1_2", "F2_1", "F2_2", "F3_1", "F3_2" })
                New(face, parent: block.transform).AddComponent<Renderer>();
            block.AddComponent<Rigidbody>();
            block.AddComponent<BoxCollider>();
            blockController bc = block.AddComponent<blockController>();
            bc.draggingColor = new Color(1, 0.8f, 0);
            bc.dropableColor = new Color(0, 1, 0);
            Engine.Prefab(block);

            // The tag matters because blockController and camController look the controller up by
            // it in Start.
            GameObject control = New("GameController", "GameController");
            // This same source is later handed to the interface as its sound-effects source.
            AudioSource sfx = control.AddComponent<AudioSource>();
            gameController gc = control.AddComponent<gameController>();
            gc.blockObj = block;
            gc.explosionRadius = 10;
            gc.soundBomb = Clip("bomb");
            gc.soundClick = Clip("click");
            gc.soundClickBack = Clip("clickBack");
            gc.soundClickDenied = Clip("denied");
            gc.soundPickBlock = Clip("pick");
            gc.soundTicTac = Clip("tick");
            gc.soundBuy = Clip("buy");
            gc.soundCoinCount = Clip("coin");
            gc.songsPlayer = New("Music").AddComponent<AudioSource>();
            // The two songs last 90 and 120 seconds.
            gc.soundSongs = new List<AudioClip> { Clip("song1", 90), Clip("song2", 120) };
            // One floor a mode, its top where the tower's lowest blocks stand.
            foreach (gameMode mode in new[] { gameMode.Boom, gameMode.Classic })
            {
                GameObject floor = New("floor" + mode);
                // A floor of height 1 at y −0.8 has its top at −0.3, which is half a block's 0.6
                // below 0.
                floor.transform.position = new Vector3(1, -0.8f, 1);
                floor.transform.localScale = new Vector3(12, 1, 12);
                floor.AddComponent<BoxCollider>();
                floor.AddComponent<floorController>();
                // Floors are added Boom first, then Classic.
                gc.floorsModes.Add(floor);
            }

            // A 1080 by 1920 canvas at (540, 960) exactly covers a screen of that size, since the
            // canvas is placed from the screen's corner.
            canvas = Ui("Canvas", null, 540, 960, 1080, 1920).transform;
            canvas.tag = "interfaceController";
            interfaceController ui = canvas.gameObject.AddComponent<interfaceController>();
            // The inner Panel makes the panel and stores it in the field; the outer one gives its
            // transform for the children below.
            Transform config = Panel(ui.panelConfig = Panel("panelConfig"));
            Transform game = Panel(ui.panelJuego = Panel("panelJuego"));
            Transform finish = Panel(ui.panelFinish = Panel("panelFinish"));
            Transform options = Panel(ui.panelOptions = Panel("panelOptions"));
            ui.panelTutorial = Panel("panelTutorial");
            // Because the tutorial panel is inactive, Show leaves it out.
            ui.panelTutorial.SetActive(false);

            ui.floorsLbl = Ui<Text>("floorsLbl", config);
            ui.configPlayers = Ui<Text>("configPlayers", config);
            ui.coinsLbl = Ui<Text>("coinsLbl", config);
            ui.currentDesign = Ui<Image>("currentDesign", config);
            ui.designIndexLbl = Ui<Text>("designIndexLbl", config);
            ui.startGameButton = Ui<Button>("startGameButton", config);
            ui.locked = Ui("locked", config);
            ui.panelBuyDesign = Ui("panelBuyDesign", config);
            ui.userCoins2 = Ui<Text>("userCoins2", ui.panelBuyDesign.transform);
            ui.playAlonePanel = Ui("playAlonePanel", config);
            // The toggle sits under playAlonePanel, so hiding that panel makes Play.Toggle refuse.
            ui.playAlone = Ui<Toggle>("playAlone", ui.playAlonePanel.transform);
            Ui<scaleZoom>("startPulse", config).sleepBetweenMax = 1500;
            ui.designs = new List<Sprite>();
            // There are three designs, each with three face materials whose green drops 0.2 per
            // design. For example, design 2's first material is (0.9, 0.3, 0.5).
            for (int i = 0; i < 3; i++)
            {
                ui.designs.Add(new Sprite { name = "design" + i });
                ui.blocksMatF1.Add(new Material { color = new Color(0.9f, 0.7f - i * 0.2f, 0.5f) });
                ui.blocksMatF2.Add(new Material { color = new Color(0.8f, 0.6f - i * 0.2f, 0.4f) });
                ui.blocksMatF3.Add(new Material { color = new Color(0.7f, 0.5f - i * 0.2f, 0.3f) });
            }

            ui.floorsReached = Ui<Text>("floorsReached", game);
            ui.playerLbl = Ui<Text>("playerLbl", game);
            ui.info = Ui<Text>("info", game);
            ui.addCoin = Ui<Text>("addCoin", game).gameObject.AddComponent<showTextForSeconds>();
            gc.unstableAdvice = Ui("unstableAdvice", game);
            gc.unstableAdvice.SetActive(false);
            gc.tc = Ui<turnController>("turn", game);
            gc.tc.turnBox = gc.tc.gameObject.AddComponent<Image>();
            gc.tc.turnLbl = Ui<Text>("turnLbl", gc.tc.transform);
            // The slider sits 460 px right of the panel's centre, 80 by 1000. With the canvas
            // centred at (540, 960) it stands at x 1000 and spans y 460 to 1460.
            GameObject slider = Ui("heightSlider", game, 460, 0, 80, 1000);
            slider.tag = "avoidTouchscreen";
            slider.AddComponent<heightController>().cueTransform = (RectTransform)Ui("cue", slider.transform, 0, 0, 80, 80).transform;

            ui.finishBlocks = Ui<Text>("finishBlocks", finish);
            ui.finishFloors = Ui<Text>("finishFloors", finish);
            ui.userCoins = Ui<Text>("userCoins", finish);
            ui.doubleText = Ui<Button>("doubleText", finish);
            ui.doubleImg = Ui<Button>("doubleImg", finish);
            ui.panelRewardCoins = Ui<Button>("panelRewardCoins", finish);

            ui.SFXImage = Ui<Image>("SFXImage", options);
            ui.MusicImage = Ui<Image>("MusicImage", options);
            ui.SFX_Source = sfx;
            ui.Music_Source = gc.songsPlayer;

            Ui<destroyAfterSeconds>("splash", canvas).delayTime = 2;
            // Play.Slider builds its pointer data from EventSystem.current, which this object
            // provides.
            New("EventSystem").AddComponent<EventSystem>();
            New("Purchaser").AddComponent<Purchaser>();
        });
    }

    public static void Maze()
    {
        Engine.Load(() =>
        {
            GameObject cam = New("Main Camera", "MainCamera");
            // The camera is 5 units above the origin, turned 90° about x to look straight down.
            cam.transform.position = new Vector3(0, 5, 0);
            cam.transform.eulerAngles = new Vector3(90, 0, 0);
            cam.AddComponent<Camera>();
            cam.AddComponent<AudioSource>();

            // mapGenerator and controls share this object because controls finds mapGenerator with
            // GetComponent in Awake.
            GameObject map = New("Map", "playerController");
            mapGenerator mg = map.AddComponent<mapGenerator>();
            mg.controles = map.AddComponent<controls>();
            // Each prefab gets its own tag. controls counts the objects tagged floorColor, and
            // Show finds the one tagged Player.
            mg.block = Prefab("block", "block");
            mg.colorFloor = Prefab("colorFloor", "floorColor");
            mg.emptyFloor = Prefab("emptyFloor", "floor");
            mg.playerObj = Prefab("player", "Player");
            mg.transpHelperCube = Prefab("helper", "transpHelper");
            mg.colors = new List<Color> { new Color(0.95f, 0.3f, 0.6f), new Color(0.3f, 0.9f, 0.8f), new Color(0.6f, 0.4f, 0.9f), new Color(0.95f, 0.6f, 0.2f) };
            mg.surfaceMat = new Material();
            mg.soundCompleted = Clip("completed");
            mg.soundBuy = Clip("buy");

            canvas = Ui("Canvas", null, 540, 960, 1080, 1920).transform;
            mg.backImg = Ui<RawImage>("backImg", canvas);
            mg.levelLbl = Ui<Text>("levelLbl", canvas);
            mg.RequestSkipButton = Ui<Button>("RequestSkipButton", canvas);
            mg.panelAddPoints = Ui("panelAddPoints", canvas);
            Transform completed = Panel(mg.panelCompleted = Panel("panelCompleted"));
            mg.panelCompleted.SetActive(false);
            mg.panelCompletedText = Ui<Text>("panelCompletedText", completed);
            mg.pointsEarned = Ui<Text>("pointsEarned", completed);
            mg.panelRewardedX2 = Ui("panelRewardedX2", completed);
            Transform skins = Panel(mg.panelSkins = Panel("panelSkins"));
            mg.panelSkins.SetActive(false);
            mg.skinsUserPoints = Ui<Text>("skinsUserPoints", skins);
            // There are fifteen skins, each with three marks as children: selected, locked and
            // buy.
            for (int i = 0; i < 15; i++)
            {
                GameObject skin = Ui("skin" + i, skins);
                foreach (string mark in new[] { "selected", "locked", "buy" })
                    Ui(mark, skin.transform);
                mg.allSkins.Add(skin);
            }
            New("EventSystem").AddComponent<EventSystem>();
        });
    }

    /// <summary>
    /// Without a parent the object stays at the root, and without a tag it is Untagged.
    /// </summary>
    static GameObject New(string name, string tag = "Untagged", Transform parent = null)
    {
        GameObject go = new GameObject(name) { tag = tag };
        go.transform.parent = parent;
        return go;
    }

    /// <summary>
    /// A renderer is added because controls and Show read and set the material colours.
    /// </summary>
    static GameObject Prefab(string name, string tag)
    {
        GameObject go = New(name, tag);
        go.AddComponent<Renderer>();
        return Engine.Prefab(go);
    }

    /// <summary>
    /// A clip without a length lasts one second.
    /// </summary>
    static AudioClip Clip(string name, float seconds = 1) => new AudioClip { name = name, length = seconds };

    // A UI object: its position in pixels from its parent's centre, the canvas's from the screen's corner.
    static GameObject Ui(string name, Transform parent, float x = 0, float y = 0, float width = 0, float height = 0)
    {
        // The RectTransform is given at creation, which is what makes the cast below it work.
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.parent = parent;
        go.transform.localPosition = new Vector3(x, y, 0);
        ((RectTransform)go.transform).sizeDelta = new Vector2(width, height);
        return go;
    }

    static T Ui<T>(string name, Transform parent) where T : Component => Ui(name, parent).AddComponent<T>();

    /// <summary>
    /// A panel covers the whole canvas, centred on it.
    /// </summary>
    static GameObject Panel(string name) => Ui(name, canvas, 0, 0, 1080, 1920);

    /// <summary>
    /// This overload lets a panel be stored in a field and have its transform used in one
    /// expression.
    /// </summary>
    static Transform Panel(GameObject panel) => panel.transform;
}
