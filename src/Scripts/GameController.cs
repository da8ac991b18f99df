/*
 * Runs one round of a shape-search puzzle: a 12×12 grid of random shape sprites, a panel of shape
 * sequences hidden in that grid, and a countdown. Start builds the layout in a fixed order: GetPos
 * computes the cell centres and cell width, InstShapes fills the grid, RndVals reads runs of cells
 * into searchLst, and InstSearchShapes draws them in the panel. searchLst, searchShapeLst and bLst
 * share one index per entry. During play, Update follows the drag, DetectLetters turns it into a
 * shape string, and CheckResult matches that string on release. Winning, the timer running out,
 * and the ad, retry and hint buttons lead to the end-of-round canvases or a scene reload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

[System.Serializable]
public class INDEX
{
    /// <summary>
    /// Grid coordinates: i is the row (row 0 is the top one on screen) and j is the column.
    /// </summary>
    public int i, j;
    public INDEX(int _i, int _j)
    {
        i = _i;
        j = _j;
    }
}

[System.Serializable]
public class RINDEX
{
    /// <summary>
    /// Prefab indices of the run's shapes joined by underscores, such as "3_0_5", which is the same
    /// format DetectLetters builds while dragging.
    /// </summary>
    public string rStr;
    public List<INDEX> iLst = new List<INDEX>();
    public RINDEX(string _rStr, List<INDEX> _iLst)
    {
        rStr = _rStr;
        iLst = _iLst;
    }
}

[System.Serializable]
public class S_SHAPES
{
    /// <summary>
    /// Panel sprites shown for one search entry, in the same order as its shape string.
    /// </summary>
    public List<GameObject> sLst;
    public S_SHAPES(List<GameObject> _SLst)
    {
        sLst = _SLst;
    }
}

[RequireComponent(typeof(LineRenderer))]
public class GameController : MonoBehaviour {

	public GameObject bgPrefab, letterPrefab, circlePrefab, horSqPrefab, letterSearchPrefab;
	public List<GameObject> shapePrefabLst;
    public List<GameObject> slideShapeLst;
    public GameObject borderPrefab;
    public Text txtSlide;
    public Text txtTimer;
    public GameObject canvasSuccess, canvasBonusTime, canvasGameOver, canvasGuide;
    public Text txtSuccLevel;
    private bool gameEnded = false;
    private LineRenderer lineRenderer;
    private bool isMouseMoving, touchAllowed = true;
    /// <summary>
    /// World-space centre of every grid cell, filled by GetPos and indexed [row, column].
    /// </summary>
    private Vector2 [,] gPosArr;
    private GameObject[,] searchArr;
    /// <summary>
    /// Grid sprites; each object's name is the prefab index it was made from, and that name is what
    /// search strings are built from.
    /// </summary>
    private GameObject[,] shapeArr;
    /// <summary>
    /// Target runs for this round; bLst and searchShapeLst use the same indices.
    /// </summary>
    private List<RINDEX> searchLst;
    private List<S_SHAPES> searchShapeLst;
    /// <summary>
    /// gDesignWidth is one grid cell's width in screen pixels and gSearchDW is one panel sprite's
    /// width; hit tests, drag lengths and sprite scaling all use these pixel values.
    /// </summary>
    private float gDesignWidth = 1f, gSearchDW = 1f;
    private int numRow = 12, numCol = 12;
    private string currStr = string.Empty;
    private INDEX initialIndex = new INDEX(-1, -1);
    private List<INDEX> letterIndexLst = new List<INDEX>();
    private int colorIndex = 0;
    private int dir = -1;
    /// <summary>
    /// Round length in seconds; 270 shows as "4:30".
    /// </summary>
    private int totalTime = 270;
    /// <summary>
    /// Found flags, one per searchLst entry, set by CheckResult.
    /// </summary>
    private List<bool> bLst = new List<bool>();
    /// <summary>
    /// max_search_row panel rows with two entries each, so at most 8 targets.
    /// </summary>
    private int max_search_col = 5, max_search_row = 4;
    private bool hintAllowed = true;
    private Vector2 mouseDownPos = default(Vector2), mouseCurrPos = default(Vector2);
    string [] alphabet = { "a", "b", "c", "d", "e", "f", "g", "h", "i", "j", "k", "l", "m", "n", "o", "p", "q", "r", "s", "t", "u", "v", "w", "x", "y", "z" };
    public static GameController Inst;

	void Awake ()
	{
        Application.targetFrameRate = 60;
        // Half the screen height divided by 100 makes one world unit equal 100 screen pixels; a
        // 1334-pixel-tall screen gives a size of 6.67.
        Camera.main.orthographicSize = Screen.height / 2f / 100f;
        // Keeps the first instance in Inst and destroys any later one.
        if (Inst == null)
        {
            Inst = this;
        }
        else if (Inst != this)
        {
            Destroy(gameObject);
        }
	}

	// Use this for initialization
	void Start () {
        lineRenderer = gameObject.GetComponent<LineRenderer>();
        lineRenderer.sortingOrder = 50;
        // Half a world unit at a 750-pixel-wide screen, scaled in proportion to other widths.
        lineRenderer.startWidth = 0.5f * Screen.width / 750f;
        lineRenderer.endWidth = 0.5f * Screen.width / 750f;
        ResetDraw();
        // getpos
        gPosArr = GetPos(numRow, numCol, ref gDesignWidth);
        // Screen centre moved down C_SLIDE cells, which is also the grid's vertical centre as
        // GetPos lays it out, so the background sits behind the grid.
        Vector2 pos = Camera.main.ScreenToWorldPoint(new Vector2(Screen.width / 2f, (Screen.height / 2f - Common.C_SLIDE * gDesignWidth)));
        // instBG
        InstGO(bgPrefab, pos, 0.97f * Screen.width, 0);
        // instShape
        shapeArr = InstShapes();
        // searchLst;
        searchLst = RndVals(max_search_row);
        // Shuffles the entries so the panel order does not follow the row-by-row length order
        // RndVals produces.
        MessALst(searchLst);
        Debug.Log(searchLst.Count);
        for (int i=0;i<searchLst.Count;i++)
        {
            string s = searchLst[i].rStr + " : ";
            for (int j=0;j<searchLst[i].iLst.Count;j++)
            {
                s += "(" + searchLst[i].iLst[j].i.ToString() + "," + searchLst[i].iLst[j].j.ToString() + ") - ";
            }
            Debug.Log(s);
        }
        // One flag per entry; RndVals can return fewer than eight entries, so this follows
        // searchLst.Count.
        for (int i=0;i<searchLst.Count;i++)
        {
            bLst.Add(false);
        }
        // Reads searchLst, so it must run after RndVals and MessALst.
        searchShapeLst = InstSearchShapes(max_search_row, 4);
        UpdateText(txtSlide, string.Empty);
        ChangeSecFormat(totalTime);
        int numPlay = Common.GetInt(Common.FIRST_PLAY);
        // On the first play, the guide is shown and the timer waits until GotItOnClick starts it;
        // on later plays the timer starts at once.
        if (numPlay == 0)
        {
            canvasGuide.SetActive(true);
            Common.SetInt(Common.FIRST_PLAY, numPlay + 1);
        }
        else
        {
            StartCoroutine(CountDown(1f));
        }
        Common.CreateAds();
	}

    /// <summary>
    /// Swaps random pairs ceil(0.75 × Count) times, for example 6 swaps for 8 entries; a pair can
    /// pick the same index, and then that swap changes nothing.
    /// </summary>
    private void MessALst(List<RINDEX> lst)
    {
        for (int i = 0; i< 0.75f*lst.Count; i++)
        {
            int i0 = RndInt(0, lst.Count);
            int i1 = RndInt(0, lst.Count);
            RINDEX iT = lst[i0];
            lst[i0] = lst[i1];
            lst[i1] = iT;
        }
    }

    private void MessALst(List<string> lst)
    {
        for (int i = 0; i < 0.75f * lst.Count; i++)
        {
            int i0 = RndInt(0, lst.Count);
            int i1 = RndInt(0, lst.Count);
            string iT = lst[i0];
            lst[i0] = lst[i1];
            lst[i1] = iT;
        }
    }

    /// <summary>
    /// Ticks once per waitTime seconds until the time reaches zero or the round ends; at zero it
    /// blocks input and opens the bonus-time canvas 0.1 s later.
    /// </summary>
    IEnumerator CountDown(float waitTime)
    {
        while (totalTime > 0 && !gameEnded)
        {
            yield return new WaitForSeconds(waitTime);
            totalTime--;
            ChangeSecFormat(totalTime);
            if (totalTime <= 0)
            {
                touchAllowed = false;
                if (!gameEnded)
                {
                    StartCoroutine(BonusTime(0.1f));
                }
            }
        }
    }

    /// <summary>
    /// Formats seconds as minutes and zero-padded seconds: 65 gives "1:05" and 270 gives "4:30".
    /// </summary>
    private void ChangeSecFormat(int _total)
    {
        int minutes = _total / 60;
        int seconds = _total % 60;
        string s = minutes.ToString() +":";
        if (seconds >= 10)
        {
            s += seconds.ToString();
        }
        else
        {
            s = s + "0" + seconds.ToString();
        }
        UpdateText(txtTimer, s);
    }

    GameObject[,] InstShapes()
    {
        GameObject[,] shapeArr = new GameObject[numRow, numCol];
        for (int i =0; i < numRow; i++)
        {
            for (int j=0;j<numCol;j++)
            {
                // RndInt excludes its upper bound, so index is always a valid prefab index;
                // storing it as the name lets strings be mapped back to prefabs with int.Parse.
                int index = RndInt(0, shapePrefabLst.Count);
                shapeArr[i, j] = InstGO(shapePrefabLst[index], gPosArr[i, j], gDesignWidth, index.ToString(), Common.SHAPE_ORDER);
            }
        }
        return shapeArr;
    }

    /// <summary>
    /// Lays out the panel between the grid's top edge and a top margin, in screen pixels, with row
    /// bands of equal height and two entries per band centred at 25% and 75% of the screen width.
    /// </summary>
    List<S_SHAPES> InstSearchShapes(int row, int maxRow = 4)
    {
        List<S_SHAPES> lst = new List<S_SHAPES>();
        // Leaves 100 pixels at the top, scaled from a 1334-pixel-tall screen.
        float height = Screen.height - 100f*(Screen.height/1334f);
        // Row 0 is the top row, so its centre plus half a cell gives the grid's top edge in
        // pixels.
        float y0 = Camera.main.WorldToScreenPoint(gPosArr[0,0]).y + gDesignWidth / 2f;
        float marginYRate = 0.04f;
        float marginX = 0.1f * Screen.width;
        float width = Screen.width - marginX;
        float distance = height - y0;
        float marginY = marginYRate * distance;
        // Panel sprites are 1/15 of 90% of the screen width; on a 750-pixel-wide screen that is
        // 675 / 15 = 45 pixels.
        float dw = width / 15f;
        gSearchDW = dw;

        float distanceDY = (distance - marginY) / row;
        // Starts half a band above the first centre, because the loop subtracts one band before
        // placing each row.
        float py = height - marginY / 2f + distanceDY / 2f;
        int index = -1;
        for (int i =0; i < row; i++)
        {
            py -= distanceDY;
            // first
            float px = 0.25f * Screen.width;
            ShowShapeInit(lst, ref index, px, py, dw);
            px = 0.75f * Screen.width;
            ShowShapeInit(lst, ref index, px, py, dw);
        }
        return lst;
    }

    /// <summary>
    /// Uses _index as the shared counter across calls; once it passes the end of searchLst, nothing
    /// more is made, which covers rounds where RndVals found fewer entries.
    /// </summary>
    void ShowShapeInit(List<S_SHAPES> _myLst, ref int _index, float x, float y, float w)
    {
        _index += 1;
        if (_index < searchLst.Count)
        {
            string[] strArr = searchLst[_index].rStr.Split('_');
            // Moves x left so that, after InstShowShape adds w before each sprite, the run is
            // centred on the original x: for 3 shapes, w = 45 and x = 187.5, x becomes 97.5 and
            // the sprites sit at 142.5, 187.5 and 232.5.
            x -= strArr.Length / 2f * w;
            x -= w / 2f;
            List<GameObject> _inst = InstShowShape(_index, x, y, w, strArr);
            S_SHAPES _sShape = new S_SHAPES(_inst);
            _myLst.Add(_sShape);
        }
    }

    List<GameObject> InstShowShape(int i, float x, float y, float w, string[] _strArr)
    {
        List<GameObject> lst = new List<GameObject>();
        for (int j = 0; j < _strArr.Length; j++)
        {
            x += w;
            Vector2 pos = Camera.main.ScreenToWorldPoint(new Vector2(x, y));
            int value = int.Parse(_strArr[j]);
            // Half the grid sorting order keeps panel sprites below borders drawn at SHAPE_ORDER +
            // 1.
            GameObject _go = InstGO(shapePrefabLst[value], pos, w, Common.SHAPE_ORDER/2);
            lst.Add(_go);
        }
        return lst;
    }

    /// <summary>
    /// Picks one of eight directions at random and a start cell chosen so every cell of the run
    /// stays inside the grid; for example, direction 0 with length 3 and start (5,2) gives (5,2),
    /// (5,3), (5,4).
    /// </summary>
    private List<INDEX> MakeIndexLst(int length)
    {
        List<INDEX> lst = new List<INDEX>();
        int ran = RndInt(0, 8);
        // Rightward along a row.
        if (ran == 0)
        {
            int i = RndInt(0, numRow);
            int j = RndInt(0, numCol - length);
            lst.Add(new INDEX(i, j));
            for (int y = 0; y < length - 1; y++)
            {
                j++;
                lst.Add(new INDEX(i, j));
            }
        }
        else if (ran == 2)
        {
            int i = RndInt(0, numRow);
            int j = RndInt(length - 1, numCol);
            lst.Add(new INDEX(i, j));
            for (int y = 0; y < length - 1; y++)
            {
                j--;
                lst.Add(new INDEX(i, j));
            }
        }
        else if (ran == 1)
        {
            int i = RndInt(0, numRow - length);
            int j = RndInt(0, numCol);
            lst.Add(new INDEX(i, j));
            for (int y = 0; y < length - 1; y++)
            {
                i++;
                lst.Add(new INDEX(i, j));
            }
        }
        else if (ran == 3)
        {
            int i = RndInt(length - 1, numRow);
            int j = RndInt(0, numCol);
            lst.Add(new INDEX(i, j));
            for (int y = 0; y < length - 1; y++)
            {
                i--;
                lst.Add(new INDEX(i, j));
            }
        }
        // Diagonals
        else if (ran == 4)
        {
            int i = RndInt(length - 1, numRow);
            int j = RndInt(0, numCol - length);
            lst.Add(new INDEX(i, j));
            for (int y = 0; y < length - 1; y++)
            {
                i--;
                j++;
                lst.Add(new INDEX(i, j));
            }
        }
        else if (ran == 5)
        {
            int i = RndInt(0, numRow - length);
            int j = RndInt(0, numCol - length);
            lst.Add(new INDEX(i, j));
            for (int y = 0; y < length - 1; y++)
            {
                i++;
                j++;
                lst.Add(new INDEX(i, j));
            }
        }
        else if (ran == 6)
        {
            int i = RndInt(0, numRow - length);
            int j = RndInt(length - 1, numCol);
            lst.Add(new INDEX(i, j));
            for (int y = 0; y < length - 1; y++)
            {
                i++;
                j--;
                lst.Add(new INDEX(i, j));
            }
        }
        else if (ran == 7)
        {
            int i = RndInt(length - 1, numRow);
            int j = RndInt(length - 1, numCol);
            lst.Add(new INDEX(i, j));
            for (int y = 0; y < length - 1; y++)
            {
                i--;
                j--;
                lst.Add(new INDEX(i, j));
            }
        }
        return lst;
    }

    /// <summary>
    /// Compares cell by cell over lst0's length and expects lst1 to be at least as long; RndVals
    /// only compares runs made with the same length.
    /// </summary>
    private bool IsSameLst(List<INDEX> lst0, List<INDEX> lst1)
    {
        bool _same = true;
        for (int i = 0; i < lst0.Count; i++)
        {
            if (lst0[i].i != lst1[i].i || lst0[i].j != lst1[i].j)
            {
                _same = false;
                break;
            }
        }
        return _same;
    }
    
    /// <summary>
    /// Builds two runs per panel row, with run lengths set by the saved success count, and rejects
    /// a run if it repeats a cell sequence in its row or a shape string already chosen in any row.
    /// </summary>
    private List<RINDEX> RndVals(int maxRow)
    {
        List<string> resultLst = new List<string>();
        List<RINDEX> result = new List<RINDEX>();
        int Progress = Common.GetInt(Common.NUM_SUCCESS);
        for (int i = 0; i < maxRow; i++)
        {
            int itemLength = 3 + i;
            // With maxRow 4 the lengths per row are: count 0 gives 3,3,3,3; count 1 gives 3,3,3,4;
            // count 2 gives 3,3,4,4; count 3 gives 3,3,4,5; higher counts give 3,4,5,6.
            if (Progress == 0)
            {
                itemLength = 3;
            }
            else if (Progress == 1)
            {
                if (i < maxRow - 1)
                {
                    itemLength = 3;
                }
                else
                {
                    itemLength = 4;
                }
            }
            else if (Progress == 2)
            {
                if (i < maxRow / 2f)
                {
                    itemLength = 3;
                }
                else
                {
                    itemLength = 4;
                }
            }
            else if (Progress == 3)
            {
                if (i < maxRow / 2f)
                {
                    itemLength = 3;
                }
                else if (i == maxRow / 2f)
                {
                    itemLength = 4;
                }
                else
                {
                    itemLength = 5;
                }
            }
            else
            {
                itemLength = 3 + i;
            }
            int numberOfValue = 2; // each row
            int j = 0;
            List<List<INDEX>> resultListIdx = new List<List<INDEX>>();
            int countSameIndex = 0;
            while (j < numberOfValue)
            {
                List<INDEX> indexLst = MakeIndexLst(itemLength);
                bool isSame = false;
                for (int k = 0; k < resultListIdx.Count; k++)
                {
                    if (IsSameLst(resultListIdx[k], indexLst))
                    {
                        isSame = true;
                        break;
                    }
                }
                if (!isSame)
                {
                    string s = string.Empty;
                    for (int k = 0; k < indexLst.Count; k++)
                    {
                        s += shapeArr[indexLst[k].i, indexLst[k].j].name;
                        if (k < indexLst.Count - 1)
                        {
                            s += "_";
                        }
                    }
                    // Matching in CheckResult is done by string, so two entries with the same
                    // shapes could not be told apart; repeats are rejected.
                    if (!IsSameStrInLst(s, resultLst))
                    {
                        resultLst.Add(s);
                        resultListIdx.Add(indexLst);
                        result.Add(new RINDEX(s, indexLst));
                        j++;
                    }
                    else
                    {
                        countSameIndex++;
                    }
                }
                else
                {
                    countSameIndex++;
                }

                // Rejections add up within a row, and after more than 4 the row stops, so it can
                // add fewer than two entries.
                if (countSameIndex > numberOfValue * numberOfValue)
                {
                    Debug.Log("Cannot find a solution !");
                    break;
                }
            }
        }
        return result;
    }

    private bool IsSameStrInLst(string s, List<string> lst)
    {
        bool found = false;
        for (int i=0;i<lst.Count;i++)
        {
            if (s == lst[i])
            {
                found = true;
                break;
            }
        }
        return found;
    }

	// Update is called once per frame
	void Update () {
	    if (touchAllowed && !gameEnded)
        {
            // A press counts only when it lands inside a grid cell; that cell becomes the anchor
            // for the whole drag.
            if (Input.GetMouseButtonDown(0))
            {
                int tx = 0, ty = 0;
                if (IsTouchValid(Input.mousePosition, ref tx, ref ty))
                {
                    isMouseMoving = true;
                    initialIndex.i = tx;
                    initialIndex.j = ty;
                    mouseDownPos = gPosArr[tx, ty];
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                isMouseMoving = false;
                // A release with no collected cells, such as a drag shorter than one cell, is not
                // checked.
                if (letterIndexLst.Count > 0)
                {
                    CheckResult();
                }
                ResetDraw();
            }
            // Runs in the same frame as the press, so the line and letters start at once.
            if (isMouseMoving)
            {
                mouseCurrPos = ScrToWorldSpace(Input.mousePosition);
                DrawLineRenderer();
            }
        }
	}

    // blur
    void BlurShapes(int i)
    {
        // Fades this entry's panel sprites to 30% opacity to mark it as found.
        for (int j=0;j<searchShapeLst[i].sLst.Count;j++)
        {
            Color c = searchShapeLst[i].sLst[j].GetComponent<SpriteRenderer>().color;
            c.a = 0.3f;
            searchShapeLst[i].sLst[j].GetComponent<SpriteRenderer>().color = c;
        }
    }

    // squares
    void Squares(int i)
    {
        // Draws a border over each grid cell of the entry's stored run and over each of its panel
        // sprites, one sorting order above the shapes.
        for (int j = 0; j <searchLst[i].iLst.Count; j++)
        {
            int x = searchLst[i].iLst[j].i;
            int y = searchLst[i].iLst[j].j;
            InstGO(borderPrefab, gPosArr[x, y], gDesignWidth, Common.SHAPE_ORDER + 1);
        }
        for (int j=0;j<searchShapeLst[i].sLst.Count;j++)
        {
            Vector2 _pos = searchShapeLst[i].sLst[j].transform.position;
            InstGO(borderPrefab, _pos, gSearchDW, Common.SHAPE_ORDER + 1);
        }
    }

    // CheckResult
    void CheckResult()
    {
        // Input stays off while the result is handled; it is turned back on below unless every
        // entry has been found.
        touchAllowed = false;
        bool found = false;
        for (int i=0;i<searchLst.Count;i++)
        {
            // Takes the first unfound entry whose shape string equals the drag; the cells
            // themselves are not compared, so the same shapes dragged anywhere in the grid also
            // count.
            if (searchLst[i].rStr == currStr && !bLst[i])
            {
                bLst[i] = true;
                found = true;
                BlurShapes(i);
                // Instanticiate
                Squares(i);
                Debug.Log("Found.");
                break;
            }
        }
        // Check Game Over
        bool _gameOver = true;
        for (int i=0;i<bLst.Count;i++)
        {
            if (!bLst[i])
            {
                _gameOver = false;
                break;
            }
        }
        if (_gameOver)
        {
            touchAllowed = false;
            gameEnded = true;
            Debug.Log("Done !!!");
            StartCoroutine(GameSuccess(0.2f));
        }
        else
        {
            if (found)
                Common.RightSound();
            else
                Common.FalseSound();
            touchAllowed = true;
        }
        // Moves to the next colour in Common.colors after every check, whether or not it matched.
        colorIndex += 1;
        UpdateText(txtSlide, string.Empty);
        currStr = string.Empty;
    }

    void InstMark(GameObject _go, Vector2 pos, float width, float height, Vector2 firstPos, Vector2 lastPos, int zOrder, float angle = 0f)
    {
        GameObject instGO = Instantiate(_go, pos, Quaternion.identity);
        // Scales the sprite separately on each axis so it measures width by height; the circles
        // below use the same scaling as InstGO, at STD_SC cells.
        float sx = width / instGO.GetComponent<SpriteRenderer>().sprite.rect.width;
        float sy = height / instGO.GetComponent<SpriteRenderer>().sprite.rect.height;
        instGO.transform.localScale = new Vector2(sx, sy);
        // Adding colorIndex to the sorting order draws later marks above earlier ones.
        instGO.GetComponent<SpriteRenderer>().sortingOrder = zOrder + colorIndex;
        instGO.GetComponent<SpriteRenderer>().color = Common.colors[colorIndex % Common.colors.Length];
        // first
        GameObject firstCircle = Instantiate(circlePrefab, firstPos, Quaternion.identity);
        GameObject lastCircle = Instantiate(circlePrefab, lastPos, Quaternion.identity);
        float scale = Common.STD_SC * gDesignWidth / firstCircle.GetComponent<SpriteRenderer>().sprite.rect.width;
        firstCircle.transform.localScale = new Vector2(scale, scale);
        lastCircle.transform.localScale = new Vector2(scale, scale);
        firstCircle.GetComponent<SpriteRenderer>().sortingOrder = zOrder + colorIndex;
        firstCircle.GetComponent<SpriteRenderer>().color = Common.colors[colorIndex % Common.colors.Length];
        lastCircle.GetComponent<SpriteRenderer>().sortingOrder = zOrder + colorIndex;
        lastCircle.GetComponent<SpriteRenderer>().color = Common.colors[colorIndex % Common.colors.Length];
        // A zero duration applies the rotation at once.
        instGO.transform.DOLocalRotate(new Vector3(0f, 0f, angle), 0f);
    }

	/// <summary>
	/// Checks every cell in turn for a square one cell wide, in screen pixels, around its centre,
	/// and returns the first hit; when nothing is hit it returns false and leaves _i and _j
	/// unchanged.
	/// </summary>
	bool IsTouchValid(Vector2 pos, ref int _i, ref int _j)
	{
		bool valid = false;
		for (int i =0;i<numRow;i++)
		{
			for (int j=0;j<numCol;j++)
			{
				Vector2 _pos = Camera.main.WorldToScreenPoint(gPosArr[i,j]);
				if (new Rect(_pos.x - gDesignWidth / 2f, _pos.y - gDesignWidth / 2f, gDesignWidth, gDesignWidth).Contains(pos))
				{
					valid = true;
					_i = i;
					_j = j;
					break;
				}
			}
			if (valid)
			{
				break;
			}
		}
		return valid;
	}
    
	Vector2 ScrToWorldSpace(Vector2 pos)
	{
		return Camera.main.ScreenToWorldPoint(pos);
	}
    
	void DrawLineRenderer()
	{
		// Draws a straight line from the anchor cell's centre to the pointer, then rebuilds the
		// collected cells from scratch on every frame of the drag.
		lineRenderer.positionCount = 2;
		lineRenderer.SetPosition(0, mouseDownPos);
		lineRenderer.SetPosition(1, mouseCurrPos);
		lineRenderer.startColor = Common.colors[0];
		lineRenderer.endColor = Common.colors[0];
        // letters
        letterIndexLst.Clear();
        DetectLetters();
	}
    // letters
    private void DetectLetters()
    {
        Vector2 firstPos = Camera.main.WorldToScreenPoint(mouseDownPos);
        Vector2 lastPos = Camera.main.WorldToScreenPoint(mouseCurrPos);
        float distance = Vector2.Distance(firstPos, lastPos);
        if (distance > gDesignWidth)
        {
            float dx = lastPos.x - firstPos.x;
            float dy = lastPos.y - firstPos.y;
            int dir = 0;
            int ii = initialIndex.i;
            int ij = initialIndex.j;
            
            // The drag counts as diagonal when |dy| and |dx| differ by less than half a cell.
            float minD = Mathf.Abs(dy) - Mathf.Abs(dx);
            if (Mathf.Abs(minD) < gDesignWidth / 2f)
            {
                // Diagonal steps are the drag length over one cell's diagonal, rounded down: with
                // 60-pixel cells and a drag of (130, 130), 183.8 / 84.85 gives 2 steps, so 3
                // cells.
                int i = (int)(distance / (gDesignWidth * 1.4142f));
                // Screen y grows upward while row indices grow downward, so dy > 0 moves to a
                // smaller row index.
                if (dx > 0 && dy > 0)
                {
                    dir = 4;
                    currStr = shapeArr[ii, ij].name;
                    letterIndexLst.Add(new INDEX(ii, ij));
                    for (int k = 0; k < i; k++)
                    {
                        ii -= 1;
                        ij += 1;
                        ResultStr(ref currStr, ii, ij);
                    }
                }
                else if (dx < 0 && dy > 0)
                {
                    dir = 5;
                    currStr = shapeArr[ii, ij].name;
                    letterIndexLst.Add(new INDEX(ii, ij));
                    for (int k = 0; k < i; k++)
                    {
                        ii -= 1;
                        ij -= 1;
                        ResultStr(ref currStr, ii, ij);
                    }
                }
                else if (dx > 0 && dy < 0)
                {
                    dir = 6;
                    currStr = shapeArr[ii, ij].name;
                    letterIndexLst.Add(new INDEX(ii, ij));
                    for (int k = 0; k < i; k++)
                    {
                        ii += 1;
                        ij += 1;
                        ResultStr(ref currStr, ii, ij);
                    }
                }
                else
                {
                    dir = 7;
                    currStr = shapeArr[ii, ij].name;
                    letterIndexLst.Add(new INDEX(ii, ij));
                    for (int k = 0; k < i; k++)
                    {
                        ii += 1;
                        ij -= 1;
                        ResultStr(ref currStr, ii, ij);
                    }
                }
            }
            else if (Mathf.Abs(dx) > gDesignWidth && Mathf.Abs(dy) < gDesignWidth/2f)
            {
                int i = (int)(distance / gDesignWidth);
                if (dx > 0)
                {
                    dir = 0;
                    currStr = shapeArr[ii, ij].name;
                    letterIndexLst.Add(new INDEX(ii, ij));
                    for (int k = 0; k < i; k++)
                    {
                        ij += 1;
                        ResultStr(ref currStr, ii, ij);
                    }
                }
                else
                {
                    dir = 2;
                    currStr = shapeArr[ii,ij].name;
                    letterIndexLst.Add(new INDEX(ii, ij));
                    for (int k = 0; k < i; k++)
                    {
                        ij -= 1;
                        ResultStr(ref currStr, ii, ij);
                    }
                }
            }
            else if (Mathf.Abs(dx) < gDesignWidth / 2f && Mathf.Abs(dy) > gDesignWidth)
            {
                int i = (int)(distance / gDesignWidth);
                if (dy > 0)
                {
                    dir = 1;
                    currStr = shapeArr[ii,ij].name;
                    letterIndexLst.Add(new INDEX(ii, ij));
                    for (int k = 0; k < i; k++)
                    {
                        ii -= 1;
                        ResultStr(ref currStr, ii, ij);
                    }
                }
                else
                {
                    dir = 3;
                    currStr = shapeArr[ii,ij].name;
                    letterIndexLst.Add(new INDEX(ii, ij));
                    for (int k = 0; k < i; k++)
                    {
                        ii += 1;
                        ResultStr(ref currStr, ii, ij);
                    }
                }
            }
            else
            {
                currStr = string.Empty;
            }
            UpdateSlideShape(currStr);
        }
    }

    private void UpdateSlideShape(string s)
    {
        // Hides every preview slot first, so a shorter string leaves no old sprites showing;
        // slideShapeLst must have at least as many slots as the longest run.
        for (int i=0;i<slideShapeLst.Count;i++)
        {
            slideShapeLst[i].SetActive(false);
        }
        if (string.IsNullOrEmpty(s))
        {
            return;
        }
        string[] strArr = s.Split('_');
        for (int i=0;i<strArr.Length;i++)
        {
            slideShapeLst[i].GetComponent<Image>().sprite = shapePrefabLst[int.Parse(strArr[i])].GetComponent<SpriteRenderer>().sprite;
            slideShapeLst[i].SetActive(true);
        }
    }

    void UpdateText(Text txt, string str)
    {
        txt.text = str;
    }

    /// <summary>
    /// Skips cells outside the grid, so a drag past the edge stops adding shapes instead of
    /// failing.
    /// </summary>
    private void ResultStr(ref string str, int i, int j)
    {
        if (IsValidIndex(i, j))
        {
            if (str == string.Empty)
            {
                str += shapeArr[i, j].name;
            }
            else
            {
                str = str + "_" + shapeArr[i, j].name;
            }
            letterIndexLst.Add(new INDEX(i, j));
        }
    }

    private bool IsValidIndex(int i, int j)
    {
        bool _rowC = (i >= 0 && i < numRow);
        bool _colC = (j >= 0 && j < numCol);
        return _rowC && _colC;
    }

    // Draw
	void ResetDraw()
	{
		lineRenderer.positionCount = 0;
	}
    
	/// <summary>
	/// Fits numCol cells into 96% of the screen width, with a 2% margin on each side; on a
	/// 750-pixel-wide screen the cell is 60 pixels and the first column's centre is at 45. Rows run
	/// top to bottom from a top edge placed C_SLIDE cells below where a centred square grid would
	/// start.
	/// </summary>
	Vector2 [,] GetPos(int numRow, int numCol, ref float _gDesignWidth)
	{
		Vector2 [,] _posArr = new Vector2[numRow, numCol];
        float marginX = 0.04f * Screen.width;
        float width = Screen.width - marginX;
        float _gDW = width / numCol;
        _gDesignWidth = _gDW;
        float py = Screen.height / 2f + _gDW * numCol / 2f - Common.C_SLIDE * _gDW;
        py += _gDW / 2f;
		for (int i=0;i<numRow;i++)
		{
            py -= _gDW;
            // Starts half a cell left of the margin, because each column adds a full cell before
            // it is placed.
            float px = marginX / 2f - _gDW / 2f;
            for (int j=0;j<numCol;j++)
            {
                px += _gDW;
                Vector2 _pos = new Vector2(px, py);
                _posArr[i,j] = ScrToWorldSpace(_pos);
            }
		}
		return _posArr;
	}
    
	GameObject InstGO(GameObject _go, Vector2 pos, float _dw, int zOrder)
	{
        GameObject instGO = Instantiate(_go, pos, Quaternion.identity);
		// Scales by target pixels over the sprite's pixel width; with a sprite at 100 pixels per
		// unit, matching the camera set in Awake, the object ends up _dw screen pixels wide.
		float scale = _dw / instGO.GetComponent<SpriteRenderer>().sprite.rect.width;
		instGO.transform.localScale = new Vector2(scale, scale);
		instGO.GetComponent<SpriteRenderer>().sortingOrder = zOrder;
		return instGO;
	}
    
	GameObject InstGO(GameObject _go, Vector2 pos, float _dw, string name, int zOrder)
	{
		GameObject instGO = InstGO(_go, pos, _dw, zOrder);
		instGO.name = name;
		return instGO;
	}

	int RndInt(int start, int end)
	{
		// The integer overload excludes end, so this returns start to end - 1.
		return UnityEngine.Random.Range(start, end);
	}

    IEnumerator GameSuccess(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        // Saves the higher success count that RndVals reads on the next load to choose longer
        // runs.
        int numOfSuccess = Common.GetInt(Common.NUM_SUCCESS) + 1;
        Common.SetInt(Common.NUM_SUCCESS, numOfSuccess);
        UpdateText(txtSuccLevel, "Level " + numOfSuccess.ToString());
        canvasSuccess.SetActive(true);
    }

    public void RateOnClick()
    {
        Common.ClickSound();
        Common.Rate();
    }

    public void NextOnClick()
    {
        NewScene();
    }

    /// <summary>
    /// Reloading GameScene runs Start again and builds a new random grid and search list.
    /// </summary>
    void NewScene()
    {
        Common.ClickSound();
        SceneManager.LoadScene("GameScene");
    }

    public void RetryOnClick()
    {
        NewScene();
    }
    
    IEnumerator ShowAds(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        Common.ShowAds();
    }

    IEnumerator BonusTime(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        canvasBonusTime.SetActive(true);
    }
    
    void GameOver()
    {
        canvasGameOver.SetActive(true);
        StartCoroutine(ShowAds(0.15f));
    }

    // bonus

    public void BonusTimeCloseOnClick()
    {
        Common.ClickSound();
        canvasBonusTime.SetActive(false);
        GameOver();
    }

    public void WatchAdOnClick()
    {
        Common.ClickSound();
        Common.CallReward();
    }

    /// <summary>
    /// Adds time and restarts the countdown; the earlier CountDown coroutine has already ended once
    /// totalTime reached zero.
    /// </summary>
    public void ExtraTime(int secs)
    {
        canvasBonusTime.SetActive(false);
        totalTime += secs;
        ChangeSecFormat(totalTime);
        StartCoroutine(CountDown(1f));
        touchAllowed = true;
        gameEnded = false;
    }

    public void GotItOnClick()
    {
        Common.ClickSound();
        canvasGuide.SetActive(false);
        StartCoroutine(CountDown(1f));
    }

    // Hint
    public void BtnHintOnClick()
    {
        Common.ClickSound();
        // Uses one stored hint when the count is positive and leaves hintAllowed false for the
        // rest of this scene; with no hints stored, the button is enabled again.
        if (hintAllowed)
        {
            hintAllowed = false;
            int numHints = Common.GetInt(Common.NUM_HINTS);
            if (numHints > 0)
            {
                numHints -= 1;
                Common.SetInt(Common.NUM_HINTS, numHints);
            }
            else
            {
                hintAllowed = true;
            }
        }
    }

    void DemoHint()
    {

    }

}
