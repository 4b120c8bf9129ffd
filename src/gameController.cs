/*
 * Runs a Unity block-tower game: it builds a tower of three-block floors with alternating
 * orientation, runs the turns, and handles touch camera control, a timed explosion mode, a random
 * CPU opponent and sound. Start sets Time.timeScale and scales the game-time bounds by gameSpeed.
 * RefreshInitialScene re-skins the block prefab and calls createTower, and InitNewGame resets the
 * counters and starts turns through tc. While gameStatus is Playing, Update runs Controls,
 * CheckGameFinished and CheckStability each frame; otherwise it parks the camera at the menu view.
 * TurnFinished advances the player and, for player 2 when playAlone is false, starts TurnCPU,
 * which slides a block out and calls TurnFinished itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class gameController : MonoBehaviour
{

    // Game Script
    // Juego de la torre - Tower game


    // GLOBALS
    // Pieces
    public GameObject blockObj;
    public GameObject baseSurface;
    /// <summary>
    /// Live tower blocks. DestroyMe removes entries, the instability checks and the CPU search read
    /// it, and createTower and NewSpawnAtTop append to it.
    /// </summary>
    public List<GameObject> allBlocks = new List<GameObject>();

    // ADVICE: MESSAGES
    public GameObject unstableAdvice;

    //Sounds
    public AudioClip soundBomb;
    public AudioClip soundClick;
    public AudioClip soundClickBack;
    public AudioClip soundClickDenied;
    public AudioClip soundPickBlock;
    public AudioClip soundTicTac;
    public AudioClip soundBuy;
    public AudioClip soundCoinCount;
    public AudioSource songsPlayer;
    public List<AudioClip> soundSongs = new List<AudioClip>();
    /// <summary>
    /// Starts at -1 so the first increment in CheckSong plays index 0.
    /// </summary>
    int songIndex = -1;

    // Player turns & others
    public turnController tc;
    public ControlStatus controlStatus;
    public GameStatus gameStatus;
    /// <summary>
    /// Applied as Time.timeScale in Start, and it also multiplies minGameTime and maxGameTime,
    /// because Time.time then runs this many times faster than real time.
    /// </summary>
    public float gameSpeed = 3.5f;
    public bool UsingPC;
    public GameObject selectedBlock;
    public float explosionRadius;
    public bool allowDrag = true;
    public float cameraMinFov = 50.0f;
    public float cameraMaxFov = 75.0f;
    public float cameraZoomSpeed = 0.25f;
    public float cameraVerticalPercent = 40.0f;
    public float cameraMinSlide = 2.0f;
    public List<GameObject> floorsModes = new List<GameObject>();
    public int minGameTime = 75;
    public int maxGameTime = 150;
    public float expMinPower = .5f;
    public float expMaxPower = 1f;
    /// <summary>
    /// Threshold on the summed speed of resting blocks (see currentInstability); above it
    /// unstableAdvice is shown.
    /// </summary>
    public float maxUnstability = 3.5f;
    public int player;
    public int lastPlayerMoved = 1;
    public int floorsReached;
    public int blocksDiscard;

    //Touch control globals
    private float diffY = -1;
    private float diffX = -1;
    private float screenPercentX = 1f;
    private float screenPercentY = 1f;
    /// <summary>
    /// A value of -1 marks "not captured yet": the first Moved frame of a one-finger drag records
    /// the start position and camera height, and TouchPhase.Ended resets all three.
    /// </summary>
    private float initX = -1, initY = -1, initH = -1;
    private float explodeOn = -1;

    // Ads
    public bool useAds = true;

    // Builder
    private int orientation;
    private int qtyInRow;
    /// <summary>
    /// Blocks whose y is below this value may be moved; it is set to the top floor's height minus
    /// 1.5 block heights by createTower and NewSpawnAtTop.
    /// </summary>
    private float maxHeightAllowedToMove;

    // Interface handler
    private interfaceController UI;

    // Turn when finished
    private bool ticTacDone;

    /// <summary>
    /// Distance per scaled second that TurnCPU slides its chosen block along the block's right
    /// axis.
    /// </summary>
    public float discardSpeedCPU = 5f;

    /********************************************************************
     ********************************************************************/
    // START
    void Start()
    {
        // A stored NO_ADS of 1 turns ads off before any ad setup runs.
        if (PlayerPrefs.GetInt("NO_ADS") == 1)
            useAds = false;

        // Ads UMP implementation for GDPR
        if(useAds)
        {
            Core.InitializeAds();
        }

        // Save default settings if not exists
        Core.InitPlayerPrefs();

        // Get the interface handler
        UI = GameObject.FindGameObjectWithTag("interfaceController").GetComponent<interfaceController>();

        // Set game speed
        Time.timeScale = gameSpeed;

        // Screen size percetange for touchscreen controls
        screenPercentX = Screen.width / 100f;
        screenPercentY = Screen.height / 100f;

        UI.ShowConfigPanel();

        // Example with the defaults: 75 * 3.5 = 262.5, truncated to 262 scaled seconds, which is
        // about 75 real seconds at timeScale 3.5; 150 becomes 525.
        minGameTime = (int)(minGameTime * gameSpeed);
        maxGameTime = (int)(maxGameTime * gameSpeed);
    }

    /********************************************************************
     ********************************************************************/
    // UPDATE
    void Update()
    {
        // Background song
        CheckSong();

        // Set camera to main page position while not playing. Execute permanent checks to see if game has finished
        if (gameStatus != GameStatus.Playing)
        {
            // Reasserted every frame while not playing, so the menu view holds whatever the camera
            // controller did during play.
            Camera.main.transform.position = new Vector3(-13, 0, -13);
            Camera.main.transform.eulerAngles = new Vector3(15, 45, 0);
            return;
        }

        // Control user touch events
        Controls();

        // Game over
        CheckGameFinished();

        // Check if game pieces has lost stability
        CheckStability();
    }

    /********************************************************************
     ********************************************************************/
    public IEnumerator NewSpawnAtTop()
    {
        // Get block size
        var y = this.blockObj.transform.localScale.y;
        var z = this.blockObj.transform.localScale.z;

        // Each floor holds three blocks. After the third (qtyInRow reaches 3), the next spawn
        // starts a new floor, raises floorsReached and flips the orientation.
        if (qtyInRow > 2)
        {
            qtyInRow = 0;
            floorsReached++;
            orientation = orientation == 0 ? 1 : 0;
        }

        // Generate block and rotate
        Quaternion myRotation = new Quaternion();
        // Orientation 1 keeps the block unrotated and steps the row along z; orientation 0 turns
        // it 90 degrees about y and steps along x.
        myRotation.eulerAngles = (orientation == 1 ? new Vector3(0, 0, 0) : new Vector3(0, 90, 0));

        // Spacing uses the block's z scale. Example: orientation 0, qtyInRow 2, floorsReached 12
        // gives (2z, 12y, z).
        Vector3 myPosition = (orientation == 0 ? new Vector3(qtyInRow * z, floorsReached * y, z) : new Vector3(z, floorsReached * y, qtyInRow * z));
        allBlocks.Add(Instantiate(blockObj, myPosition, myRotation));
        allBlocks[allBlocks.Count - 1].GetComponent<blockController>().floorIndex = floorsReached;
        // floorPos is 1-based, 1 to 3, with 2 as the middle block; TurnCPU's legality check
        // depends on this numbering.
        allBlocks[allBlocks.Count - 1].GetComponent<blockController>().floorPos = qtyInRow + 1;

        // Same limit as in createTower, now measured from the newly started top floor.
        maxHeightAllowedToMove = myPosition.y - y * 1.5f;
        qtyInRow++;

        // All the work happens before this first yield, so the block already exists when
        // StartCoroutine returns.
        yield return null;
    }

    /********************************************************************
     ********************************************************************/
    // Create tower
    public void createTower()
    {
        // Only empties the list; RefreshInitialScene destroys the block objects by tag before
        // calling this.
        allBlocks.Clear();
        int floors = initFloors();

        // Get block size
        var y = this.blockObj.transform.localScale.y;
        var z = this.blockObj.transform.localScale.z;
        // Added between neighbours in a floor; with 0 they sit exactly z apart.
        var opGap = 0f;


        // Spawn tower blocks
        for (int i = 0; i < floors; i++)
        {
            // Floor i sits at height i*y, and the three positions follow the same rule
            // NewSpawnAtTop uses with qtyInRow 0, 1 and 2.
            Vector3 myPosition0 = (orientation == 0 ? new Vector3((0) * z, i * y, z) : new Vector3(z, i * y, (0) * z));
            Vector3 myPosition1 = (orientation == 0 ? new Vector3((1) * z + opGap, i * y, z) : new Vector3(z, i * y, (1) * z + opGap));
            Vector3 myPosition2 = (orientation == 0 ? new Vector3((2) * z + opGap + opGap, i * y, z) : new Vector3(z, i * y, (2) * z + opGap + opGap));

            Quaternion myRotation = new Quaternion();
            myRotation.eulerAngles = (orientation == 1 ? new Vector3(0, 0, 0) : new Vector3(0, 90, 0));

            allBlocks.Add(Instantiate(blockObj, myPosition0, myRotation));
            allBlocks.Add(Instantiate(blockObj, myPosition1, myRotation));
            allBlocks.Add(Instantiate(blockObj, myPosition2, myRotation));

            allBlocks[allBlocks.Count - 3].GetComponent<blockController>().floorIndex = i;
            allBlocks[allBlocks.Count - 3].GetComponent<blockController>().floorPos = 1;
            allBlocks[allBlocks.Count - 2].GetComponent<blockController>().floorIndex = i;
            allBlocks[allBlocks.Count - 2].GetComponent<blockController>().floorPos = 2;
            allBlocks[allBlocks.Count - 1].GetComponent<blockController>().floorIndex = i;
            allBlocks[allBlocks.Count - 1].GetComponent<blockController>().floorPos = 3;

            // Flips per floor and is never reset here, so after an even floor count such as 12 it
            // returns to its starting value; afterwards it holds the orientation of the next floor
            // for NewSpawnAtTop.
            orientation = (orientation == 0 ? 1 : 0);
            maxHeightAllowedToMove = myPosition2.y - y * 1.5f;
        }

        // The floor count equals the index of the next floor to fill. InitNewGame sets the same
        // value.
        floorsReached = floors;
    }

    /********************************************************************
     ********************************************************************/
    // Floors of the starting tower: the setting, or 12 when it is zero or negative
    public int initFloors()
    {
        return Core.Config.initFloors > 0 ? Core.Config.initFloors : 12;
    }

    /********************************************************************
     ********************************************************************/
    // Check if block is blockAllowed to move up on the tower
    public bool blockAllowed(GameObject block)
    {
        // Example: 12 floors at y = 0 to 11 block heights give a limit of 9.5, so floors 0 to 9
        // may move and the top two floors may not.
        if (block.transform.position.y < maxHeightAllowedToMove)
            return true;
        return false;
    }

    /********************************************************************
     ********************************************************************/
    // Calculate tower instability
    public float currentInstability()
    {
        // Sums speeds only for blocks resting in the tower; picked-up, falling and fallingWrong
        // blocks are left out, and an empty tower counts as 0.
        if (allBlocks.Count <= 0)
            return 0;
        return allBlocks.Where(
                    b => b.GetComponent<blockController>().falling == false
                    && b.GetComponent<blockController>().pickedUp == false
                    && b.GetComponent<blockController>().fallingWrong == false
                ).ToList().Sum(b => b.GetComponent<Rigidbody>().velocity.magnitude);
    }

    /********************************************************************
     ********************************************************************/
    // Calculate tower instability
    public float currentInstabilityAvg()
    {
        // Averages the same filtered set of blocks as currentInstability.
        if (allBlocks.Count <= 0)
            return 0;
        return allBlocks.Where(
                    b => b.GetComponent<blockController>().falling == false
                    && b.GetComponent<blockController>().pickedUp == false
                    && b.GetComponent<blockController>().fallingWrong == false
                ).ToList().Average(b => b.GetComponent<Rigidbody>().velocity.magnitude);
    }

    /********************************************************************
     ********************************************************************/
    // Check if at least one block is balancing itself
    public bool isBalancing()
    {
        if (allBlocks.Count <= 0)
            return false;

        foreach (GameObject block in allBlocks)
        {
            // Defers to each block's own isBalancing and stops at the first block that reports
            // true.
            if (block.GetComponent<blockController>().isBalancing() == true)
                return true;
        }
        return false;
    }

    /********************************************************************
     ********************************************************************/
    // Block destructor
    public void DestroyMe(GameObject obj)
    {
        // Removed from the list before Destroy, so the instability sums and the CPU search stop
        // seeing the block at once, while the object itself is destroyed at the end of the frame.
        allBlocks.Remove(obj);
        Destroy(obj);
    }

    /********************************************************************
     ********************************************************************/
    //InitGame on init
    public void RefreshInitialScene(Material blockMatF1 = null, Material blockMatF2 = null, Material blockMatF3 = null)
    {
        // Each missing material falls back to the first entry of the matching array on the
        // interface controller.
        if (blockMatF1 == null) blockMatF1 = UI.blocksMatF1[0];
        if (blockMatF2 == null) blockMatF2 = UI.blocksMatF2[0];
        if (blockMatF3 == null) blockMatF3 = UI.blocksMatF3[0];

        for (int i = 0; i < floorsModes.Count; i++)
        {
            // Activates only the floor object whose index equals the numeric value of the current
            // mode and hides the rest.
            floorsModes[i].SetActive(((int)Core.Config.mode == i));
        }
        // Clears any previous tower by tag. Destroy takes effect at the end of the frame, after
        // the new tower below is instantiated.
        GameObject[] blocksDestroy = GameObject.FindGameObjectsWithTag("block");

        foreach (GameObject el in blocksDestroy)
        {
            Destroy(el);
        }

        // Change blocks skin, the first block on array is the default
        if (blockMatF1 != null && blockMatF2 != null && blockMatF3 != null)
        {
            if (blockObj != null)
            {
                // Assigns to the blockObj prefab itself, so every block instantiated afterwards,
                // including the tower built below, carries these materials.
                blockObj.transform.Find("F1_1").GetComponent<Renderer>().material = blockMatF1;
                blockObj.transform.Find("F1_2").GetComponent<Renderer>().material = blockMatF1;
                blockObj.transform.Find("F2_1").GetComponent<Renderer>().material = blockMatF2;
                blockObj.transform.Find("F2_2").GetComponent<Renderer>().material = blockMatF2;
                blockObj.transform.Find("F3_1").GetComponent<Renderer>().material = blockMatF3;
                blockObj.transform.Find("F3_2").GetComponent<Renderer>().material = blockMatF3;
            }
        }

        createTower();
    }

    /********************************************************************
     ********************************************************************/
    //CONTROLS, user touches zoom the camera, slide horizontal to rotate and vertical for up and down
    private void Controls()
    {
        // Pinch zoom runs only from Waiting or Zooming. If a one-finger drag already locked
        // Horizontal or Vertical, a second finger does nothing until all fingers lift and the
        // status returns to Waiting.
        if (Input.touchCount == 2)
        {
            if (controlStatus == ControlStatus.Waiting || controlStatus == ControlStatus.Zooming)
            {
                controlStatus = ControlStatus.Zooming;
                // Store both touches.
                Touch touchZero = Input.GetTouch(0);
                Touch touchOne = Input.GetTouch(1);

                // The status is already Zooming at this point, so a pinch that starts on an
                // avoidTouchscreen element still blocks drags but changes nothing this frame.
                if (FingerTouchingUI(touchZero.position) || FingerTouchingUI(touchOne.position))
                    return;

                // Find the position in the previous frame of each touch.
                Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
                Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

                // Find the magnitude of the vector (the distance) between the touches in each frame.
                float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
                float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

                // Find the difference in the distances between each frame.
                float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

                // Fingers moving together give a positive difference and widen the FOV (zoom out).
                // Example: distance 200 to 180 gives 20, halved to 10, times 0.25 is +2.5 degrees,
                // then clamped to 50..75.
                deltaMagnitudeDiff = deltaMagnitudeDiff / 2;

                // Change the main camera FOV
                Camera.main.fieldOfView += deltaMagnitudeDiff * cameraZoomSpeed;
                Camera.main.fieldOfView = Mathf.Clamp(Camera.main.fieldOfView, cameraMinFov, cameraMaxFov);
                return;
            }
        }

        if (Input.touchCount == 1)
        {
            Touch touchZero = Input.GetTouch(0);

            if (touchZero.phase == TouchPhase.Moved)
            {
                if (initX == -1)
                    initX = touchZero.position.x;

                if (initY == -1)
                    initY = touchZero.position.y;

                if (initH == -1)
                    initH = Camera.main.GetComponent<camController>().percentHeight;

                // Rotate around world Y axis
                diffX = (touchZero.position.x - initX) / screenPercentX;
                // Scaling by height/width makes both thresholds the same pixel distance. On
                // 1080x1920, 2 * 1.78 = 3.56% of the width, about 38 px, matches 2% of the height.
                if (Mathf.Abs(diffX) > cameraMinSlide * (screenPercentY / screenPercentX))
                {
                    // Whichever axis passes its threshold first locks controlStatus, and the other
                    // axis is ignored for the rest of the gesture.
                    if (controlStatus == ControlStatus.Waiting || controlStatus == ControlStatus.Horizontal)
                    {
                        // Clamped to plus or minus 50 percent and doubled, so the orbit speed
                        // stays within -100..100. Example: 30 gives 60, and 70 gives 100.
                        diffX = (diffX > 50 ? 50 : (diffX < -50 ? -50 : diffX)) * 2;
                        Camera.main.GetComponent<camController>().SetOrbitSpeed(diffX);
                        controlStatus = ControlStatus.Horizontal;
                    }
                }

                // Vertical
                diffY = (touchZero.position.y - initY) / screenPercentY;
                if (Mathf.Abs(diffY) > cameraMinSlide)
                {
                    if (controlStatus == ControlStatus.Waiting || controlStatus == ControlStatus.Vertical)
                    {
                        diffY = (diffY > 50 ? 50 : (diffY < -50 ? -50 : diffY)) * 2;
                        // Height is set from the value captured at touch start, not accumulated.
                        // Example: a 25% swipe becomes 50 and adds 0.5 to initH.
                        Camera.main.GetComponent<camController>().percentHeight = initH + (diffY / 100);
                        controlStatus = ControlStatus.Vertical;
                    }
                }
            }

            if (touchZero.phase == TouchPhase.Ended)
            {
                // Clears the captured start values so the next drag measures from its own first
                // point, and stops the orbit.
                initX = initY = initH = -1;
                Camera.main.GetComponent<camController>().SetOrbitSpeed(0);
                return;
            }
        }
        else if (Input.touchCount != 2)
        {
            controlStatus = ControlStatus.Waiting;
        }
    }

    /********************************************************************
     ********************************************************************/
    private bool FingerTouchingUI(Vector2 position)
    {
        // Raycasts every UI element under the point and reports true if any of them is tagged
        // avoidTouchscreen.
        PointerEventData pointerData = new PointerEventData(EventSystem.current);

        pointerData.position = position;
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointerData, results);
        if (results.Count > 0)
        {
            foreach (RaycastResult result in results)
            {
                if (result.gameObject.tag == "avoidTouchscreen")
                    return true;
            }
        }
        return false;
    }

    /********************************************************************
     ********************************************************************/
    public void InitNewGame()
    {
        // Only Boom mode arms the bomb. A value of -1 means no explosion pending, and every check on
        // explodeOn also requires it to be above zero.
        explodeOn = Core.Config.mode == gameMode.Boom ? (Time.time + UnityEngine.Random.Range(minGameTime, maxGameTime)) : -1;
        gameStatus = GameStatus.Playing;
        player = 1;
        StartCoroutine(tc.NextTurn(player));
        // One player without playAlone means a match against the CPU: the count becomes 2, and
        // TurnFinished hands player 2 to TurnCPU.
        if (Core.Config.players == 1 && Core.Config.playAlone == false)
            Core.Config.players = 2;
        blocksDiscard = 0;
        // Matches createTower's floorsReached. With qtyInRow at 0, the first NewSpawnAtTop starts
        // a fresh floor directly above the tower.
        floorsReached = initFloors();
        qtyInRow = 0;
        // Re-arms the warning tick so it can play once in this game.
        ticTacDone = false;
    }

    /********************************************************************
     ********************************************************************/
    // Check if game has finished
    private void CheckGameFinished()
    {
        // Tic tac sound
        if (explodeOn < (Time.time + (3 * gameSpeed)) && explodeOn > 0 && ticTacDone == false)
        {
            // Audio
            PlayAudio(soundTicTac);
            ticTacDone = true;
        }

        if (explodeOn < Time.time && explodeOn > 0)
        {
            // The blast is centred at (0,5,0) and pushes only objects tagged block that have a
            // Rigidbody. With the defaults the impulse is between 0.5 and 1.0, with an upward
            // modifier of 3 for lift.
            Vector3 explosionPos = new Vector3(0, 5, 0);
            Collider[] colliders = Physics.OverlapSphere(explosionPos, explosionRadius);
            foreach (Collider hit in colliders)
            {
                if (hit.gameObject.tag == "block")
                {
                    Rigidbody rb = hit.GetComponent<Rigidbody>();
                    if (rb != null)
                        rb.AddExplosionForce(UnityEngine.Random.Range(expMinPower * 10, expMaxPower * 10) / 10, explosionPos, explosionRadius, 3.0F, ForceMode.Impulse);
                }
            }
            // Disarms the bomb so it fires once per game.
            explodeOn = -1;
            // Audio
            PlayAudio(soundBomb);

        }
    }

    /********************************************************************
     ********************************************************************/
    public void GameOver()
    {
        // Once status is Finished, Update stops running controls and game checks and returns the
        // camera to the menu view.
        gameStatus = GameStatus.Finished;
        UI.ShowFinishPanel();
    }

    /********************************************************************
     ********************************************************************/
    // Next player turn
    public void TurnFinished(bool ignorePoints = false)
    {
        if (!ignorePoints)
        {
            // Human turns earn 2 coins stored in PlayerPrefs. TurnCPU passes ignorePoints as true,
            // so CPU turns earn nothing.
            PlayerPrefs.SetInt("COINS", PlayerPrefs.GetInt("COINS") + 2);
            UI.addCoin.ShowIt("+2", 2f, 4f, 2f);
        }

        // Wraps within 1..players. Example with 2 players: 2 becomes 3, which resets to 1.
        player++;
        if (player > Core.Config.players)
            player = 1;

        // Counts every finished turn, including CPU moves and CPU passes.
        blocksDiscard++;
        StartCoroutine(tc.NextTurn(player));

        // Player 2 is driven by TurnCPU whenever playAlone is false, whatever the player count.
        if (player == 2 && Core.Config.playAlone == false)
        {
            StartCoroutine(TurnCPU());
        }
    }

    /********************************************************************
     ********************************************************************/
    // CPU turn
    private IEnumerator TurnCPU()
    {

        float moveHeigh = blockObj.transform.localScale.y / 3;
        GameObject rndBlock = null;
        List<GameObject> blocksInFloor = new List<GameObject>();
        // The random search is capped. If no legal block is found, tries reaches 0 and the CPU
        // passes its turn without a move.
        int tries = 1500;

        // WaitForSeconds uses scaled time, so at gameSpeed 3.5 this pause is about 0.43 real
        // seconds.
        yield return new WaitForSeconds(1.5f);

        while (tries > 0)
        {
            rndBlock = allBlocks[UnityEngine.Random.Range(0, allBlocks.Count)];
            // All blocks sharing the chosen block's floor, used to judge whether removing it
            // leaves that floor supported.
            blocksInFloor = allBlocks.Where(b => b.GetComponent<blockController>().floorIndex == rndBlock.GetComponent<blockController>().floorIndex).ToList();
            // Acceptance rule: any movable block on a full floor; on a two-block floor only an end
            // block, and only if the middle one remains. Example: taking block 1 from {1,2} is
            // accepted; {1,3} and single-block floors are always rejected.
            if (blockAllowed(rndBlock))
            {
                // If only 1 or 3 left on the floor, finish
                if (blocksInFloor.Count == 3)
                {
                    break;
                }
                else if (blocksInFloor.Count == 2 && rndBlock.GetComponent<blockController>().floorPos != 2)
                {
                    // If only 2 lefts, check if is in the midle, else search again
                    if (blocksInFloor.Exists(b => b.GetComponent<blockController>().floorPos == 2))
                    {
                        break;
                    }
                }
            }
            // Only rejections use up tries, so a break leaves tries above 0, which the check below
            // reads as success.
            tries--;
        }

        if (tries > 0)
        {
            // Block B 1
            rndBlock.transform.Find("F1_1").GetComponent<Renderer>().material.color = rndBlock.GetComponent<blockController>().draggingColor;
            rndBlock.transform.Find("F1_2").GetComponent<Renderer>().material.color = rndBlock.GetComponent<blockController>().draggingColor;
            rndBlock.transform.Find("F2_1").GetComponent<Renderer>().material.color = rndBlock.GetComponent<blockController>().draggingColor;
            rndBlock.transform.Find("F2_2").GetComponent<Renderer>().material.color = rndBlock.GetComponent<blockController>().draggingColor;
            rndBlock.transform.Find("F3_1").GetComponent<Renderer>().material.color = rndBlock.GetComponent<blockController>().draggingColor;
            rndBlock.transform.Find("F3_2").GetComponent<Renderer>().material.color = rndBlock.GetComponent<blockController>().draggingColor;

            rndBlock.GetComponent<blockController>().pickedUp = true;
            rndBlock.GetComponent<Rigidbody>().useGravity = false;
            rndBlock.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
            // Slides the block one frame at a time along its own right axis until
            // CheckIfBlockLiberable reports it clear; Time.deltaTime is scaled, so the slide
            // speeds up with gameSpeed.
            while (rndBlock.GetComponent<blockController>().CheckIfBlockLiberable() == false)
            {
                rndBlock.transform.position = rndBlock.transform.position + (rndBlock.transform.right * Time.deltaTime * discardSpeedCPU);
                yield return null;
            }

            // Frees rotation, switches to the drop tint and restores gravity so the block falls
            // away.
            rndBlock.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
            rndBlock.transform.Find("F1_1").GetComponent<Renderer>().material.color = rndBlock.GetComponent<blockController>().dropableColor;
            rndBlock.transform.Find("F1_2").GetComponent<Renderer>().material.color = rndBlock.GetComponent<blockController>().dropableColor;
            rndBlock.transform.Find("F2_1").GetComponent<Renderer>().material.color = rndBlock.GetComponent<blockController>().dropableColor;
            rndBlock.transform.Find("F2_2").GetComponent<Renderer>().material.color = rndBlock.GetComponent<blockController>().dropableColor;
            rndBlock.transform.Find("F3_1").GetComponent<Renderer>().material.color = rndBlock.GetComponent<blockController>().dropableColor;
            rndBlock.transform.Find("F3_2").GetComponent<Renderer>().material.color = rndBlock.GetComponent<blockController>().dropableColor;

            rndBlock.GetComponent<Rigidbody>().useGravity = true;

            // The turn passes to the next player without coins before the block finishes falling.
            TurnFinished(true);

            rndBlock.GetComponent<blockController>().falling = true;
            // With the collider off, the falling block passes through the tower instead of
            // knocking it, while initFadeOut removes it visually.
            rndBlock.GetComponent<BoxCollider>().enabled = false;
            StartCoroutine(rndBlock.GetComponent<blockController>().initFadeOut());
        }
        else
        {
            // No legal block was found in 1500 tries, so the CPU passes and the turn still counts
            // in blocksDiscard.
            TurnFinished(true);
        }
        yield return null;
    }

    /********************************************************************
     ********************************************************************/
    // Check Stability
    private void CheckStability()
    {
        // Re-evaluated every playing frame, so the warning hides again once the tower settles.
        unstableAdvice.SetActive(currentInstability() > maxUnstability);
    }

    /********************************************************************
     ********************************************************************/
    // Sound clicks, events triggered from unity events

    public void audioClick()
    {
        PlayAudio(soundClick);
    }
    public void audioClickBack()
    {
        PlayAudio(soundClickBack);
    }
    public void audioClickDenied()
    {
        PlayAudio(soundClickDenied);
    }
    public void audioPickBlock()
    {
        PlayAudio(soundPickBlock);
    }
    public void audioBuy()
    {
        PlayAudio(soundBuy);
    }
    public void audioCoinCount()
    {
        PlayAudio(soundCoinCount);
    }

    private void PlayAudio(AudioClip clip)
    {
        // Effects play only when Sound_SFX is 1. PlayOneShot lets overlapping clips play together
        // on this object's AudioSource.
        if (PlayerPrefs.GetInt("Sound_SFX") == 1)
        {
            this.GetComponent<AudioSource>().PlayOneShot(clip);
        }
    }

    private void CheckSong()
    {
        if (soundSongs.Count <= 0)
            return;

        if (!songsPlayer)
            return;

        // Runs every frame, menus included. When the player stops, the next song starts, wrapping
        // to 0. Example with 3 songs: index 2 moves on to 0.
        if (songsPlayer.isPlaying == false)
        {
            songIndex++;
            if (songIndex >= soundSongs.Count)
                songIndex = 0;
            songsPlayer.clip = soundSongs[songIndex];
            songsPlayer.Play();
        }
    }
}

// A new controller starts out Finished, which Update treats as the menu.
public enum GameStatus { Finished, Playing }

/// <summary>
/// Waiting means no gesture is locked. Controls sets the other values and resets to Waiting only
/// when the touch count is neither 1 nor 2.
/// </summary>
public enum ControlStatus { Waiting, Zooming, Horizontal, Vertical }
