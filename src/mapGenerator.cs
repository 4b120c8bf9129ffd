/*
 * Builds each level as a grid of cells by carving a random walk from cell (1, 1), then turns the
 * grid into blocks and colored floor, scores finished levels into PlayerPrefs, and runs the
 * rewarded-ad and skin-shop flows. GenerateNewMap clears the scene and makes up to 20 tries at
 * CreateMap until enough cells lie on the walk. CreateMap fills allPos, the shared list of POS
 * cells that RepeatLevel, the scoring and the camera fit read later. ChooseDirection and
 * SimulateNextPos steer the walk, while MarkAsFilled and MarkAsDone write its result into allPos.
 * Level, points, ad status and owned skins all live in PlayerPrefs keys, which the reward
 * coroutine polls.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class mapGenerator : MonoBehaviour
{

    /// <summary>
    /// Percent chance, per step, that the walk ends its current straight run; it is compared with
    /// Random.Range(0, 100), so 10 gives about one stop in ten steps.
    /// </summary>
    public int breakPathChance = 10;
    /// <summary>
    /// Smallest accepted share, in percent of all grid cells including the border, that must end up
    /// on the walk before GenerateNewMap keeps a map.
    /// </summary>
    public int minimalSizeMap = 35;
    public float camSpeed = 5f;
    /// <summary>
    /// One color is picked at random for each map, for the floor material and the background; the
    /// list must not be empty, since the pick indexes into it.
    /// </summary>
    public List<Color> colors = new List<Color>();

    /*
     * FLOORS AND BLOCKS AND PLAYER
     */
    public GameObject block;
    public GameObject colorFloor;
    public GameObject emptyFloor;
    public GameObject playerObj;
    public GameObject transpHelperCube;

    public RawImage backImg;

    /// <summary>
    /// Pause between walk steps while Simulation draws the carving live; it uses WaitForSeconds, so
    /// gameSpeed scales it.
    /// </summary>
    public float SimulationDelay = 0.05f;
    public GameObject panelCompleted;
    public Text panelCompletedText;
    public Text pointsEarned;
    /// <summary>
    /// Every cell of the current map, one POS per (x, z); rebuilt by CreateMap and read by scoring,
    /// RepeatLevel and the camera fit.
    /// </summary>
    private List<POS> allPos = new List<POS>();
    /// <summary>
    /// When set, CreateMap draws each step and yields between steps, so GenerateNewMap makes only
    /// one attempt.
    /// </summary>
    public bool Simulation = false;

    public Text levelLbl;
    /// <summary>
    /// Direction of the last straight run as an int, or -1 until the first run is chosen;
    /// ChooseDirection turns perpendicular to it.
    /// </summary>
    private int PrevDir = -1;
    /// <summary>
    /// Grid size, replaced from Core at each GenerateNewMap.
    /// </summary>
    private int sizeX = 8;
    private int sizeZ = 6;
    public int forcedLvl = 0;

    public Button RequestSkipButton;
    public AudioClip soundCompleted;

    private POS cp;//current position
    private POS np;//next position

    public GameObject player;
    Color rndColor;
    public controls controles;
    public GameObject panelSkins;
    public AudioClip soundBuy;
    public Text skinsUserPoints;

    public bool useAds = true;
    public GameObject panelRewardedX2;
    public GameObject panelAddPoints;
    public float gameSpeed = 1f;
    public List<GameObject> allSkins = new List<GameObject>();

    public Material surfaceMat;
    /// <summary>
    /// Points granted by the last PartidaCompletada, kept so the double-points reward can add the
    /// same amount once more.
    /// </summary>
    private int pointsOnHold = 0;

    // Start is called before the first frame update
    void Start()
    {
        // Purchaser's ProcessPurchase sets NO_ADS to 1 after the remove-ads purchase, which turns
        // off the ad calls in this class.
        if (PlayerPrefs.GetInt("NO_ADS") == 1)
        {
            this.useAds = false;
        }
        // This also scales the WaitForSeconds and Time.deltaTime that the coroutines here use.
        Time.timeScale = this.gameSpeed;
        if (this.useAds)
        {
            Core.InitializeAds();
        }
        Core.InitPlayerPrefs();
        
        if (PlayerPrefs.HasKey("LVL") == false)
        {
            PlayerPrefs.SetInt("LVL", 1);
        }

        // A positive forcedLvl overwrites the saved level at every start.
        if (this.forcedLvl > 0)
        {
            PlayerPrefs.SetInt("LVL", this.forcedLvl);
        }

        GenerateNewMap();

        if (this.useAds)
        {
            // 0 means no reward is pending; -1 would make RequestRewarded ignore requests.
            PlayerPrefs.SetInt("REWARD_STATUS", 0);
            Core.ShowAdBanner();
            Core.PreloadRewardedVideo();
            Core.PreloadInterstitial();
        }
    }

    public void PartidaCompletada(bool givePoints = true)
    {
        if (this.useAds)
        {
            if (Core.AllowInterstitial())
            {
                Core.ShowPreloadedInterstitial();
            }
        }

        if (PlayerPrefs.GetInt("SOUND_ON") == 1)
        {
            Camera.main.GetComponent<AudioSource>().PlayOneShot(soundCompleted);
        }

        controles.canMove = false;
        controles.WaitingMap = true;
        panelCompleted.SetActive(true);

        panelCompletedText.text = "Level " + PlayerPrefs.GetInt("LVL") + " completed!";

        // Integer division throughout. For example, 20 done cells on level 5 give 10 + 30 + 2 = 42
        // points. Passing false, as the skip reward does, banks 0 and also zeroes pointsOnHold.
        pointsOnHold = givePoints == true ? (allPos.Count(ap => ap.done) / 2) + 30 + (PlayerPrefs.GetInt("LVL") / 2) : 0;
        pointsEarned.text = "+" + pointsOnHold + " points earned";
        PlayerPrefs.SetInt("POINTS", PlayerPrefs.GetInt("POINTS") + pointsOnHold);
    }

    /// <summary>
    /// The saved level goes up before the map is built, so the label and later points use the new
    /// level.
    /// </summary>
    public void GoToNextLevel()
    {
        panelCompleted.SetActive(false);
        PlayerPrefs.SetInt("LVL", PlayerPrefs.GetInt("LVL") + 1);

        GenerateNewMap();
    }

    /// <summary>
    /// Clears every tagged object of the previous map, respawns the player at (1, 0, 1), recolors
    /// the shared floor material, then makes up to 20 generation attempts.
    /// </summary>
    public void GenerateNewMap()
    {
        // Any reward left pending from the previous level is reset.
        PlayerPrefs.SetInt("REWARD_STATUS", 0);
        int attemptsToGenerateMap;
        levelLbl.text = "Level " + PlayerPrefs.GetInt("LVL").ToString();
        rndColor = colors[Random.Range(0, colors.Count)];
        allPos.Clear();
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("block"))
        {
            Destroy(go);
        }
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("floorColor"))
        {
            Destroy(go);
        }
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("floor"))
        {
            Destroy(go);
        }
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("transpHelper"))
        {
            Destroy(go);
        }
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("Player"))
        {
            Destroy(go);
        }

        player = Instantiate(playerObj, new Vector3(1, 0, 1), playerObj.transform.rotation);

        // surfaceMat is one shared material, so setting its color recolors every colored floor at
        // once.
        surfaceMat.color = rndColor;
        colorFloor.GetComponent<Renderer>().material = surfaceMat;

        backImg.color = rndColor;

        // The loop below runs while done cells are under minimalSizeMap percent of all cells and
        // attempts remain. allPos starts empty and the Max(1, ...) keeps the divisor at 1, so the
        // ratio reads 0 and at least one attempt runs. On an 8 by 6 grid of 48 cells, 16 done
        // cells give 1600 / 48 = 33, which is rejected, while 17 give 35, which is kept.
        attemptsToGenerateMap = 20; //max 20 attempts

        sizeX = Core.GetXsize();
        sizeZ = Core.GetZsize();

        //generate the map but if the path done is too less then generate new map
        while ((allPos.Count(ap => ap.done) * 100 / Mathf.Max(1, allPos.Count)) < minimalSizeMap && attemptsToGenerateMap > 0)
        {
            // Each attempt clears the cells and objects of the previous attempt; the player is
            // kept.
            allPos.Clear();
            foreach (GameObject go in GameObject.FindGameObjectsWithTag("block"))
            {
                Destroy(go);
            }
            foreach (GameObject go in GameObject.FindGameObjectsWithTag("floorColor"))
            {
                Destroy(go);
            }
            foreach (GameObject go in GameObject.FindGameObjectsWithTag("floor"))
            {
                Destroy(go);
            }
            foreach (GameObject go in GameObject.FindGameObjectsWithTag("transpHelper"))
            {
                Destroy(go);
            }

            attemptsToGenerateMap--;
            // Without Simulation the coroutine has no yield before its last line, so the whole map
            // is built before StartCoroutine returns and the loop condition sees the finished
            // allPos.
            StartCoroutine(CreateMap());
            // A simulated walk runs over many frames, so only one map is tried.
            if (Simulation)
            {
                break;
            }
        }

        // Applies the selected skin to the newly spawned player.
        GameObject.FindGameObjectWithTag("playerController").GetComponent<controls>().LoadPlayerSkin();
    }

    /// <summary>
    /// Replays the same layout: moves the player back to the start and redraws colored floor on
    /// each done cell except (1, 1), as CreateMap drew it.
    /// </summary>
    public void RepeatLevel()
    {

        if (Core.AllowInterstitial())
        {
            if (this.useAds)
            {
                Core.ShowPreloadedInterstitial();
            }
        }

        player.transform.position = new Vector3(1, 0, 1);
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("floorColor"))
        {
            Destroy(go);
        }
        foreach (POS ap in allPos)
        {
            if (ap.done == true)
            {
                if (ap.x != 1 || ap.z != 1)
                {
                    Instantiate(colorFloor, new Vector3(ap.x, -0.5f, ap.z), Quaternion.identity);
                }
            }
        }
    }

    /*
     * type = 0 sumar 250 puntos al usuario
     * type = 1 pasar de nivel
     * type = 2 duplicar puntos ganados
     */
    public void RequestRewarded(int type)
    {
        RequestSkipButton.interactable = false;
        panelRewardedX2.SetActive(false);
        panelAddPoints.SetActive(false);
        // REWARD_STATUS works as a flag: -1 pending, 1 granted, 0 not granted. A request made
        // while one is pending only leaves the buttons hidden, and the CheckRewardedVideo already
        // running restores them.
        if (PlayerPrefs.GetInt("REWARD_STATUS") == -1)
        {
            return;
        }
        // The type is kept in PlayerPrefs so CheckRewardedVideo can read it once the status leaves
        // -1: 0 adds 250 points, 1 skips the level, 2 doubles the level's points.
        PlayerPrefs.SetInt("REWARD_TYPE", type);
        PlayerPrefs.SetInt("REWARD_STATUS", -1);

        if (this.useAds)
        {
            // CheckRewardedVideo keeps waiting for as long as it reads -1.
            Core.ShowRewarded();

            //less secury
            StartCoroutine(CheckRewardedVideo());
        }
        else
        {
            // Without ads the reward is granted at once, so the coroutine's wait loop ends on its
            // first check.
            PlayerPrefs.SetInt("REWARD_STATUS", 1);
            RequestSkipButton.interactable = true;

            //less secury
            StartCoroutine(CheckRewardedVideo());
        }
    }

    /// <summary>
    /// Polls REWARD_STATUS every quarter second of real time, unaffected by gameSpeed, then applies
    /// the stored reward type.
    /// </summary>
    IEnumerator CheckRewardedVideo()
    {
        while (PlayerPrefs.GetInt("REWARD_STATUS") == -1)
        {
            yield return new WaitForSecondsRealtime(0.25f);
        }

        int type = PlayerPrefs.GetInt("REWARD_TYPE");

        // Status 1 grants the reward; status 0 only brings back the buttons and panels.
        if (PlayerPrefs.GetInt("REWARD_STATUS") == 1)
        {
            if (type == 0)
            {
                PlayerPrefs.SetInt("POINTS", PlayerPrefs.GetInt("POINTS") + 250);
                skinsUserPoints.text = "Points: " + PlayerPrefs.GetInt("POINTS");
            }
            if (type == 1)
            {
                // Skipping completes the level with no points and zeroes pointsOnHold, so a double
                // after a skip adds nothing.
                PartidaCompletada(false);
            }
            if (type == 2)
            {
                //base points of the completed level were already given, add them once more
                pointsEarned.text = "+" + (pointsOnHold * 2) + " points earned";
                // For example, with 42 points held the panel shows +84 and 42 more are banked, the
                // first 42 having come from PartidaCompletada.
                PlayerPrefs.SetInt("POINTS", PlayerPrefs.GetInt("POINTS") + pointsOnHold);
                // Paid out, so a later double adds nothing.
                pointsOnHold = 0;
            }
            
            // The double offer stays hidden once a double has been used.
            if (type != 2)
            {
                panelRewardedX2.SetActive(true);
            }

            RequestSkipButton.interactable = true;
            panelAddPoints.SetActive(true);
        }
        else if (PlayerPrefs.GetInt("REWARD_STATUS") == 0)
        {
            RequestSkipButton.interactable = true;
            panelRewardedX2.SetActive(true);
            panelAddPoints.SetActive(true);
        }
    }

    /// <summary>
    /// Builds the grid, carves the walk from (1, 1), draws the final map, fits the camera and
    /// re-enables input.
    /// </summary>
    public IEnumerator CreateMap()
    {
        int loops = 0;
        for (int iX = 0; iX < sizeX; iX++)//columns 
        {
            for (int iZ = 0; iZ < sizeZ; iZ++)//rows
            {
                POS np = new POS();
                np.x = iX;
                np.z = iZ;
                // Border cells start filled, so the walk can never leave the grid and every cell
                // it looks up exists in allPos.
                np.filled = iZ == 0 || iZ == sizeZ - 1 || iX == 0 || iX == sizeX - 1;
                np.done = false;

                allPos.Add(np);

                //generate borders blocks
                if (Simulation && (iZ == 0 || iZ == sizeZ-1 || iX == 0 || iX == sizeX-1))
                {
                    Instantiate(block, new Vector3(iX, 0, iZ), Quaternion.identity);
                }
            }
        }

        // The walk starts at (1, 1), the first interior cell, which is also where the player
        // spawns.
        cp = new POS();
        cp.x = 1;
        cp.z = 1;
        MarkAsDone(1, 1);

        if (Simulation)
        {
            player.transform.position = new Vector3(cp.x, 0, cp.z);
        }

        //simulation
        do
        {
            // Each pass of the outer loop is one straight run, in a direction ChooseDirection
            // picks from PrevDir.
            Direction dcp = ChooseDirection();
            PrevDir = (int)dcp;


            bool breakPath = false;
            while (breakPath == false)
            {
                // Random.Range(0, 100) yields 0 to 99, so breakPathChance is the percent chance
                // that this step ends the run.
                breakPath = breakPathChance > Random.Range(0, 100);

                POS np = SimulateNextPos(cp, dcp);
                // A break onto a cell not yet walked turns that cell into a wall, so later runs
                // must go around it.
                if (breakPath && IsPathPosition(np.x, np.z) == false)
                {
                    //de lo contrario siempre tira para arriba sin desviarse
                    MarkAsFilled(np.x, np.z);
                }

                // A cell already on the path is never walled; the break is cancelled and the run
                // goes on over it.
                if (breakPath && IsPathPosition(np.x, np.z))
                {
                    breakPath = false;
                }

                //if the position is already punched by left, if is true next loop will break while
                if (allPos.Exists(p => p.filled == true && p.x == np.x && p.z == np.z))
                {
                    // A filled next cell, whether border or wall, ends the run without moving.
                    breakPath = true;
                }

                // Only an unbroken step moves cp and marks the new cell done.
                if (!breakPath)
                {
                    cp = np;
                    MarkAsDone(np.x, np.z);

                    if (Simulation == true)
                    {
                        player.transform.position = new Vector3(cp.x, 0, cp.z);
                    }
                    
                }

                if (Simulation == true)
                {
                    yield return new WaitForSeconds(SimulationDelay);
                }
            }

            // Runs repeat until no cell is both unwalked and unfilled, or until loops exceeds 100,
            // which allows at most 101 runs.
            loops++;
        } while (allPos.Where(p => p.done == false && p.filled == false).Count() != 0 && loops <= 100);
        //final map
        foreach (POS p in allPos)
        {
            // Walls, the border and any cell the walk never reached all become blocks.
            if (p.filled || p.done == false)
            {
                Instantiate(block, new Vector3(p.x, 0, p.z), Quaternion.identity);
            }

            if (p.done == true)
            {
                // The start cell (1, 1) gets no colored floor.
                if (p.x != 1 || p.z != 1)
                {
                    Instantiate(colorFloor, new Vector3(p.x, -0.5f, p.z), Quaternion.identity);
                }
            }

            //black square under the border
            Instantiate(emptyFloor, new Vector3(p.x, -0.51f, p.z), Quaternion.identity);
        }

        // Runs once the blocks exist, because the camera fit searches for the corner blocks at (0,
        // 0) and (sizeX - 1, sizeZ - 1).
        StartCoroutine(AdjustCameraToBlocks());
        player.transform.position = new Vector3(1, 0, 1);
        // Input is enabled only once the map is complete.
        controles.canMove = true;
        controles.WaitingMap = false;

        yield return null;
    }

    /// <summary>
    /// Marks the cell at (x, z) as a wall; FirstOrDefault finds it because the walk stays inside
    /// the grid.
    /// </summary>
    void MarkAsFilled(int x, int z)
    {
        allPos.Where(p => p.x == x && p.z == z).FirstOrDefault().filled = true;
        if (Simulation)
        {
            Instantiate(block, new Vector3(x, 0, z), Quaternion.identity);
        }
    }

    /// <summary>
    /// Marks the cell as walked; done cells count toward the size check and the points.
    /// </summary>
    void MarkAsDone(int x, int z)
    {
        allPos.Where(p => p.x == x && p.z == z).FirstOrDefault().done = true;
    }

    bool IsPathPosition(int x, int z)
    {
        return allPos.Exists(p => p.x == x && p.z == z && p.done);
    }

    /// <summary>
    /// On the first run it keeps drawing one of the four directions until the next cell is not
    /// filled; from (1, 1) that leaves only Down or Right. Later runs take whichever perpendicular
    /// direction is not filled, at random when both are open. If neither is open, it falls through
    /// to a random direction, and when that one is also blocked the next run makes no move.
    /// </summary>
    Direction ChooseDirection()
    {
        //is the initial movement
        if (PrevDir == -1)
        {
            // Random.Range with integers excludes the upper bound, so this picks one of the four
            // directions, 0 to 3.
            Direction d = (Direction)Random.Range(0, 4);
            while (PositionIsBlocked(SimulateNextPos(cp, d)))
            {
                d = (Direction)Random.Range(0, 4);
            }
            return d;
        }

        //prevdir on left or right: pickup random dir of up or down
        if (PrevDir == (int)Direction.Left || PrevDir == (int)Direction.Right)
        {
            // Only filled cells count as blocked, so a turn may lead back over cells already
            // walked.
            bool up = PositionIsBlocked(SimulateNextPos(cp, Direction.Up));
            bool down = PositionIsBlocked(SimulateNextPos(cp, Direction.Down));

            if (up == false && down == false)
            {
                // 0 or 1, which are Up and Down in the enum.
                return (Direction)Random.Range(0, 2);
            }

            if (up == false)
            {
                return Direction.Up;
            }
            if (down == false)
            {
                return Direction.Down;
            }
        }

        //prevdir on up or down: pickup random dir of left or right
        if (PrevDir == (int)Direction.Up || PrevDir == (int)Direction.Down)
        {
            bool left = PositionIsBlocked(SimulateNextPos(cp, Direction.Left));
            bool right = PositionIsBlocked(SimulateNextPos(cp, Direction.Right));

            if (left == false && right == false)
            {
                // Yields the enum values 2 or 3, Left or Right.
                return (Direction)Random.Range(2, 4);
            }

            if (left == false)
            {
                return Direction.Left;
            }
            if (right == false)
            {
                return Direction.Right;
            }
        }

        return (Direction)Random.Range(0, 4);
    }

    /// <summary>
    /// Returns a new POS one cell away: Up lowers z, Down (the default case) raises z, Left lowers
    /// x and Right raises x. Both flags stay false.
    /// </summary>
    public POS SimulateNextPos(POS p, Direction d)
    {
        POS np = new POS();

        switch (d)
        {
            case Direction.Up:
                np.x = p.x;
                np.z = p.z - 1;
                break;
            case Direction.Left:
                np.x = p.x - 1;
                np.z = p.z;
                break;
            case Direction.Right:
                np.x = p.x + 1;
                np.z = p.z;
                break;
            default:
                np.x = p.x;
                np.z = p.z + 1;
                break;
        }

        return np;
    }

    /// <summary>
    /// True only for a cell in allPos that is filled; a position outside the grid reads as open.
    /// </summary>
    public bool PositionIsBlocked(POS p)
    {
        return allPos.Exists(ap => ap.x == p.x && ap.z == p.z && ap.filled);
    }

    public bool PositionAlreadyDone(POS p)
    {
        return allPos.Exists(ap => ap.x == p.x && ap.z == p.z && ap.done);
    }

    /// <summary>
    /// Places helper cubes 1.5 units beyond the two corner blocks and centers the camera on the
    /// grid, at (3.5, 2.5) for 8 by 6. It then raises the camera every frame at camSpeed until both
    /// helpers are visible. The loop also ends if either helper is destroyed.
    /// </summary>
    IEnumerator AdjustCameraToBlocks()
    {
        GameObject firstBlock = GameObject.FindGameObjectsWithTag("block").Where(ab => ab.transform.position.x == 0 && ab.transform.position.z == 0).FirstOrDefault();
        GameObject lastBlock = GameObject.FindGameObjectsWithTag("block").Where(ab => ab.transform.position.x == sizeX - 1 && ab.transform.position.z == sizeZ - 1).FirstOrDefault();
        GameObject firstHelper = Instantiate(transpHelperCube, new Vector3(firstBlock.transform.position.x - 1.5f, 0, firstBlock.transform.position.z - 1.5f), Quaternion.identity);
        GameObject lastHelper = Instantiate(transpHelperCube, new Vector3(lastBlock.transform.position.x + 1.5f, 0, lastBlock.transform.position.z + 1.5f), Quaternion.identity);

        Camera.main.transform.position = new Vector3((allPos.Max(ap => ap.x) / 2f), Camera.main.transform.position.y, (allPos.Max(ap => ap.z) / 2f));

        while (firstHelper != null && lastHelper != null && (firstHelper.GetComponent<Renderer>().isVisible == false || lastHelper.GetComponent<Renderer>().isVisible == false))
        {
            Camera.main.transform.Translate(Vector3.up * Time.deltaTime * camSpeed, Space.World);
            yield return null;
        }
    }

    /// <summary>
    /// List position matches the skin index. SKIN holds the selected index, and SKINn equal to 1
    /// marks skin n as owned, which hides its lock and buy marks.
    /// </summary>
    public void LoadSkins()
    {
        int index = 0;
        foreach (GameObject go in allSkins)
        {
            go.transform.Find("selected").gameObject.SetActive(PlayerPrefs.GetInt("SKIN") == index);
            go.transform.Find("locked").gameObject.SetActive(PlayerPrefs.GetInt("SKIN" + index) != 1);
            go.transform.Find("buy").gameObject.SetActive(PlayerPrefs.GetInt("SKIN" + index) != 1);
            index++;
        }
    }

    public void BuySkinLvl1(int index)
    {
        buySkin(index, 300);
    }

    public void BuySkinLvl2(int index)
    {
        buySkin(index, 600);
    }

    public void BuySkinLvl3(int index)
    {
        buySkin(index, 1000);
    }

    public void BuySkinLvl4(int index)
    {
        buySkin(index, 1500);
    }

    /// <summary>
    /// Does nothing when points are short; otherwise it deducts the price, marks the skin owned and
    /// refreshes the shop, but does not select the skin.
    /// </summary>
    void buySkin(int index, int price)
    {
        if (PlayerPrefs.GetInt("POINTS") < price)
        {
            return;
        }

        PlayerPrefs.SetInt("POINTS", PlayerPrefs.GetInt("POINTS") - price);
        PlayerPrefs.SetInt("SKIN" + index, 1);
        if (PlayerPrefs.GetInt("SOUND_ON") == 1)
        {
            Camera.main.GetComponent<AudioSource>().PlayOneShot(soundBuy);
        }

        skinsUserPoints.text = "Points: " + PlayerPrefs.GetInt("POINTS");
        LoadSkins();
    }

    /// <summary>
    /// An unowned skin is only bought, at a price set by its index: up to 5 costs 300, 6 to 8 cost
    /// 600, 9 to 11 cost 1000, and 12 and up cost 1500, so index 7 costs 600. A later call on the
    /// owned skin selects it and reloads the player's skin.
    /// </summary>
    public void ChangeSkin(int index)
    {
        if (PlayerPrefs.GetInt("SKIN" + index) != 1)
        {
            if (index <= 5 )
            {
                BuySkinLvl1(index);
            }else if (index <= 8)
            {
                BuySkinLvl2(index);
            }else if (index <= 11)
            {
                BuySkinLvl3(index);
            }else if (index >= 12)
            {
                BuySkinLvl4(index);
            }

            return;
        }
        PlayerPrefs.SetInt("SKIN", index);
        LoadSkins();
        GameObject.FindGameObjectWithTag("playerController").GetComponent<controls>().LoadPlayerSkin();
    }

    /// <summary>
    /// Refreshes the shop entries and the point total both when opening and when closing.
    /// </summary>
    public void ShowOrHidePanelSkins()
    {
        panelSkins.SetActive(!panelSkins.activeSelf);
        LoadSkins();
        skinsUserPoints.text = "Points: " + PlayerPrefs.GetInt("POINTS");
    }
}

/// <summary>
/// Up and Down move along z, Left and Right along x, as SimulateNextPos maps them.
/// </summary>
public enum Direction { Up, Down, Left, Right }

/// <summary>
/// One grid cell: filled means wall or border, done means the walk passed over it.
/// </summary>
public class POS
{
    public int x { set; get; }
    public int z { set; get; }
    public bool filled { set; get; }
    public bool done { set; get; }

    public POS()
    {
        x = 0;
        z = 0;
        filled = false;
        done = false;
    }
}
