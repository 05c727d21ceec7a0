/*
 * Runs a matching round on two 8 by 5 grids of traffic images. Each round, one random cell shows
 * two images, and the player must press a direction whose code matches either image. Start builds
 * both grids, and newGame picks the cell and stores its two codes in topIndex and bottomIndex. The
 * Move handlers check a press against those codes, scoring and starting the next round on a match.
 * resetData uses mResult to put the previous round's cell back to its grid image.
 */
using UnityEngine;
using script.utils;
using System.Collections.Generic;

public class TrafficPlayer : RootPlayer
{
    private float scale = 0.05f;
    private int rows = 8;
    private int columns = 5;
    public GameObject itemPrefab;
    List<GameObject> gameItemsList = new List<GameObject>();

    private bool movingLeft = true;
    private bool movingRight = true;
    private float leftMoveDistance = 0.2f;  // 移动距离
    private float leftMoveSpeed = 0.02f;
    private Vector3 leftStartPos;
    private int mIndexId;
    private int[] mRandomArray;
    private bool gameStart = false;
    private int topIndex = -1;
    private int bottomIndex = -1;
    public Vector2 vector2;
    private int mResult;
    public GameObject[] spritesList;

    public override void Awake()
    {
        base.Awake();
        // Each cell's image comes from mRandomArray[index] % 4. Only the first rows × columns
        // entries are read, because both grids pass start 0 and resetData folds indices back with
        // % 40.
        mRandomArray = Utils.GenerateUniqueGroupArray(80, 0, 3, 4);
    }

    public override void OnEnable()
    {
        base.OnEnable();
        // Enabling and disabling inputControl together with the component ties input handling to
        // whether this player is active.
        if (inputControl != null)
        {
            inputControl.Enable();
        }
    }

    public override void OnDisable()
    {
        base.OnDisable();
        if (inputControl != null)
        {
            inputControl.Disable();
        }
    }

    /// <summary>
    /// Direction codes are left 0, right 1, down 2 and up 3. A press scores if either shown image
    /// carries its code, so images 3 and 1 accept up or right.
    /// </summary>
    public override void MoveLeft()
    {
        if (topIndex == 0 || bottomIndex == 0)
        {
            updateScore();
            newGame();
        }
        else
        {
            playFailedAudio();
        }
    }

    public override void MoveRight()
    {
        if (topIndex == 1 || bottomIndex == 1)
        {
            updateScore();
            newGame();
        }
        else
        {
            playFailedAudio();
        }
    }

    public override void MoveUp()
    {
        if (topIndex == 3  || bottomIndex == 3)
        {
            updateScore();
            newGame();
        }
        else
        {
            playFailedAudio();
        }
    }

    public override void MoveDown()
    {
        if (topIndex == 2 || bottomIndex == 2)
        {
            updateScore();
            newGame();
        }  
        else
        {
            playFailedAudio();
        }
    }

    public override void Start()
    {
        base.Start();
        for (int i = 0; i < spritesList.Length; ++i)
        {
            spritesList[i].transform.localScale = new Vector3(0.08f, 0.08f, 1);
        }

        // The left grid spans viewport x 0.02 to 0.45 and the right grid spans 0.55 to 0.98. Both
        // span y 0.1 to 0.95, which leaves a gap in the middle of the screen.
        float left = Camera.main.ViewportToWorldPoint(new Vector3(0.02f, 0, 0)).x;
        float right = Camera.main.ViewportToWorldPoint(new Vector3(0.45f, 0, 0)).x;
        float top = Camera.main.ViewportToWorldPoint(new Vector3(0f, 0.95f, 0)).y;
        float bottom = Camera.main.ViewportToWorldPoint(new Vector3(0, 0.1f, 0)).y;
        this.initData(0, left, top, right, bottom, true);

        left = Camera.main.ViewportToWorldPoint(new Vector3(0.55f, 0, 0)).x;
        right = Camera.main.ViewportToWorldPoint(new Vector3(0.98f, 0, 0)).x;
        top = Camera.main.ViewportToWorldPoint(new Vector3(0f, 0.95f, 0)).y;
        bottom = Camera.main.ViewportToWorldPoint(new Vector3(0, 0.1f, 0)).y;
        // The right grid also starts at index 0, so items 40 to 79 of gameItemsList repeat the
        // image pattern of items 0 to 39.
        this.initData(0, left, top, right, bottom, false);

        AudioManager.Instance?.PlayMusic(AudioManager.CIRCLE_BKG);
        initTimeAndScoreText();
        initTopButton(1, false);
        newGame();
    }


