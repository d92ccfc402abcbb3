/*
 * Runs a grid puzzle in which the player drags numbered dots from three waiting slots onto empty
 * grid cells, and adjacent numbers that divide one another merge. GameInit lays out the grid from
 * the canvas size and builds the background cells. It then restores a saved board, seeds a random
 * one, or starts a scripted tutorial step. OnTouched routes touches to StartTouch, HoldTouch and
 * EndTouch; a successful drop queues NextCheck, which repeats every 0.7 seconds while merges keep
 * changing dots, then hands off to CheckEnd. CheckEnd advances the tutorial, ends the game when
 * the board is full or empty, or adds a dot. The holdTouchTim countdown, ticked in Update, blocks
 * input while these timed steps run, and NewDot and RecycleDot pool the dots.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Awake stores this instance in main, and other code reaches the board through that static.
/// </summary>
public class Game : MonoBehaviour
{
    /// <summary>
    /// Signature for per-frame callbacks; the float is the elapsed time that Update passes in.
    /// </summary>
    public delegate void OnInvokeUpdate(float timDelta);
    /// <summary>
    /// Receives Time.unscaledDeltaTime each frame, so subscribers keep ticking whatever the time
    /// scale is.
    /// </summary>
    public OnInvokeUpdate onInvokeUnscaleUpdate;   
    /// <summary>
    /// Receives Time.deltaTime each frame from Update.
    /// </summary>
    public OnInvokeUpdate onInvokeScaleUpdate;     

    /// <summary>
    /// Assigned to this instance in Awake.
    /// </summary>
    public static Game main;
    public RectTransform baseParent;        
    public RectTransform dotsParent;        
    public RectTransform waitsParent;       

    /// <summary>
    /// Layout margins as fractions of the canvas width: offset.x is the horizontal space left
    /// outside the columns, and offset.y, also scaled by canvas width, is extra height added to the
    /// grid.
    /// </summary>
    public Vector2 offset;                  
    /// <summary>
    /// Column count set in the Inspector; GameInit starts cellSizeY from this value and may add
    /// rows on tall canvases.
    /// </summary>
    public int cellSizeX;                   
    internal int cellSizeY;                          

    /// <summary>
    /// Number of waiting slots; GameInit spaces them one third of the usable width apart around x =
    /// 0.
    /// </summary>
    const int MaxWaitNum = 3;               
    /// <summary>
    /// Dots the player can drag, one per slot; a null entry means the slot is empty, and outside
    /// the tutorial UpdateWaitDot refills it.
    /// </summary>
    internal Dot[] waitDots = new Dot[MaxWaitNum];        
    internal Vector2[] waitDotsPos = new Vector2[MaxWaitNum];
    /// <summary>
    /// Background cell markers, one per grid cell, stored flat at index x * cellSizeY + y;
    /// HoldTouch highlights them and the tutorial uses them as drag targets.
    /// </summary>
    Dot[] baseDots;                         
    /// <summary>
    /// Numbered dots indexed [x][y]; null means the cell is empty, which is what drops, insertions
    /// and end checks test.
    /// </summary>
    internal Dot[][] dots;                    
    /// <summary>
    /// Pool of inactive dots, filled by RecycleDot and drained by NewDot.
    /// </summary>
    Queue<Dot> cacheDots = new Queue<Dot>();            

    public enum PLAYSTATUS
    {
        NONE,   
        RUN,    
        STOP,   
    }
    /// <summary>
    /// Only RUN lets OnTouched act on input; GameInit sets it and GameFinish changes it to STOP.
    /// </summary>
    internal PLAYSTATUS status = PLAYSTATUS.NONE;    

    /// <summary>
    /// Set by CheckEnd: isFillEnd when no grid cell is empty, isEmptyEnd when no cell holds a dot.
    /// </summary>
    internal bool isFillEnd = false;                 
    internal bool isEmptyEnd = false;                
    /// <summary>
    /// Index into waitDots of the dot being dragged, or -1 when nothing is held.
    /// </summary>
    int holdWaitIndex = -1;                 
    /// <summary>
    /// Background cell currently highlighted under the dragged dot, kept so its highlight can be
    /// turned off on the next move or on release.
    /// </summary>
    Dot hitDot = null;

    /// <summary>
    /// Dots whose neighbours the next NextCheck round examines; it starts with the dropped dot and
    /// is replaced by the dots changed in each round.
    /// </summary>
    List<Dot> calDots = new List<Dot>();                

    public TouchBase touchBase;             
    /// <summary>
    /// Input lock in seconds: OnTouched ignores touches while it is above zero, and Update counts
    /// it down with scaled time. float.MaxValue keeps input locked until NextCheck or a new
    /// GameInit sets a finite value.
    /// </summary>
    float holdTouchTim = 0.0f;              
    /// <summary>
    /// Side length of one cell in the grid's local units, computed in GameInit.
    /// </summary>
    internal float cellWidth;
    /// <summary>
    /// Local position of the centre of cell (0, 0); cell (x, y) sits at zeroPos + (x, y) *
    /// cellWidth, and touch handlers map positions back by the inverse.
    /// </summary>
    internal Vector2 zeroPos;                        

    /// <summary>
    /// Tutorial hand path read by Update: the first entry is the dot to drag and the last is the
    /// target cell.
    /// </summary>
    List<Dot> guideDot = new List<Dot>();               
    /// <summary>
    /// Every dot GuideFill spawned for the current tutorial step, kept so GuideDotClear can remove
    /// them before the next step.
    /// </summary>
    List<Dot> guideCacheDot = new List<Dot>();          
    /// <summary>
    /// Whether the tutorial hand is shown; it is cleared when the player picks up a dot and set
    /// again when a touch is released with nothing held.
    /// </summary>
    bool needGuideHand = true;              
    bool isGuide = true;                    
    /// <summary>
    /// Progress of the hand along its path, from 0 to 1, advanced in Update.
    /// </summary>
    float guideMvTime = 0.0f;               

    /// <summary>
    /// Offsets to the four orthogonal neighbours as (dx, dy): up, right, down, left, with y growing
    /// upward. This order decides which neighbour InsertDot searches first and which number each
    /// neighbour gets in tutorial step 3.
    /// </summary>
    int[,] CheckArrow = new int[4, 2]
    {
        { 0, 1 },{ 1, 0 },{ 0, -1 },{ -1, 0 },
    };

    /// <summary>
    /// Factors that RandomNumber draws from, so every number it returns is between 2 and 100.
    /// </summary>
    List<int> GameNums = new List<int>() { 2, 3, 4, 5, 6, 7, 8, 9, 10 };        
    /// <summary>
    /// Counts RandomNumber calls; every tenth call resets it and notifies UIManager.
    /// </summary>
    int randomCount = 0;                    
    int soundPIndex = 0;                    


    /// <summary>
    /// Registers OnTouched with the TouchBase on the same GameObject; Update also calls touchBase
    /// every frame, so the component must be present.
    /// </summary>
    private void Awake()
    {
        main = this;
        touchBase = GetComponent<TouchBase>();
        touchBase.RegistTouchFunc(OnTouched);
    }

    
    void Start()
    {

    }

    
    /// <summary>
    /// Starts a round: clears the board and resets per-round state, then computes the layout before
    /// any dot is created, because every spawn position uses cellWidth and zeroPos.
    /// </summary>
    public void GameInit()
    {
        GameClear(false);
        holdTouchTim = 0.0f;
        status = PLAYSTATUS.RUN;
        isFillEnd = false;
        isEmptyEnd = false;
        soundPIndex = 0;
        holdWaitIndex = -1;
        hitDot = null;
        calDots.Clear();

        Vector2 canvasSize = UIManager.selfInstance.canvas.GetComponent<RectTransform>().sizeDelta;
        cellSizeY = cellSizeX;
        cellWidth = canvasSize.x * (1 - offset.x) / cellSizeX;
        // Rows are added only when the canvas height less 300 units exceeds its width, as many
        // whole cells as fit in that height. Example: a 1080 x 1920 canvas with offset.x = 0.1 and
        // cellSizeX = 6 gives cellWidth = 162, hTemp = 1620, and cellSizeY grows by floor(1620 /
        // 162 - 6) = 4 to 10.
        float hTemp = canvasSize.y - 300.0f;                
        if(hTemp > canvasSize.x)                            
        {
            cellSizeY += Mathf.FloorToInt(hTemp / cellWidth - cellSizeY);
        }
        // The grid spans the full canvas width; its height is all rows plus the offset.y margin.
        Vector2 gridRect = new Vector2(canvasSize.x, cellWidth * cellSizeY + canvasSize.x * offset.y);   
        GetComponent<RectTransform>().sizeDelta = gridRect;
        // Starts at the grid's bottom-left corner, steps in by half of each margin, then by half a
        // cell to reach the centre of cell (0, 0).
        zeroPos = new Vector2(
            -gridRect.x / 2 + canvasSize.x * offset.x * 0.5f + cellWidth / 2,
            -gridRect.y / 2 + canvasSize.x * offset.y * 0.5f + cellWidth / 2);

        
        // The arrays are allocated only while dots is null, so later rounds reuse them after
        // GameClear has set every slot back to null.
        if (dots == null)
        {
            dots = new Dot[cellSizeX][];
            baseDots = new Dot[cellSizeX * cellSizeY];

            for (int i = 0; i < cellSizeX; i++)
            {
                if (dots[i] == null)
                {
                    dots[i] = new Dot[cellSizeY];
                }
                for (int j = 0; j < cellSizeY; j++)
                {
                    dots[i][j] = null;
                    baseDots[i * cellSizeY + j] = null;
                }
            }
        }

        
        // Wait slots sit at x = -w, 0 and +w, where w is one third of the usable width, and share
        // one y derived from the wait panel height and the vertical space the grid leaves.
        float wDivideTemp = canvasSize.x * (1 - offset.x) / MaxWaitNum;
        float waitPosYTemp = waitsParent.sizeDelta.y * 0.5f - (canvasSize.y - gridRect.y) * 0.5f * 0.5f ;    
        for (int i = 0; i < waitDots.Length; i++)
        {
            waitDots[i] = null;
            waitDotsPos[i] = new Vector2((i - 1) * wDivideTemp, waitPosYTemp);        
        }

        
        // Background cells are built before any player dot, so GuideFill can read baseDots when it
        // runs.
        FillBaseDots();

        
        // Tutorial steps 0 to 5 are scripted; GuideFill builds the board after 1.6 seconds, and
        // any pending call is cancelled first so only one runs.
        isGuide = GameUser.Instance.guideStep < 6;                               
        if (isGuide)
        {
            CancelInvoke("GuideFill");
            Invoke("GuideFill", 1.6f);
        }
        else
        {
            FillPlayerDots();
        }
        AudioSystem.playEffect("pageflip_more");

        // Runs the per-frame logic once right away with the current frame's delta time.
        Update();
    }

    
    /// <summary>
    /// Leaves the RUN state so OnTouched stops acting, then notifies the game panel; CheckEnd
    /// invokes this after the end animation.
    /// </summary>
    public void GameFinish()
    {
        status = PLAYSTATUS.STOP;
        UIManager.selfInstance.gamePanel.GameFinish();
    }


    #region dot manager

    
    /// <summary>
    /// Creates one BASE dot per cell, each starting cellSizeY + 1 rows above its own cell;
    /// UpdatePos receives j * 0.1, a value that grows with the row.
    /// </summary>
    void FillBaseDots()
    {
        for (int i = 0; i < cellSizeX; i++)
        {
            for (int j = 0; j < cellSizeY; j++)
            {
                int index = i * cellSizeY + j;
                baseDots[index] = NewDot(
                    Dot.Mode.BASE,
                    baseParent,
                    i, j,
                    zeroPos + new Vector2(i, cellSizeY + 1 + j) * cellWidth);
                baseDots[index].UpdatePos(j * 0.1f);
            }
        }
    }

    
    /// <summary>
    /// Fills the grid and wait slots for a non-tutorial round, restoring the saved board when one
    /// exists and otherwise seeding random dots, then extends the input lock to cover the spawn.
    /// </summary>
    void FillPlayerDots()
    {
        int startDotNum = 0;
        GameUser userTemp = GameUser.Instance;
        if (userTemp.lastGames.Count > 0)
        {
            // Saved cells are read at flat index x * cellSizeY + y, with -1 marking an empty cell,
            // so lastGames must hold at least cellSizeX * cellSizeY entries.
            for (int i = 0; i < cellSizeX; i++)
            {
                for (int j = 0; j < cellSizeY; j++)
                {
                    int index = i * cellSizeY + j;
                    if (userTemp.lastGames[index] != -1)
                    {
                        startDotNum++;
                        dots[i][j] = NewDot(
                            Dot.Mode.NUMBER,
                            dotsParent,
                            i, j,
                            zeroPos + new Vector2(i, cellSizeY + 1 + j) * cellWidth,
                            userTemp.lastGames[index]);
                        dots[i][j].UpdatePos(j * 0.1f);
                    }
                }
            }

            // Saved waits fill slots from index 0; more than MaxWaitNum entries would run past the
            // end of waitDots.
            for (int i = 0; i < userTemp.lastWaits.Count; i++)
            {                
                waitDots[i] = NewDot(
                    Dot.Mode.WAIT_NUMBER,
                    waitsParent,
                    i, 0,
                    waitDotsPos[i] - new Vector2(0.0f, 300.0f),
                    userTemp.lastWaits[i]);
                waitDots[i].UpdatePos(i * 0.1f);
            }
        }
        else
        {
            // Makes insertion attempts for about 70% of the cells: a 6 x 10 grid gives i < 42, so
            // 42 calls. Random cells may repeat and InsertDot then searches for another empty
            // cell, but a cell is left empty when no number passes the neighbour test.
            for (int i = 0; i < (cellSizeX * cellSizeY) * 3.5f / 5.0f; i++)
            {
                int fillXTemp = Random.Range(0, cellSizeX);
                int fillYTemp = Random.Range(0, cellSizeY);
                InsertDot(fillXTemp, fillYTemp, new List<Dot>());
            }

            // Only the random path fills the wait slots here; the restore path has already placed
            // the saved ones.
            UpdateWaitDot();
        }

        // At least 3 is counted, so a random board (startDotNum stays 0) locks input for 3 * 0.1 +
        // 0.32 = 0.62 seconds, and a restored board with 20 dots locks it for 2.32.
        startDotNum = startDotNum < 3 ? 3 : startDotNum;
        holdTouchTim += startDotNum * 0.1f + 0.32f;
    }

    
    /// <summary>
    /// Adds dots at random cells during play; isOrigin = false makes them start at their own cell
    /// instead of above the grid.
    /// </summary>
    void AddPlayerDots(int addNum)
    {
        for (int i = 0; i < addNum; i++)
        {
            int fillXTemp = Random.Range(0, cellSizeX);
            int fillYTemp = Random.Range(0, cellSizeY);
            InsertDot(fillXTemp, fillYTemp, new List<Dot>(), false);
        }
    }

    
    /// <summary>
    /// Places one new number at (x, y) or, when that cell is taken, at the first empty cell a
    /// depth-first walk reaches through neighbours in CheckArrow order. Returns true as soon as an
    /// empty cell is handled and false when the walk from this cell finds none; alreadyCheck holds
    /// visited occupied dots so the walk does not loop.
    /// </summary>
    bool InsertDot(int x, int y, List<Dot> alreadyCheck, bool isOrigin = true)
    {
        if (dots[x][y] == null)
        {
            List<Dot> checkDots = new List<Dot>();
            
            // Collects the occupied orthogonal neighbours of the empty cell.
            for (int i = 0; i < CheckArrow.GetLength(0); i++)
            {
                int checkX = x + CheckArrow[i, 0];
                int checkY = y + CheckArrow[i, 1];
                if (checkX >= 0 && checkX < cellSizeX && checkY >= 0 && checkY < cellSizeY)
                {
                    if (dots[checkX][checkY] != null)
                    {
                        checkDots.Add(dots[checkX][checkY]);
                    }

                }
            }
            
            // Draws numbers until no neighbour divides the candidate and the candidate divides no
            // neighbour, so the new dot does not sit beside a match. Example: beside a 6, a draw
            // of 3 or 12 is rejected and 5 is kept. With no neighbours the loop is skipped and the
            // first draw stands.
            long checkNumTemp = RandomNumber();
            int tCountTemp = 100;                       

            while (checkDots.Count > 0 && tCountTemp-- > 0)
            {                
                bool isInvalid = false;
                for (int i = 0; i < checkDots.Count; i++)
                {
                    if (checkDots[i].number % checkNumTemp == 0 || checkNumTemp % checkDots[i].number == 0)
                    {
                        isInvalid = true;
                        break;
                    }
                }
                if (isInvalid)
                {
                    checkNumTemp = RandomNumber();
                }
                else
                {
                    break;
                }
            }
            
            // When every one of the up to 100 draws is rejected, tCountTemp is no longer positive,
            // no dot is placed, and true is still returned, which ends the caller's search.
            if (tCountTemp > 0)
            {
                // The initial fill spawns above the grid like the background cells; later
                // additions start at their cell and play the birth scale.
                if (isOrigin)
                {
                    dots[x][y] = NewDot(
                        Dot.Mode.NUMBER,
                        dotsParent,
                        x, y,
                        zeroPos + new Vector2(x, cellSizeY + 1 + y) * cellWidth,
                        checkNumTemp);
                    dots[x][y].UpdatePos(y * 0.1f);
                }
                else
                {
                    dots[x][y] = NewDot(
                        Dot.Mode.NUMBER,
                        dotsParent,
                        x, y,
                        zeroPos + new Vector2(x, y) * cellWidth,
                        checkNumTemp);
                    dots[x][y].UpdatePos();
                    dots[x][y].PlayBornScale();
                }
            }
            return true;
        }
        // Occupied cell: mark it visited, then try each in-bounds neighbour that is empty or not
        // yet visited.
        alreadyCheck.Add(dots[x][y]);

        
        for (int i = 0; i < CheckArrow.GetLength(0); i++)
        {
            int checkX = x + CheckArrow[i, 0];
            int checkY = y + CheckArrow[i, 1];
            if (checkX >= 0 && checkX < cellSizeX && checkY >= 0 && checkY < cellSizeY)
            {
                if ((dots[checkX][checkY] != null && !alreadyCheck.Contains(dots[checkX][checkY])) || dots[checkX][checkY] == null)
                {
                    if (InsertDot(checkX, checkY, alreadyCheck, isOrigin))
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    
    /// <summary>
    /// Returns one factor from GameNums, or the product of two when Random.Range(0, 2) yields 1
    /// (its upper bound is exclusive); for example 3 then 4 gives 12. Every tenth call also sends
    /// UIManager.UpdateRandomState(-1).
    /// </summary>
    long RandomNumber()
    {
        int numTemp = Random.Range(0, 2);
        long randomTemp = GameNums[Random.Range(0, GameNums.Count)];
        for (int i = 0; i < numTemp; i++)
        {
            randomTemp *= GameNums[Random.Range(0, GameNums.Count)];
        }
        randomCount++;
        if (randomCount >= 10)
        {
            randomCount = 0;
            UIManager.UpdateRandomState(-1);
        }

        return randomTemp;
    }

    /// <summary>
    /// Refills only the empty wait slots with random numbers, each starting 300 units below its
    /// slot; indexTemp counts only new dots, so the first refilled slot receives 0 whatever its
    /// index.
    /// </summary>
    void UpdateWaitDot()
    {
        int indexTemp = 0;
        for (int i = 0; i < waitDots.Length; i++)
        {
            if (waitDots[i] == null)
            {
                waitDots[i] = NewDot(
                    Dot.Mode.WAIT_NUMBER,
                    waitsParent,
                    i, 0,
                    waitDotsPos[i] - new Vector2(0.0f, 300.0f),
                    RandomNumber());
                waitDots[i].UpdatePos(indexTemp * 0.1f);
                indexTemp++;
            }
        }
    }

    
    /// <summary>
    /// Removes every dot spawned for the previous tutorial step, nulling the grid cell named by
    /// each dot's mPos before calling Clear(false) on it, then empties the hand path.
    /// </summary>
    void GuideDotClear()
    {
        while(guideCacheDot.Count > 0)
        {
            dots[(int)guideCacheDot[0].mPos.x][(int)guideCacheDot[0].mPos.y] = null;
            guideCacheDot[0].Clear(false);
            guideCacheDot.RemoveAt(0);
        }
        guideDot.Clear();
    }

    
    /// <summary>
    /// Builds the scripted board for the current tutorial step around the middle row, yTemp =
    /// floor(cellSizeY / 2). Each branch spawns a wait dot and grid dots at their cells, records
    /// the wait dot and a target background cell in guideDot for the hand, tracks every spawned dot
    /// in guideCacheDot, and sends the game panel a tip position one or two rows above column 2.
    /// </summary>
    void GuideFill()
    {
        GameUser userTemp = GameUser.Instance;
        needGuideHand = true;
        guideMvTime = 0.0f;
        GuideDotClear();
        int yTemp = Mathf.FloorToInt(cellSizeY / 2.0f);

        if (userTemp.guideStep == 0)
        {                        
            // Step 0: a wait 8 and a grid 4 at (1, yTemp); the target is (2, yTemp), beside the 4,
            // and 4 divides 8.
            waitDots[1] = NewDot(
                Dot.Mode.WAIT_NUMBER,
                waitsParent,
                1, 0,
                waitDotsPos[1],
                8);
            waitDots[1].UpdatePos();
            waitDots[1].PlayBornScale();

            dots[1][yTemp] = NewDot(
                Dot.Mode.NUMBER,
                dotsParent,
                1, yTemp,
                zeroPos + new Vector2(1.0f, yTemp) * cellWidth,
                4);
            dots[1][yTemp].UpdatePos();
            dots[1][yTemp].PlayBornScale();

            guideDot.Add(waitDots[1]);
            guideDot.Add(baseDots[2 * cellSizeY + yTemp]);

            guideCacheDot.Add(waitDots[1]);
            guideCacheDot.Add(dots[1][yTemp]);

            
            UIManager.selfInstance.gamePanel.UpdateGuideTip(userTemp.guideStep, (baseDots[2 * cellSizeY + (yTemp + 1)].transform as RectTransform).anchoredPosition);
        }
        else if (userTemp.guideStep == 1)
        {
            // Step 1: a wait 3 and grid 3s at columns 1 and 3; the target is column 2, between
            // them.
            waitDots[1] = NewDot(
                Dot.Mode.WAIT_NUMBER,
                waitsParent,
                1, 0,
                waitDotsPos[1],
                3);
            waitDots[1].UpdatePos();
            waitDots[1].PlayBornScale();

            dots[1][yTemp] = NewDot(
                Dot.Mode.NUMBER,
                dotsParent,
                1, yTemp,
                zeroPos + new Vector2(1.0f, yTemp) * cellWidth,
                3);
            dots[1][yTemp].UpdatePos();
            dots[1][yTemp].PlayBornScale();
            dots[3][yTemp] = NewDot(
                Dot.Mode.NUMBER,
                dotsParent,
                3, yTemp,
                zeroPos + new Vector2(3.0f, yTemp) * cellWidth,
                3);
            dots[3][yTemp].UpdatePos();
            dots[3][yTemp].PlayBornScale();

            guideDot.Add(waitDots[1]);
            guideDot.Add(baseDots[2 * cellSizeY + yTemp]);

            guideCacheDot.Add(waitDots[1]);
            guideCacheDot.Add(dots[1][yTemp]);
            guideCacheDot.Add(dots[3][yTemp]);

            
            UIManager.selfInstance.gamePanel.UpdateGuideTip(userTemp.guideStep, (baseDots[2 * cellSizeY + (yTemp + 1)].transform as RectTransform).anchoredPosition);
        }
        else if (userTemp.guideStep == 2)
        {
            // Step 2: a wait 5 and four 10s around (2, yTemp); the target is that centre, so every
            // neighbour is a multiple of 5.
            waitDots[1] = NewDot(
                Dot.Mode.WAIT_NUMBER,
                waitsParent,
                1, 0,
                waitDotsPos[1],
                5);
            waitDots[1].UpdatePos();
            waitDots[1].PlayBornScale();

            int xTemp = 2;
            guideCacheDot.Add(waitDots[1]);

            guideDot.Add(waitDots[1]);
            guideDot.Add(baseDots[xTemp * cellSizeY + yTemp]);
            // The four neighbours need columns 1 to 3 and rows yTemp - 1 to yTemp + 1 to lie
            // inside the grid.
            for (int i = 0; i < CheckArrow.GetLength(0); i++)
            {
                int checkX = xTemp + CheckArrow[i, 0];
                int checkY = yTemp + CheckArrow[i, 1];

                dots[checkX][checkY] = NewDot(
                    Dot.Mode.NUMBER,
                    dotsParent,
                    checkX, checkY,
                    zeroPos + new Vector2(checkX, checkY) * cellWidth,
                    10);
                dots[checkX][checkY].UpdatePos();
                dots[checkX][checkY].PlayBornScale();

                guideCacheDot.Add(dots[checkX][checkY]);
            }

            UIManager.selfInstance.gamePanel.UpdateGuideTip(userTemp.guideStep, (baseDots[2 * cellSizeY + (yTemp + 2)].transform as RectTransform).anchoredPosition);
        }
        else if (userTemp.guideStep == 3)
        {
            // Step 3: a wait 24 and neighbours numbered 2 + 2i in CheckArrow order, so 2 above, 4
            // right, 6 below and 8 left of the centre; each divides 24.
            waitDots[1] = NewDot(
                Dot.Mode.WAIT_NUMBER,
                waitsParent,
                1, 0,
                waitDotsPos[1],
                24);
            waitDots[1].UpdatePos();
            waitDots[1].PlayBornScale();

            int xTemp = 2;
            guideCacheDot.Add(waitDots[1]);

            guideDot.Add(waitDots[1]);
            guideDot.Add(baseDots[xTemp * cellSizeY + yTemp]);
            for (int i = 0; i < CheckArrow.GetLength(0); i++)
            {
                int checkX = xTemp + CheckArrow[i, 0];
                int checkY = yTemp + CheckArrow[i, 1];

                dots[checkX][checkY] = NewDot(
                    Dot.Mode.NUMBER,
                    dotsParent,
                    checkX, checkY,
                    zeroPos + new Vector2(checkX, checkY) * cellWidth,
                    2 + i * 2);
                dots[checkX][checkY].UpdatePos();
                dots[checkX][checkY].PlayBornScale();

                guideCacheDot.Add(dots[checkX][checkY]);
            }

            UIManager.selfInstance.gamePanel.UpdateGuideTip(userTemp.guideStep, (baseDots[2 * cellSizeY + (yTemp + 2)].transform as RectTransform).anchoredPosition);
        }
        else if (userTemp.guideStep == 4)
        {
            // Step 4: waits 2 and 5, target (1, yTemp), and a row of 4, 6 and 15 at columns 2 to 4
            // beside it.
            waitDots[1] = NewDot(
                Dot.Mode.WAIT_NUMBER,
                waitsParent,
                1, 0,
                waitDotsPos[1],
                2);
            waitDots[1].UpdatePos();
            waitDots[1].PlayBornScale();

            waitDots[2] = NewDot(
                Dot.Mode.WAIT_NUMBER,
                waitsParent,
                2, 0,
                waitDotsPos[2],
                5);
            waitDots[2].UpdatePos();
            waitDots[2].PlayBornScale();

            int xTemp = 1;
            guideCacheDot.Add(waitDots[1]);
            guideCacheDot.Add(waitDots[2]);

            guideDot.Add(waitDots[1]);
            guideDot.Add(baseDots[xTemp * cellSizeY + yTemp]);

            xTemp++;        
            // Runs three times, one fewer than the CheckArrow length, placing one dot per column
            // as xTemp advances from 2.
            for (int i = 0; i < CheckArrow.GetLength(0) - 1; i++)
            {
                if (i == 0)
                {
                    dots[xTemp][yTemp] = NewDot(
                        Dot.Mode.NUMBER,
                        dotsParent,
                        xTemp, yTemp,
                        zeroPos + new Vector2(xTemp, yTemp) * cellWidth,
                        4);
                }
                else if (i == 1)
                {
                    dots[xTemp][yTemp] = NewDot(
                        Dot.Mode.NUMBER,
                        dotsParent,
                        xTemp, yTemp,
                        zeroPos + new Vector2(xTemp, yTemp) * cellWidth,
                        6);
                }
                else
                {
                    dots[xTemp][yTemp] = NewDot(
                        Dot.Mode.NUMBER,
                        dotsParent,
                        xTemp, yTemp,
                        zeroPos + new Vector2(xTemp, yTemp) * cellWidth,
                        15);
                }
                dots[xTemp][yTemp].UpdatePos();
                dots[xTemp][yTemp].PlayBornScale();
                guideCacheDot.Add(dots[xTemp][yTemp]);

                xTemp++;    
            }

            UIManager.selfInstance.gamePanel.UpdateGuideTip(userTemp.guideStep, (baseDots[2 * cellSizeY + (yTemp + 1)].transform as RectTransform).anchoredPosition);
        }
        else if (userTemp.guideStep == 5)
        {
            // Step 5: a wait 5 in slot 2 and a grid 5 at (4, yTemp); the target is the cell just
            // left of it, (3, yTemp). Neither dot plays the birth scale.
            waitDots[2] = NewDot(
                Dot.Mode.WAIT_NUMBER,
                waitsParent,
                2, 0,
                waitDotsPos[2],
                5);
            waitDots[2].UpdatePos();
            guideCacheDot.Add(waitDots[2]);

            guideDot.Add(waitDots[2]);

            int xTemp = 4;          
            guideDot.Add(baseDots[(xTemp - 1) * cellSizeY + yTemp]);
            dots[xTemp][yTemp] = NewDot(
                Dot.Mode.NUMBER,
                dotsParent,
                xTemp, yTemp,
                zeroPos + new Vector2(xTemp, yTemp) * cellWidth,
                5);
            dots[xTemp][yTemp].UpdatePos();
            guideCacheDot.Add(dots[xTemp][yTemp]);

            
            UIManager.selfInstance.gamePanel.UpdateGuideTip(userTemp.guideStep, (baseDots[2 * cellSizeY + (yTemp + 1)].transform as RectTransform).anchoredPosition);
        }
    }

    
    /// <summary>
    /// Invoked by name from CheckEnd 0.64 seconds after the final tutorial step.
    /// </summary>
    void GuideFinish()
    {
        UIManager.selfInstance.gamePanel.UpdateLevel();
    }

    
    /// <summary>
    /// Takes a dot from the pool or, when the pool is empty, instantiates the dot prefab from
    /// Resources, then sets its mode and number. The position is first zeroed in 3D so no depth
    /// carries over from a pooled dot, then set to startPos, and UpdatePos runs only after mPos
    /// holds the target cell.
    /// </summary>
    Dot NewDot(Dot.Mode mode, RectTransform dotParent, int x, int y, Vector2 startPos, long number = 0)
    {
        Dot dotTemp = null;
        if (cacheDots.Count <= 0)
        {
            GameObject dotTempObj = Instantiate(Resources.Load("prefabs/dot")) as GameObject;
            dotTemp = dotTempObj.GetComponent<Dot>();
        }
        else
        {
            dotTemp = cacheDots.Dequeue();
        }
        dotTemp.UpdateMode(mode, number);
        dotTemp.transform.SetParent(dotParent);
        (dotTemp.transform as RectTransform).anchoredPosition3D = Vector3.zero;
        dotTemp.transform.localScale = Vector3.one;

        dotTemp.mPos.x = x;
        dotTemp.mPos.y = y;
        (dotTemp.transform as RectTransform).anchoredPosition = startPos;
        dotTemp.UpdatePos();
        dotTemp.gameObject.SetActive(true);

        return dotTemp;
    }

    
    /// <summary>
    /// Queues a dot for reuse at most once; the Contains check stops one dot being queued twice and
    /// later handed out to two callers.
    /// </summary>
    public void RecycleDot(Dot dot)
    {
        if (!cacheDots.Contains(dot))
        {
            cacheDots.Enqueue(dot);
        }
    }

    
    /// <summary>
    /// Calls Clear(isRemove) on every dot in the three arrays and nulls each slot; the null checks
    /// cover the time before GameInit first allocates them. The tutorial lists are only emptied
    /// here, without clearing their dots.
    /// </summary>
    public void GameClear(bool isRemove)
    {
        guideCacheDot.Clear();
        guideDot.Clear();

        
        if (baseDots != null)
        {
            for (int i = 0; i < baseDots.Length; i++)
            {
                if (baseDots[i] != null)
                {
                    baseDots[i].Clear(isRemove);
                    baseDots[i] = null;
                }
            }
        }

        
        if (dots != null)
        {
            for (int i = 0; i < dots.Length; i++)
            {
                for (int j = 0; j < dots[i].Length; j++)
                {
                    if (dots[i][j] != null)
                    {
                        dots[i][j].Clear(isRemove);
                        dots[i][j] = null;
                    }
                }
            }
        }

        
        if (waitDots != null)
        {
            for (int i = 0; i < waitDots.Length; i++)
            {
                if (waitDots[i] != null)
                {
                    waitDots[i].Clear(isRemove);
                    waitDots[i] = null;
                }
            }
        }
    }
    #endregion

    #region touch event
    
    /// <summary>
    /// pos arrives in grid-local space; adding half the wait panel height and half the grid height
    /// moves it into the space of the wait slots' anchored positions, the same shift that EndTouch
    /// and Update subtract.
    /// </summary>
    void StartTouch(Vector2 pos)
    {
        pos.y += waitsParent.sizeDelta.y * 0.5f + GetComponent<RectTransform>().sizeDelta.y * 0.5f;        
        for (int i = 0; i < waitDots.Length; i++)
        {
            if (waitDots[i] != null)
            {
                // A slot is picked when the touch lies within half a cell of the dot's centre,
                // compared as squared distances: with cellWidth 162 that radius is 81 units.
                if ((pos - (waitDots[i].transform as RectTransform).anchoredPosition).sqrMagnitude <= cellWidth * cellWidth * 0.5f * 0.5f)
                {
                    holdWaitIndex = i;
                    
                    // The picked dot is lifted 0.8 cell above the touch point; HoldTouch keeps the
                    // same lift.
                    pos.y += cellWidth * 0.8f;
                    (waitDots[holdWaitIndex].transform as RectTransform).anchoredPosition = pos;
                    waitDots[holdWaitIndex].SwitchHold();
                    needGuideHand = false;
                    AudioSystem.playEffect("dot_hand");
                    break;
                }
            }
        }
    }

    
    /// <summary>
    /// While a dot is held, moves it with the touch and highlights the empty background cell under
    /// it; with no dot held, a move counts as a new press, so a drag that starts off a slot can
    /// still pick one up.
    /// </summary>
    void HoldTouch(Vector2 pos)
    {
        if (holdWaitIndex != -1)
        {
            Vector2 holdPos = pos;
            holdPos.y += waitsParent.sizeDelta.y * 0.5f + GetComponent<RectTransform>().sizeDelta.y * 0.5f;  
            holdPos.y += cellWidth * 0.8f;

            
            // pos stays in grid space but gets the same 0.8-cell lift, so the highlighted cell is
            // the one under the dot rather than under the finger.
            pos.y += cellWidth * 0.8f;
            (waitDots[holdWaitIndex].transform as RectTransform).anchoredPosition = holdPos;

            
            if (hitDot != null)
            {
                hitDot.SwitchHitTip(false);
                hitDot = null;
            }
            // Picks the nearest cell by rounding: with zeroPos.x = -405 and cellWidth = 162, pos.x
            // = -100 gives 305 / 162 ≈ 1.88, so column 2. Occupied or out-of-range cells get no
            // highlight.
            int xTemp = Mathf.RoundToInt((pos.x - zeroPos.x) / cellWidth);
            int yTemp = Mathf.RoundToInt((pos.y - zeroPos.y) / cellWidth);
            if(xTemp >= 0 && xTemp < cellSizeX && yTemp >= 0 && yTemp < cellSizeY && dots[xTemp][yTemp] == null)
            {
                hitDot = baseDots[xTemp * cellSizeY + yTemp];
                hitDot.SwitchHitTip(true);
            }
        }
        else
        {
            StartTouch(pos);
        }
    }

    
    /// <summary>
    /// Drops a held dot onto the cell under its current position, or leaves it in its slot when
    /// that cell is outside the grid or occupied.
    /// </summary>
    void EndTouch(Vector2 pos)
    {
        if (holdWaitIndex != -1)
        {            
            if (hitDot != null)
            {
                hitDot.SwitchHitTip(false);
                hitDot = null;
            }
            waitDots[holdWaitIndex].SwitchHold(false);
            // The cell is read from where the dot actually is, converted back from wait-slot space
            // to grid space.
            pos = (waitDots[holdWaitIndex].transform as RectTransform).anchoredPosition;
            pos.y -= waitsParent.sizeDelta.y * 0.5f + GetComponent<RectTransform>().sizeDelta.y * 0.5f;

            int xTemp = Mathf.RoundToInt((pos.x - zeroPos.x) / cellWidth);
            int yTemp = Mathf.RoundToInt((pos.y - zeroPos.y) / cellWidth);
            if (xTemp >= 0 && xTemp < cellSizeX && yTemp >= 0 && yTemp < cellSizeY && dots[xTemp][yTemp] == null)
            {
                dots[xTemp][yTemp] = waitDots[holdWaitIndex];
                waitDots[holdWaitIndex] = null;
                dots[xTemp][yTemp].UpdateMode(Dot.Mode.NUMBER, dots[xTemp][yTemp].number);
                dots[xTemp][yTemp].transform.SetParent(dotsParent);
                
                dots[xTemp][yTemp].mPos.x = xTemp;
                dots[xTemp][yTemp].mPos.y = yTemp;
                
                dots[xTemp][yTemp].UpdatePos();

                // Input stays locked until the merge chain started by NextCheck ends and sets a
                // finite timer.
                holdTouchTim = float.MaxValue;
                AudioSystem.playEffect("dot_release");
                UIManager.selfInstance.gamePanel.AddScore(1);
                // The dropped dot seeds the first NextCheck round, which runs after 0.36 seconds.
                calDots.Add(dots[xTemp][yTemp]);                

                Invoke("NextCheck", 0.36f);
                
                // In the tutorial the emptied slot is not refilled; GuideFill supplies the next
                // wait dot.
                if (!isGuide)                                                                   
                {
                    UpdateWaitDot();
                }
            }
            else
            {
                // Not placed: the dot stays in waitDots, and UpdatePos is called with its slot
                // mPos unchanged.
                waitDots[holdWaitIndex].UpdatePos();
            }
        }
        else
        {
            // A release with nothing held turns the tutorial hand back on.
            needGuideHand = true;
        }
        holdWaitIndex = -1;
        hitDot = null;
    }

    
    /// <summary>
    /// Returns true when any orthogonal neighbour divides nDot's number without being larger, or is
    /// a larger multiple of it; NextCheck pairs neighbours by the same test.
    /// </summary>
    bool isNext(Dot nDot)
    {
        for (int i = 0; i < CheckArrow.GetLength(0); i++)
        {
            int nextIndexX = (int)nDot.mPos.x + CheckArrow[i, 0];
            int nextIndexY = (int)nDot.mPos.y + CheckArrow[i, 1];
            if (nextIndexX >= 0 && nextIndexX < cellSizeX && nextIndexY >= 0 && nextIndexY < cellSizeY)
            {
                if (dots[nextIndexX][nextIndexY] != null)
                {
                    if((dots[nextIndexX][nextIndexY].number <= nDot.number && nDot.number % dots[nextIndexX][nextIndexY].number == 0) ||
                        dots[nextIndexX][nextIndexY].number > nDot.number && dots[nextIndexX][nextIndexY].number % nDot.number == 0)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    
    /// <summary>
    /// Runs one round of merges for every dot in calDots. Neighbours are sorted first: divideDot
    /// holds those whose number divides the dot's without being larger, and multiDot holds larger
    /// multiples. Divisors are pulled into the dot, the dot is then pushed into each multiple, and
    /// the dots whose numbers changed form the next round.
    /// </summary>
    void NextCheck()
    {
        // Cancels any still-pending NextCheck before this round runs.
        CancelInvoke("NextCheck");

        bool isPlaySound = false;
        List<Dot> nextDots = new List<Dot>();
        for (int j = 0; j < calDots.Count; j++)
        {
            Dot calDot = calDots[j];

            
            List<Dot> divideDot = new List<Dot>();
            List<Dot> multiDot = new List<Dot>();
            for (int i = 0; i < CheckArrow.GetLength(0); i++)
            {
                int nextIndexX = (int)calDot.mPos.x + CheckArrow[i, 0];
                int nextIndexY = (int)calDot.mPos.y + CheckArrow[i, 1];
                if (nextIndexX >= 0 && nextIndexX < cellSizeX && nextIndexY >= 0 && nextIndexY < cellSizeY)
                {
                    if(dots[nextIndexX][nextIndexY] != null)
                    {
                        // Example: a dot 12 with neighbours 3, 12, 24 and 5 puts 3 and 12 in
                        // divideDot and 24 in multiDot, and ignores 5. Sorting uses the number as
                        // it was before any DivideNumber call in this round.
                        if(dots[nextIndexX][nextIndexY].number <= calDot.number && calDot.number % dots[nextIndexX][nextIndexY].number == 0)
                        {
                            divideDot.Add(dots[nextIndexX][nextIndexY]);
                        }
                        else if (dots[nextIndexX][nextIndexY].number > calDot.number && dots[nextIndexX][nextIndexY].number % calDot.number == 0)
                        {
                            multiDot.Add(dots[nextIndexX][nextIndexY]);
                        }
                    }
                }
            }

            
            // Each divisor leaves the grid, is moved onto the dot, and passes its number to
            // calDot.DivideNumber.
            for (int i = 0; i < divideDot.Count; i++)
            {
                int tempX = (int)divideDot[i].mPos.x;
                int tempY = (int)divideDot[i].mPos.y;
                dots[tempX][tempY] = null;                                                      
                divideDot[i].UpdatePos(0.0f, (calDot.transform as RectTransform));
                calDot.DivideNumber(divideDot[i].number);
                isPlaySound = true;
            }

            
            // With no multiples, the dot is removed and faded out when its number equals
            // divideNum; otherwise it is checked again next round unless divideNum is -1.
            if (multiDot.Count <= 0)                 
            {
                if (calDot.number == calDot.divideNum)
                {
                    
                    int xTemp = (int)calDot.mPos.x;
                    int yTemp = (int)calDot.mPos.y;
                    dots[xTemp][yTemp] = null;

                    calDot.PlayFadeOut();
                }
                else if (calDot.divideNum != -1)
                {
                    
                    nextDots.Add(calDot);
                }
            }
            else
            {
                
                // The dot itself goes to the first multiple, and a copy with the same number is
                // spawned at its position for each further multiple, so every multiple receives
                // one dot. Each multiple then joins the next round once, even when several dots
                // reached it.
                for (int i = 0; i < multiDot.Count; i++)
                {
                    Dot divideDotTemp = null;
                    if (i == 0)
                    {
                        divideDotTemp = calDot;
                    }
                    else
                    {
                        divideDotTemp = NewDot(
                            Dot.Mode.NUMBER,
                            dotsParent,
                            (int)calDot.mPos.x, (int)calDot.mPos.y,
                            (calDot.transform as RectTransform).anchoredPosition,
                            calDot.number);
                    }

                    int xTemp = (int)divideDotTemp.mPos.x;
                    int yTemp = (int)divideDotTemp.mPos.y;
                    dots[xTemp][yTemp] = null;
                    multiDot[i].DivideNumber(divideDotTemp.number);
                    divideDotTemp.UpdatePos(0.0f, (multiDot[i].transform as RectTransform));

                    isPlaySound = true;
                }

                for (int i = 0; i < multiDot.Count; i++)
                {
                    if (!nextDots.Contains(multiDot[i]))
                    {
                        nextDots.Add(multiDot[i]);
                    }
                }
            }
        }

        if (isPlaySound)
        {
            AudioSystem.playEffect("pageflip");
        }

        
        // Chain over: input reopens after 0.6 seconds and CheckEnd runs after 0.7.
        if (nextDots.Count <= 0)
        {
            
            holdTouchTim = 0.6f;
            calDots.Clear();
            Invoke("CheckEnd", 0.7f);
            
            // Calls DelayInterstitial when targetScore + 1 is a multiple of gameAdDivisor; a divisor
            // of zero would throw here.
            if ((UIManager.selfInstance.gamePanel.targetScore + 1) % UIManager.selfInstance.VAinstance.gameAdDivisor == 0)
            {
                UIManager.selfInstance.gamePanel.DelayInterstitial(0.1f);
            }
        }
        else
        {
            // The changed dots become the next round, 0.7 seconds later.
            calDots = nextDots;
            Invoke("NextCheck", 0.7f);
        }
    }

    
    void CheckEnd()
    {
        CancelInvoke("CheckEnd");

        
        // Tutorial: each finished step advances guideStep. After step 5 the hand is hidden,
        // progress is saved and GuideFinish follows; otherwise the next step is built after 0.64
        // seconds.
        if (isGuide)
        {
            GameUser.Instance.guideStep++;
            if (GameUser.Instance.guideStep >= 6)
            {
                needGuideHand = false;
                isGuide = false;
                UIManager.selfInstance.gamePanel.UpdateGuideHand(false, Vector2.zero);
                GameUser.Save();
                Invoke("GuideFinish", 0.64f);
            }
            else
            {
                Invoke("GuideFill", 0.64f);
            }
        }
        else
        {
            // Scans every cell: isFillEnd stays true only if no cell is empty, and isEmptyEnd only
            // if no cell is occupied.
            isFillEnd = true;
            isEmptyEnd = true;
            for (int i = 0; i < cellSizeX; i++)
            {
                for (int j = 0; j < cellSizeY; j++)
                {
                    if (dots[i][j] == null)
                    {
                        isFillEnd = false;
                    }
                    else
                    {
                        isEmptyEnd = false;
                    }
                }
            }

            if (isFillEnd || isEmptyEnd)
            {
                holdTouchTim = float.MaxValue;
                
                // Plays the tip animation along a snake path: left to right on row 0, right to
                // left on row 1, and so on. With 3 columns the delay steps are 0, 1, 2 on row 0
                // and 3, 4, 5 on row 1 from column 2 back to 0; grid dots animate as well only
                // when the board is full.
                int delayStep = 0;
                int hFlag = 1;
                int xTemp = 0;
                for (int i = 0; i < cellSizeY; i++)
                {
                    while (xTemp >= 0 && xTemp < cellSizeX)
                    {
                        baseDots[xTemp * cellSizeY + i].PlayTipScale(delayStep * 0.03f);
                        if (isFillEnd)
                        {
                            dots[xTemp][i].PlayTipScale(delayStep * 0.03f);
                        }
                        delayStep++;
                        xTemp = xTemp + hFlag;
                    }
                    hFlag = -hFlag;
                    xTemp = (hFlag > 0 ? 0 : cellSizeX - 1);
                }

                

                // GameFinish waits for all cellSizeX * cellSizeY steps at 0.04 seconds each, plus
                // 0.36.
                Invoke("GameFinish", delayStep * 0.04f + 0.36f);
            }
            else
            {
                // One extra dot is added when targetScore leaves remainder 2 on division by 3.
                if (UIManager.selfInstance.gamePanel.targetScore % 3 == 2)
                {
                    AddPlayerDots(1);
                }
            }
        }
    }
    #endregion
    
    /// <summary>
    /// Entry point registered with TouchBase. Touches are dropped while input is locked or the
    /// round is not running, so only the RUN case below does anything; any touch type other than
    /// down and move counts as a release.
    /// </summary>
    public void OnTouched(int index, TouchBase.TouchBaseType touchType, Vector3 touchPos)
    {
        if (holdTouchTim > 0.0f || status != PLAYSTATUS.RUN)
        {
            return;
        }

        Vector2 pos = Vector2.zero;
        // Converts the screen point into this grid's local space using the canvas camera, the
        // space every touch handler starts from.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(transform as RectTransform, touchPos, UIManager.selfInstance.canvas.worldCamera, out pos);
        switch (status)
        {
            case PLAYSTATUS.NONE:
                break;

            case PLAYSTATUS.RUN:
                if (touchType == TouchBase.TouchBaseType.TouchDown)
                {
                    StartTouch(pos);
                }
                else if (touchType == TouchBase.TouchBaseType.TouchMove)
                {
                    HoldTouch(pos);
                }
                else
                {
                    EndTouch(pos);
                }
                break;

            case PLAYSTATUS.STOP:
                break;
        }
    }

    /// <summary>
    /// Counts down the input lock, forwards delta times to TouchBase and the subscribed callbacks,
    /// and animates the tutorial hand.
    /// </summary>
    private void Update()
    {
        float delTimer = Time.deltaTime;
        float unScaleDelTimer = Time.unscaledDeltaTime;
        if (holdTouchTim > 0.0f)
        {
            holdTouchTim -= delTimer;
            if(holdTouchTim <= 0.0f)
            {
                holdTouchTim = 0.0f;
            }
        }

        touchBase.InvokeUpdate(delTimer);
        if (onInvokeScaleUpdate != null)
        {
            onInvokeScaleUpdate.Invoke(delTimer);
        }
        if (onInvokeUnscaleUpdate != null)
        {
            onInvokeUnscaleUpdate.Invoke(unScaleDelTimer);
        }

        if (isGuide)
        {
            // The hand needs at least two path points and moves from the wait dot, shifted into
            // grid space, to the target cell. guideMvTime is clamped to 1 for one frame so the
            // hand rests on the target, then wraps to 0; at 0.8 per second each sweep takes 1.25
            // seconds.
            if (needGuideHand && guideDot.Count >= 2)
            {
                guideMvTime = guideMvTime >= 1.0f ? 1.0f : guideMvTime;
                Vector2 startPos = (guideDot[0].transform as RectTransform).anchoredPosition;
                startPos.y -= waitsParent.sizeDelta.y * 0.5f + GetComponent<RectTransform>().sizeDelta.y * 0.5f;
                Vector2 endPos = (guideDot[guideDot.Count - 1].transform as RectTransform).anchoredPosition;
                UIManager.selfInstance.gamePanel.UpdateGuideHand(true, Vector2.Lerp(startPos, endPos, guideMvTime));

                guideMvTime = guideMvTime >= 1.0f ? 0.0f : guideMvTime;
                guideMvTime += delTimer * 0.8f;
            }
            else
            {
                UIManager.selfInstance.gamePanel.UpdateGuideHand(false, Vector2.zero);
            }
        }
    }
}
