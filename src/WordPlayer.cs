/*
 * Places letter tiles on concentric arcs above and below the screen centre and runs a
 * direction-matching round. Each round, one random tile shows two letters, and a press scores if
 * its direction matches either letter. Start adjusts ring radii and scales on mobile, then
 * CreateVisualPoints builds the tiles. Each tile takes its base letter from mRandomArray in
 * creation order, so a tile's list index is also its array index. newGame picks the tile and its
 * codes, the Move handlers compare presses with topIndex and bottomIndex, and resetData restores
 * the previous tile.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using script.utils;

public class WordPlayer : RootPlayer
{
    private List<GameObject> gameDataList = new List<GameObject>();

    public Sprite pointSprite;

    public GameObject leftCircleGameObject, rightCircleGameObject;

    [Header("圆弧设置")]
    public float radius = 3f;           // 圆弧半径
    public float startAngle = 45f;      // 起始角度
    public float endAngle = 135f;       // 结束角度
    public int pointsCount = 10;         // 圆弧上的点数量

    [Header("显示设置")]
    public Color centerColor = Color.red;
    public Color arcPointsColor = Color.blue;

    public float centerSize = 0.3f;
    public float pointSize = 0.2f;

    private bool gameStart = false;
    private float leftMoveDistance = 0.2f;  // 移动距离
    private float leftMoveSpeed = 0.02f;
    private bool movingLeft = true;
    private int mLastChange = -1;
    private int mResult;
    private int itemCount;
    private int[] mRandomArray;
    private int topIndex = -1;
    private int bottomIndex = -1;
    private Vector3 leftStartPos;
    private int mTimeCount;
    private bool mDelay;
    public GameObject itemPrefab;


    void OnDrawGizmos()
    {
        // 只在编辑模式下显示可视化
        if (!Application.isPlaying)
        {
            DrawVisualization();
        }
    }

    /// <summary>
    /// Each entry is one ring radius. scaleArray needs at least as many entries, because ring j is
    /// scaled by scaleArray[j].
    /// </summary>
    public float[] radiusPoints;


    public float[] scaleArray;


    public override void Awake()
    {
        base.Awake();
        // The 112 entries cap the tile count: rings × pointsCount × 2 halves must not exceed it.
        // For example, 7 rings of 8 points give exactly 112.
        mRandomArray = Utils.GenerateUniqueGroupArray(112, 0, 3, 4);
    }

    public override void Start()
    {
        QualitySettings.antiAliasing = 4; // 4x MSAA
        // 强制开启摄像机抗锯齿
        Camera cam = GetComponent<Camera>();
        if (cam != null)
        {
            cam.renderingPath = RenderingPath.Forward; // 使用前向渲染
            cam.allowHDR = true;                              // 启用HDR
            cam.allowMSAA = true;                             // 启用MSAA
        }

        base.Start();

        // These writes assume radiusPoints and scaleArray already hold at least 7 entries. The
        // rings shrink from 6.52 to 2.1, and the tile scale shrinks with them.
        if (isMobile)
        {
            radiusPoints[0] = 6.52f;
            radiusPoints[1] = 5.5f;
            radiusPoints[2] = 4.5f;
            radiusPoints[3] = 3.7f;
            radiusPoints[4] = 3f;
            radiusPoints[5] = 2.5f;
            radiusPoints[6] = 2.1f;

            scaleArray[0] = 0.05f;
            scaleArray[1] = 0.045f;
            scaleArray[2] = 0.04f;
            scaleArray[3] = 0.038f;
            scaleArray[4] = 0.032f;
            scaleArray[5] = 0.028f;
            scaleArray[6] = 0.018f;

            // On mobile, the left circle moves to x 2 and the right circle to x -2. Their y and z
            // stay unchanged.
            leftCircleGameObject.transform.position= new Vector3(2, leftCircleGameObject.transform.position.y, leftCircleGameObject.transform.position.z);
            rightCircleGameObject.transform.position = new Vector3(-2, rightCircleGameObject.transform.position.y, rightCircleGameObject.transform.position.z);
        }

        AudioManager.Instance?.PlayMusic(AudioManager.CIRCLE_BKG);
        CreateVisualPoints();
        initTimeAndScoreText();
        initTopButton(1, false);
        newGame();
    }

    // 获取屏幕中心点
    Vector2 GetScreenCenter()
    {
        // Converts the screen midpoint at depth 0 through the main camera to get the world point
        // at the screen centre.
        Vector3 center = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width / 2f, Screen.height / 2f, 0));
        return new Vector2(center.x, center.y);
    }

    // 计算圆弧上指定角度的点位置
    Vector2 CalculateArcPoint(Vector2 center, float angleDeg, float tmpRadius)
    {
        // Angle 0 points right and angles grow counterclockwise, so the default range of 45 to 135
        // is the upper arc.
        float angleRad = angleDeg * Mathf.Deg2Rad;
        return new Vector2(
            center.x + tmpRadius * Mathf.Cos(angleRad),
            center.y + tmpRadius * Mathf.Sin(angleRad)
        );
    }

    // 计算圆弧上指定角度的点位置
    Vector2 CalculateArcPoint(Vector2 center, float angleDeg)
    {
        float angleRad = angleDeg * Mathf.Deg2Rad;
        return new Vector2(
            center.x + radius * Mathf.Cos(angleRad),
            center.y + radius * Mathf.Sin(angleRad)
        );
    }

    // 在Scene视图中绘制可视化
    void DrawVisualization()
    {
        // 获取中心点位置
        Vector2 center = rightCircleGameObject.transform.position;

        // 绘制中心点
        Gizmos.color = centerColor;
        // The gizmos are centred on rightCircleGameObject, while the runtime tiles are centred on
        // the screen centre.
        Gizmos.DrawWireSphere(center, centerSize);

        // 设置圆弧点的颜色
        Gizmos.color = arcPointsColor;

        // 计算点之间的角度间隔
        float angleStep = (endAngle - startAngle) / (pointsCount - 1);

        // 绘制圆弧上的点
        for (int i = 0; i < pointsCount; i++)
        {
            float currentAngle = startAngle + i * angleStep;
            Vector2 point = CalculateArcPoint(center, currentAngle);

            // 绘制点
            Gizmos.DrawWireSphere(point, pointSize);

            // 绘制从中心点到当前点的线
            Gizmos.DrawLine(center, point);

            // 绘制圆弧
            if (i > 0)
            {
                // Recomputes the previous point rather than storing it, and draws the chord
                // between neighbouring points.
                Vector2 lastPoint = CalculateArcPoint(center, startAngle + (i - 1) * angleStep);
                Gizmos.DrawLine(lastPoint, point);
            }
        }
    }

    void CreateVisualPoints()
    {
        Vector2 center = GetScreenCenter();

        float angleStep = (endAngle - startAngle) / (pointsCount - 1);

        for (int j = 0; j < radiusPoints.Length; ++j)
        {
            // 创建圆弧上的点
            for (int i = 0; i < pointsCount; i++)
            {
                float currentAngle = startAngle + i * angleStep;
                Vector2 point = CalculateArcPoint(center, currentAngle, radiusPoints[j]);
                CreatePointObject(point, $"ArcPoint_{i}", arcPointsColor, pointSize, rightCircleGameObject.transform, scaleArray[j]);
            }
        }

        angleStep = (endAngle - startAngle) / (pointsCount - 1);

        for (int j = 0; j < radiusPoints.Length; ++j)
        {

            // 创建圆弧上的点
            for (int i = 0; i < pointsCount; i++)
            {
                float currentAngle = startAngle + i * angleStep;
                // A negative radius flips the sign of both cos and sin terms, placing each point
                // opposite its upper-arc twin. This pass therefore fills the lower arc; for
                // example, 45 degrees lands where 225 would.
                Vector2 point = CalculateArcPoint(center, currentAngle, -radiusPoints[j]);
                CreatePointObject(point, $"ArcPoint_{i}", arcPointsColor, pointSize, rightCircleGameObject.transform, scaleArray[j]);
            }
        }
    }

    void CreatePointObject(Vector2 position, string name, Color color, float size, Transform parent, float scale)
    {
        // Tiles are parented to this object. itemCount both indexes mRandomArray and equals the
        // tile's index in gameDataList.
        GameObject obj = Object.Instantiate(itemPrefab, gameObject.transform);
        obj.transform.position = position;
        RongHeItem item = obj.GetComponent<RongHeItem>();
        string imageName = "game/word/word_0";
        if (mRandomArray[itemCount] % 4 == 1)
        {
                imageName = "game/word/word_c";
        }
        else if (mRandomArray[itemCount] % 4 == 2)
        {
                imageName = "game/word/word_q";
        }
        else if (mRandomArray[itemCount] % 4 == 3)
        {
                imageName = "game/word/word_d";
        }
        item.initData(imageName);
        obj.transform.localScale = new Vector3(scale, scale, 1);
        itemCount++;
        gameDataList.Add(obj);
    }

    // 公共方法：获取所有点的位置
    public Vector2[] GetAllPoints()
    {
        Vector2 center = GetScreenCenter();
        // Slot 0 holds the centre and the remaining slots hold the arc points, so 10 points give
        // 11 entries.
        Vector2[] points = new Vector2[pointsCount + 1];

        points[0] = center;

        float angleStep = (endAngle - startAngle) / (pointsCount - 1);
        for (int i = 0; i < pointsCount; i++)
        {
            float currentAngle = startAngle + i * angleStep;
            points[i + 1] = CalculateArcPoint(center, currentAngle);
        }

        return points;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        CancelInvoke();
    }
    
    void newGame()
    {
        startCountTimer();
        gameStart = false;
        if (mResult != -1)
        {
            resetData();
        }
        // The tile is drawn from all tiles on both arcs.
        int value = new System.Random().Next(0, gameDataList.Count);
        RongHeItem itemObj = gameDataList[value].GetComponent<RongHeItem>();
        (int randomIndex1, int randomIndex2) = Utils.GenerateTwoDifferentRandomNumbers(4);
        topIndex = randomIndex1;
        bottomIndex = randomIndex2;
        // Codes map to letters as 0 to "0", 1 to "c", 2 to "d" and 3 to "q". So MoveUp, which
        // accepts 2, matches word_d, and MoveDown matches word_q.
        string[] symbols = new string[] { "0", "c", "d", "q" };
        string imageName1 = "game/word/word_" + symbols[topIndex];
        string imageName2 = "game/word/word_" + symbols[bottomIndex];
        itemObj.initData(imageName1, imageName2);
        mResult = value;
        gameStart = true;
    }

    void resetData()
    {
        RongHeItem itemObj = gameDataList[mResult].GetComponent<RongHeItem>();
        // The index can be used directly because tile i was built from mRandomArray[i].
        int index = mResult;
        string imageName = "game/word/word_0";
        if (mRandomArray[index] % 4 == 1)
        {
            imageName = "game/word/word_c";
        }
        else if (mRandomArray[index] % 4 == 2)
        {
            imageName = "game/word/word_q";
        }
        else if (mRandomArray[index] % 4 == 3)
        {
            imageName = "game/word/word_d";
        }
        itemObj.initData(imageName, imageName);
    }

    /// <summary>
    /// Left and right accept codes 0 and 1, as in the traffic grid game, but here up accepts 2 and
    /// down accepts 3.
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
        // score is incremented before base.updateScore so the shown score includes this hit.
        score++;
        base.updateScore();
        playSuccessAudio(true);
    }

    public override void Update()
    {
        base.Update();
    }
}