    private void initData(int start, float left, float top, float right, float bottom, bool leftData)
    {
        float width = right - left;
        float height = top - bottom;
        float itemWidth = width / columns;
        float itemHeight = height / rows;
        int index = start;
        for (int i = 0; i < rows; i++)
        {
            for (int j = 0; j < columns; j++)
            {
                // Each item sits at the centre of its cell. For a width of 10 units, itemWidth is
                // 2 and column 0 sits at left + 1. Rows count downward from top.
                float x = left + j * itemWidth + itemWidth / 2;
                float y = top - i * itemHeight - itemHeight / 2;
                Vector2 itemPosition = new Vector2(x, y);
                GameObject o = Object.Instantiate(itemPrefab, gameObject.transform);
                RongHeItem item = o.GetComponent<RongHeItem>();
                o.transform.parent = this.transform;
                o.transform.position = itemPosition;
                string imageName = "treffic/traffic_item_0";
                if (mRandomArray[index] % 4 == 1)
                {
                    imageName = "treffic/traffic_item_1";
                }
                else if (mRandomArray[index] % 4 == 2)
                {
                    imageName = "treffic/traffic_item_2";
                }
                else if (mRandomArray[index] % 4 == 3)
                {
                    imageName = "treffic/traffic_item_3";
                }
                item.initData(imageName);
                o.transform.localScale = new Vector3(scale, scale, 1);
                index++;
                gameItemsList.Add(o);
            }
        }
    }


    public override void Update()
    {
        base.Update();
    }
    
    void newGame()
    {
        startCountTimer();
        gameStart = false;
        // mResult starts at 0, not -1, so the first call restores cell 0 to its own grid image
        // before any round has used it.
        if (mResult != -1)
        {
            resetData();
        }
        // The cell is drawn from both grids, indices 0 to 79.
        int value = new System.Random().Next(0, gameItemsList.Count);
        RongHeItem itemObj = gameItemsList[value].GetComponent<RongHeItem>();
        (int randomIndex1, int randomIndex2) = Utils.GenerateTwoDifferentRandomNumbers(4);
        topIndex = randomIndex1;
        bottomIndex = randomIndex2;
        string imageName1 = "treffic/traffic_item_" + randomIndex1;
        string imageName2 = "treffic/traffic_item_" + randomIndex2;
        itemObj.initData(imageName1, imageName2);
        // mResult records the cell so the next newGame can undo its two-image display.
        mResult = value;
        gameStart = true;
    }

    void resetData()
    {
        RongHeItem itemObj = gameItemsList[mResult].GetComponent<RongHeItem>();
        // Folds a right-grid cell back to the array entry it was built from. For example, cell 47
        // reads mRandomArray[7].
        int index = mResult % (rows * columns);
        string imageName = "treffic/traffic_item_0";
        if (mRandomArray[index] % 4 == 1)
        {
            imageName = "treffic/traffic_item_1";
        }
        else if (mRandomArray[index] % 4 == 2)
        {
            imageName = "treffic/traffic_item_2";
        }
        else if (mRandomArray[index] % 4 == 3)
        {
            imageName = "treffic/traffic_item_3";
        }
        itemObj.initData(imageName, imageName);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    void updateScore()
    {
        playSuccessAudio(true);
        // score is incremented here directly; this override-free version also sets the score text
        // itself.
        score++;
        if (mScoreText != null)
        {
            mScoreText.text = score.ToString();
        }
    }
}
