/*
 * Fills the screen with fruit items laid out on concentric arcs above and below the screen centre,
 * then runs a matching round. In each round one randomly chosen item gets two fruit types, a top
 * and a bottom. A directional move scores when its type number (left 0, right 1, up 2, down 3)
 * equals either of them. Awake builds mRandomArray, which sets each item's own fruit type. Start
 * fills the radius and scale tables and creates the items into gameDataList, and only then calls
 * newGame, which picks from that list. Each scoring move restores the previously chosen item's own
 * sprite before picking a new one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using script.utils;

public class FruitPlayer : RootPlayer
{
    [Header("圆弧设置")]
    public float radius = 3f;
    public float startAngle = 45f; // 起始角度
    public float endAngle = 135f;  // 结束角度
    /// <summary>
    /// pointsCount must be at least 2, because the angle step divides by pointsCount - 1; with the
    /// default 45 to 135 degrees and 10 points the step is 10 degrees.
    /// </summary>
    public int pointsCount = 10;   // 点的个数


    [Header("显示设置")]
    public Color centerColor = Color.red;
    public Color arcPointsColor = Color.blue;
    public float centerSize = 0.3f;
    public float pointSize = 0.2f;

    
    public Sprite pointSprite; // 点的精灵
    public GameObject leftCircleGameObject;
    public GameObject rightCircleGameObject;
    public GameObject leftCircle;
    public GameObject rightCircle;
    /// <summary>
    /// Holds only items that passed the on-screen check in CreatePointObject, so index k here
    /// matches the mRandomArray entry that chose that item's sprite.
    /// </summary>
    private List<GameObject> gameDataList = new List<GameObject>();

    /// <summary>
    /// Next index into mRandomArray; it advances only for items actually created.
    /// </summary>
    private int itemCount;
    private int[]  mRandomArray;

    private float leftMoveDistance = 0.2f;
    private float leftMoveSpeed = 0.02f;
    private bool movingLeft = true;

    private int mTimeCount;
    private bool mDelay;
    
    private int mLastChange = -1;


    /// <summary>
    /// Editor preview: OnDrawGizmos draws nothing during play mode, so the gizmos show the single
    /// arc from the radius field around rightCircleGameObject, not the runtime layout.
    /// </summary>
    void OnDrawGizmos()
    {
        if (!Application.isPlaying)
        {
            DrawVisualization();
        }
    }
    
    public override void Awake()
    {
        base.Awake();
        // Built in Awake so it exists before Start's CreateVisualPoints, which reads one entry for
        // every created item.
        mRandomArray = Utils.GenerateUniqueGroupArray(120, 0, 3, 4);
        ColorUtility.TryParseHtmlString("#ff0052", out redColor);
        ColorUtility.TryParseHtmlString("#2c00ff", out blueColor);
    }
    public GameObject itemPrefab;
    
    private float[] radiusPoints;

    private float[] scaleArray;

    public override void Start()
    {
        base.Start();
        // Seven rings, outermost first: radiusPoints[j] and scaleArray[j] are read as a pair, so
        // larger rings get larger items, from 0.3 on ring 0 down to 0.1 on ring 6.
        radiusPoints = new float[7];
        scaleArray = new float[7];
        if (isMobile)
        {
            radiusPoints[0] = 6.52f;
            radiusPoints[1] = 5.5f;
            radiusPoints[2] = 4.5f;
            radiusPoints[3] = 3.7f;
            radiusPoints[4] = 3f;
            radiusPoints[5] = 2.5f;
            radiusPoints[6] = 2.1f;
            scaleArray[0] = 0.3f;
            scaleArray[1] = 0.28f;
            scaleArray[2] = 0.25f;
            scaleArray[3] = 0.2f;
            scaleArray[4] = 0.15f;
            scaleArray[5] = 0.12f;
            scaleArray[6] = 0.1f;
            // On mobile the two circle objects are moved to x = 2 and x = -2, keeping their y and
            // z.
            leftCircle.transform.position = new Vector3(2f,leftCircle.transform.position.y,leftCircle.transform.position.z);
            rightCircle.transform.position = new Vector3(-2f,rightCircle.transform.position.y,rightCircle.transform.position.z);
        }
        else
        {
            radiusPoints[0] = 7.52f;
            radiusPoints[1] = 6.2f;
            radiusPoints[2] = 5f;
            radiusPoints[3] = 4.2f;
            radiusPoints[4] = 3.5f;
            radiusPoints[5] = 2.8f;
            radiusPoints[6] = 2.2f;
            scaleArray[0] = 0.3f;
            scaleArray[1] = 0.28f;
            scaleArray[2] = 0.25f;
            scaleArray[3] = 0.2f;
            scaleArray[4] = 0.15f;
            scaleArray[5] = 0.12f;
            scaleArray[6] = 0.1f;
        }
        
        AudioManager.Instance?.PlayMusic(AudioManager.CIRCLE_BKG);
        // Order matters: the rings need the tables filled above, and newGame below picks from the
        // items this call creates.
        CreateVisualPoints();
        initTimeAndScoreText();
        initTopButton(1,false);
        newGame();
    }
    // 获取画面中心点
    private Vector2 GetScreenCenter()
    {
        // Converts the middle pixel of the screen to world space at depth 0; the z component is
        // dropped by the Vector2 conversion.
        return Camera.main.ScreenToWorldPoint(new Vector3(Screen.width / 2f, Screen.height / 2f, 0));
    }
    
    // 计算圆弧上的点
    private Vector2 CalculateArcPoint(Vector2 center, float angleDeg,float tmpRadius)
    {
        // Polar-to-Cartesian step: angle 90 with radius 3 gives (center.x, center.y + 3), and a
        // negative tmpRadius mirrors the point through the center.
        float angleRad = angleDeg * Mathf.Deg2Rad;
        return new Vector2(
            center.x + tmpRadius * Mathf.Cos(angleRad),
            center.y + tmpRadius * Mathf.Sin(angleRad)
        );
    }
    /// <summary>
    /// Same as the overload above but uses the radius field; only the gizmo preview and
    /// GetAllPoints call it.
    /// </summary>
    private Vector2 CalculateArcPoint(Vector2 center, float angleDeg)
    {
        float angleRad = angleDeg * Mathf.Deg2Rad;
        return new Vector2(
            center.x + radius * Mathf.Cos(angleRad),
            center.y + radius * Mathf.Sin(angleRad)
        );
    }

    // 编辑模式绘制
    private void DrawVisualization()
    {
        Vector2 center = rightCircleGameObject.transform.position;

        // 绘制中心点
        Gizmos.color = centerColor;
        Gizmos.DrawWireSphere(center, centerSize);

        // 绘制圆弧点
        Gizmos.color = arcPointsColor;
        // Besides each point, the loop draws a spoke from the center and, from the second point
        // on, a chord back to the previous point, so the arc shows as a polyline.
        float angleStep = (endAngle - startAngle) / (pointsCount - 1);
        for (int i = 0; i < pointsCount; i++)
        {
            float currentAngle = startAngle + i * angleStep;
            Vector2 point = CalculateArcPoint(center, currentAngle);

            Gizmos.DrawWireSphere(point, pointSize);
            Gizmos.DrawLine(center, point);

            if (i > 0)
            {
                Vector2 lastPoint = CalculateArcPoint(center, startAngle + (i - 1) * angleStep);
                Gizmos.DrawLine(lastPoint, point);
            }
        }
    }
    private void CreateVisualPoints()
    {
        // Unlike the gizmo preview, the runtime layout is centred on the screen centre.
        Vector2 center = GetScreenCenter();
        float angleStep = (endAngle - startAngle) / (pointsCount - 1);
        for (int j = 0;j < radiusPoints.Length;j++)
        {
            for (int i = 0; i < pointsCount; i++)
            {
                float currentAngle = startAngle + i * angleStep;
                Vector2 point = CalculateArcPoint(center, currentAngle,radiusPoints[j]);
                CreatePointObject(point, $"ArcPoint_{i}", arcPointsColor, pointSize, rightCircleGameObject.transform,scaleArray[j]);
            }
        }
        
        // This pass uses the negative radius, reflecting each point through the centre. With
        // angles 45 to 135, the first pass fills arcs above the centre and this one fills arcs
        // below it. Angle 90 on mobile ring 0 lands at (cx, cy - 6.52) instead of (cx, cy + 6.52).
        for (int j = 0;j < radiusPoints.Length;j++)
        {
            for (int i = 0; i < pointsCount; i++)
            {
                float currentAngle = startAngle + i * angleStep;
                Vector2 point = CalculateArcPoint(center, currentAngle,-radiusPoints[j]);
                CreatePointObject(point, $"ArcPoint_{i}", arcPointsColor, pointSize, rightCircleGameObject.transform,scaleArray[j]);
            }
        }
        
        Debug.Log(gameDataList.Count.ToString());
    }

    private void CreatePointObject(Vector2 position, string name, Color color, float size, Transform parent,float scale)
    {
        // Points behind the camera (z <= 0) or outside the screen rectangle are dropped before
        // anything is instantiated, so the item count depends on screen size.
        Vector3 screenPos = Camera.main.WorldToScreenPoint(position);
        bool isInScreen = screenPos.z > 0 &&
                          screenPos.x >= 0 && screenPos.x <= Screen.width &&
                          screenPos.y >= 0 && screenPos.y <= Screen.height;
        if (!isInScreen)
        {
            return;
        }
        GameObject obj = Instantiate(itemPrefab, transform);
        obj.transform.position = position;
        RongHeItem myFruitPoint = obj.GetComponent<RongHeItem>();
        String mySp = "fruit/fruit_type_0";
        // The remainder picks the sprite: a value of 6 gives 6 % 4 = 2 and so fruit_type_2, while
        // remainder 0 keeps fruit_type_0.
        if (mRandomArray[itemCount] % 4 == 1)
        {
            mySp = "fruit/fruit_type_1";
        }
        else if (mRandomArray[itemCount] % 4 == 2)
        {
            mySp = "fruit/fruit_type_2";
        }
        else if (mRandomArray[itemCount] % 4 == 3)
        {
            mySp = "fruit/fruit_type_3";
        }
        // The ring scale is shrunk further, so ring 0's 0.3 becomes a local scale of 0.165.
        scale *= 0.55f;
        myFruitPoint.boundary = -1.2f;
        if (isMobile)
        {
            myFruitPoint.moveSpeed = 0.2f;
        }
        myFruitPoint.initData(mySp);
        obj.transform.localScale = new Vector3(scale,scale,1);

        // Advanced only after a successful creation, which keeps gameDataList[k] paired with
        // mRandomArray[k].
        itemCount++;
        gameDataList.Add(obj);
    }
    
    public Vector2[] GetAllPoints()
    {
        Vector2 center = GetScreenCenter();
        // Index 0 is the screen centre, followed by pointsCount points on one arc of the radius
        // field, so the array has pointsCount + 1 entries.
        Vector2[] points = new Vector2[pointsCount + 1];
        points[0] = center;
        float angleStep = (endAngle - startAngle) / (pointsCount - 1);
        for (int i = 0; i < pointsCount; i++)
        {
            points[i + 1] = CalculateArcPoint(center, startAngle + i * angleStep);
        }
        return points;
    }
    public override void OnDestroy()
    {
        base.OnDestroy();
        // Stops any Invoke calls still scheduled on this component so they cannot fire after it is
        // destroyed.
        CancelInvoke();
    }

    private int topIndex = -1;
    private int bottomIndex = -1;
    private int mResult = 0;
    private bool gameStart = false; 
    private void newGame()
    {
        startCountTimer();
        gameStart = false;
        // mResult holds the previously chosen item. It starts at 0, so the first call re-applies
        // item 0's own sprite to both halves.
        if (mResult != -1)
        {
            resetData();
        }
        System.Random  rand = new System.Random();
        // Next's upper bound is exclusive, so any created item can be chosen; the list must not be
        // empty.
        int mRand = rand.Next(0,gameDataList.Count);
        RongHeItem rongHeItem = gameDataList[mRand].GetComponent<RongHeItem>();
        // The two values become the top and bottom types, which the move handlers compare against
        // 0 to 3.
        var (topType, bottomType) = Utils.GenerateTwoDifferentRandomNumbers(4);
        topIndex  = topType;
        bottomIndex = bottomType;
        String topS = "fruit/fruit_type_" + topType;
        String bottomS = "fruit/fruit_type_" + bottomType;
        rongHeItem.initData(topS,bottomS);
        // Remembered so the next newGame can restore this item through resetData.
        mResult = mRand;
        gameStart = true;
        Debug.Log("mResult = " + mResult);
    }
    private void resetData()
    {
        
        RongHeItem rHeItem = gameDataList[mResult].GetComponent<RongHeItem>();
        // Because gameDataList and mRandomArray share indices, the same remainder rule used at
        // creation recovers the item's own fruit type, shown on both halves.
        int index = mResult;
        String mySp = "fruit/fruit_type_0";
        if (mRandomArray[index] % 4 == 1)
        {
            mySp = "fruit/fruit_type_1";
        }
        else if (mRandomArray[index] % 4 == 2)
        {
            mySp = "fruit/fruit_type_2";
        }
        else if (mRandomArray[index] % 4 == 3)
        {
            mySp = "fruit/fruit_type_3";
        }
        rHeItem.initData(mySp,mySp);
    }

    private Color redColor = Color.white;
    private Color blueColor = Color.white;
    public override void MoveLeft()
    {
        // Left matches type 0, so top 2 with bottom 0 lets both MoveLeft and MoveUp score. A wrong
        // move only plays the failure sound and keeps the current round.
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
        // Right matches type 1, with the same score-then-new-round flow as MoveLeft.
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
        // Up matches type 2.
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

    public override void MoveDown()
    {
        // Down matches type 3.
        if (topIndex == 3 || bottomIndex == 3)
        {
            updateScore();
            newGame();
        }
        else
        {
            playFailedAudio();
        }
    }

    public override void updateScore()
    {
        // score is incremented before base.updateScore runs.
        score += 1;
        base.updateScore();
        // The success sound plays only after the base score update.
        playSuccessAudio(true);
    }
}
