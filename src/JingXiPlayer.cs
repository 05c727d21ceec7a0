/*
 * Runs a timed tapping game on top of RootPlayer and provides one concrete layout,
 * DrawLineBetweenPoints, in which a player object walks a zigzag line. The base Start creates two
 * bottom-center buttons that recolor the subclass's target sprite and starts a loop that cycles
 * the background color. When playGameObject is assigned, Start also starts a second loop that
 * makes a monster flash at the player's position. actionFire scores a point while the monster is
 * showing, then hides it and sets canceled so the flashing stops. The subclass calls base.Start
 * first, then builds two rows of points from the camera viewport and draws the zigzag; its Update
 * moves the player leg by leg along that path and back.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 这是 JingXiPlayer（最基类）
/// </summary>
public abstract class JingXiPlayer : RootPlayer
{
    public GameObject playGameObject;

    /// <summary>
    /// AnimationCurve.EaseInOut(0, 1, 1, 0) gives the value 1 at time 0 and 0 at time 1.
    /// </summary>
    public AnimationCurve speedCurve = AnimationCurve.EaseInOut(0, 1, 1, 0);

    // 绘制线条属性
    private float lineWidth = 0.03f;
    private int capVertices = 8; // 8个方向的帽子，越多越圆
    private int cornerVertices = 8; // 转角平滑
    private Color lineColor = Color.black;
    /// <summary>
    /// Used as the local z of each line object and as the z of every vertex DrawPolyline writes.
    /// </summary>
    private float zOffset = -0.01f;

    /// <summary>
    /// Found in Start before either CreateButton call, which parents the buttons to it.
    /// </summary>
    private Canvas canvas;
    public GameObject monsterObj; // 怪兽

    private Coroutine blinkCoroutine;

    //每次出现取消出现标志位
    private bool canceled = false;
    /// <summary>
    /// Stays true from the start of an appearance until BlinkOnce ends, so actionFire can still
    /// score during the blink phases in which the monster is inactive.
    /// </summary>
    private bool monsterShow;

    private float minInterval = 2f;
    private float maxInterval = 4f;

    // 出现总时长与间隔

    public float minDelay = 4f;
    public float maxDelay = 9f;

    /// <summary>
    /// Seconds between visibility toggles; with 0.1 and a blinkDuration of 1, an appearance has
    /// about ten toggles.
    /// </summary>
    public float blinkInterval = 0.1f;
    public float blinkDuration = 1f;
    /// <summary>
    /// TaskLoop first reads this only after a random 2–4 second wait, by which time the subclass
    /// Start has assigned the renderer behind it.
    /// </summary>
    public abstract SpriteRenderer bkgRender { get; }
    /// <summary>
    /// May return null, and OnButtonClicked then does nothing.
    /// </summary>
    public abstract SpriteRenderer GetTargetSpriteRenderer();

    public override void Awake()
    {
        base.Awake();
    }

    public override void OnEnable()
    {
        base.OnEnable();
    }

    public override void OnDisable()
    {
        base.OnDisable();
    }

    /// <summary>
    /// Scores at most once per appearance, because a hit hides the monster and clears monsterShow,
    /// so the condition stays false until LoopShowHide shows it again.
    /// </summary>
    public override void actionFire()
    {
        Debug.Log("======================jump");
        // && binds tighter than ||, so this reads as (monsterObj exists and is active) or
        // monsterShow.
        if (monsterObj!=null && monsterObj.activeInHierarchy || monsterShow)
        {
            AudioManager.Instance?.playEffect(AudioManager.COIN_EFFECT);
            Debug.Log("======================jump2");
            monsterObj.SetActive(false);
            // BlinkOnce checks this flag every frame, breaks out of its loop and hides the monster
            // again. LoopShowHide resets the flag before the next appearance.
            canceled = true;
            monsterShow = false;
            this.score++;
            updateScore();
        }
    }

    /// <summary>
    /// Order matters here: canvas must be found before the CreateButton calls, and the monster must
    /// be instantiated before LoopShowHide starts using it.
    /// </summary>
    public override void Start()
    {
        base.Start();
        
        base.initTimeAndScoreText();
        base.initTopButton(1,true);
        
        StartCoroutine(TaskLoop());
        canvas = FindObjectOfType<Canvas>();

        AudioManager.Instance?.PlayMusic(AudioManager.CIRCLE_RUN_BKG);

        // On desktop the buttons are 70x40, centered at x = -35 and x = +35, so they meet at the
        // screen's center line. On mobile they are 100x70 at x = -50 and x = +50. Both sit 40
        // units above the bottom edge.
        Vector2 size = new Vector2(70,40);
        if (isMobile)
        {
            size = new Vector2(100,70);
        }
        // OnButtonClicked parses the same two hex strings again, so each button tints the target
        // with its own color.
        var c = new Color();
        ColorUtility.TryParseHtmlString("#2c00ff", out c);
        var c2 = new Color();
        ColorUtility.TryParseHtmlString("#ff0053", out c2);
        // 创建左下角按钮
        CreateButton(c,new Vector2(-size.x/2, 40), size,  () => OnButtonClicked(0));

        // 创建右下角按钮
        CreateButton(c2,new Vector2(size.x/2, 40), size, () => OnButtonClicked(1));

        // Loaded and instantiated once, then shown and hidden again for every appearance.
        var monsterPrefab = Resources.Load<GameObject>("prefab/bugMonster");
        this.monsterObj =  GameObject.Instantiate(monsterPrefab);
        // The prefab needs a Renderer; order 100 draws the monster above sprites with a lower
        // sorting order.
        this.monsterObj.GetComponent<Renderer>().sortingOrder = 100;
        this.monsterObj.SetActive(false);
       
        Debug.Log("---------------------1");
        // Every appearance moves the monster to playGameObject, so the show/hide loop only starts
        // when that object is assigned.
        if (playGameObject!=null)
        {
            Debug.Log("---------------------2");
            monsterObj.SetActive(false);
            StartCoroutine(LoopShowHide());
        }
    }

    /// <summary>
    /// `name` below is this component's object name, not a parameter, so both buttons get the same
    /// GameObject name.
    /// </summary>
    private void CreateButton(Color color,Vector2 anchoredPos, Vector2 size, UnityEngine.Events.UnityAction callback)
    {
        GameObject buttonObj = new GameObject(name,
            typeof(RectTransform),
            typeof(CanvasRenderer),
            typeof(UnityEngine.UI.Image),
            typeof(UnityEngine.UI.Button)
        );

        buttonObj.transform.SetParent(canvas.transform, false);
        RectTransform rt = buttonObj.GetComponent<RectTransform>();

        // 固定在底部中心
        Vector2 anchorPos = new Vector2(0.5f, 0);
        // With both anchors at bottom center (0.5, 0), anchoredPosition is an offset from that
        // point and sizeDelta equals the button's actual size.
        rt.anchorMax = anchorPos;
        rt.anchorMin = anchorPos;

        rt.sizeDelta = size;
        rt.anchoredPosition = anchoredPos;

        // 设置按钮外观
        buttonObj.GetComponent<UnityEngine.UI.Image>().color = color;

        // 添加点击事件
        buttonObj.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(callback);
    }

    /// <summary>
    /// 实现按钮点击,改变实心圆的圆球颜色
    /// </summary>
    /// <param name="type"></param>
    private void OnButtonClicked(int type)
    {
        var targetRenderer = GetTargetSpriteRenderer();
        if (targetRenderer!=null)
        {
            // 1 picks the right button's color; any other value, including 0, picks the left
            // button's color.
            if(type == 1)
            {
                var c = new Color();
                ColorUtility.TryParseHtmlString("#ff0053", out c);
                targetRenderer.color = c;
                Debug.Log("------------1");
            }
            else
            {
                var c = new Color();
                ColorUtility.TryParseHtmlString("#2c00ff", out c);
                targetRenderer.color = c;
                Debug.Log("------------2");
            }
        }
    }

    private System.Collections.IEnumerator TaskLoop()
    {
        while (true)
        {
            // 生成随机等待时间（2-4秒）
            float randomWait = UnityEngine.Random.Range(minInterval, maxInterval);
            // Waiting for PerformTaskSteps to finish before the next random wait keeps cycles from
            // overlapping. One full cycle takes about 6–8 seconds.
            yield return new WaitForSeconds(randomWait);
            // 执行 4 步任务
            yield return StartCoroutine(PerformTaskSteps());
        }
    }

    /// <summary>
    /// Four one-second phases set the background red, green, black and white. It stays white
    /// through the next random wait.
    /// </summary>
    private System.Collections.IEnumerator PerformTaskSteps()
    {
        float time = 1;
        Debug.Log("任务步骤 1 执行");
        bkgRender.color = Color.red;
        yield return new WaitForSeconds(time);
        bkgRender.color = Color.green;

        Debug.Log("任务步骤 2 执行");

        yield return new WaitForSeconds(time);
        bkgRender.color = Color.black;

        Debug.Log("任务步骤 3 执行");

        yield return new WaitForSeconds(time);
        bkgRender.color = Color.white;

        yield return new WaitForSeconds(time);
    }

    System.Collections.IEnumerator LoopShowHide()
    {
        while (true)
        {
            // 1) 随机等待
            float waitTime = Random.Range(minInterval,maxInterval);
            // Each cycle waits 2–4 seconds, then shows the monster for up to blinkDuration;
            // appearances never overlap.
            yield return new WaitForSeconds(waitTime);
            Debug.Log("---------------------3");
            // Cleared here so a hit from the previous appearance does not end this one at once.
            canceled = false;
            monsterShow = true;
            monsterObj.SetActive(true);
            monsterObj.transform.position = playGameObject.transform.position;
            // Yielding on the returned Coroutine suspends this loop until BlinkOnce has finished.
            blinkCoroutine = StartCoroutine(BlinkOnce());
            // 2) 闪烁出现
            yield return blinkCoroutine;
            // 3) 隐藏（下一次循环开始前它已经隐藏）
        }
    }

    System.Collections.IEnumerator BlinkOnce()
    {
        float elapsed = 0f;
        monsterObj.SetActive(true);

        // Starts at 0, so the first frame toggles the just-activated monster off. It then toggles
        // back on at elapsed ≥ 0.1, off at ≥ 0.2, and so on.
        float nextFlash = 0f;
        while (elapsed < blinkDuration)
        {
            elapsed += Time.deltaTime;
            // Checked after elapsed is advanced and before any toggle, so a hit ends the blinking
            // within one frame.
            if (canceled) break;
            if (elapsed >= nextFlash)
            {
                monsterObj.SetActive(!monsterObj.activeSelf);
                monsterObj.transform.position = playGameObject.transform.position;
                // Only one toggle can happen per frame. If a frame is longer than blinkInterval,
                // nextFlash falls behind and catches up one toggle per frame.
                nextFlash += blinkInterval;
            }

            yield return null;
        }

        // Reached on both normal timeout and cancel, so the monster always ends an appearance
        // hidden.
        monsterShow = false;

        monsterObj.SetActive(false);
    }

    /// <summary>
    /// 创建并返回一个设置好基础属性的 LineRenderer
    /// </summary>
    public LineRenderer CreateLineRenderer(string name)
    {
        // The line object is a child of this transform at local z = zOffset. Because useWorldSpace
        // is true, the vertices are world coordinates and the child's transform does not move
        // them. Each call creates a new Material.
        var go = new GameObject(name);
        go.transform.parent = transform;
        go.transform.localPosition = new Vector3(0, 0, zOffset);

        var lr = go.AddComponent<LineRenderer>();
        lr.useWorldSpace = true;
        lr.material = new Material(Shader.Find("Sprites/Default"));
        lr.startWidth = lineWidth;
        lr.endWidth = lineWidth;
        lr.numCapVertices = capVertices;
        lr.numCornerVertices = cornerVertices;
        lr.startColor = lr.endColor = lineColor;

        return lr;
    }

    /// <summary>
    /// 给一个 LineRenderer 设置顶点列表
    /// </summary>
    public void DrawPolyline(LineRenderer lr, List<Vector2> pts)
    {
        // positionCount is set first so that indices 0 to Count-1 are valid for SetPosition; an
        // empty list gives a line with no vertices.
        lr.positionCount = pts.Count;
        for (int i = 0; i < pts.Count; i++)
            lr.SetPosition(i, new Vector3(pts[i].x, pts[i].y, zOffset));
    }
}

/* ----------- 矩形俯瞰图 左右折线 ----------- */
public class DrawLineBetweenPoints : JingXiPlayer
{
    /// <summary>
    /// Start reads bottom[0..9] and top[0..8] directly, so these counts must be at least 10 and 9.
    /// Update uses topCount as the number of zigzag teeth.
    /// </summary>
    public int bottomCount = 10;
    public int topCount = 9;

    /// <summary>
    /// With 0.1, the bottom row sits at viewport y 0.1 and the top row at 0.9.
    /// </summary>
    public float verticalMarginPercent = 0.1f;
    public GameObject bkg;

    SpriteRenderer _bkgRenderer;

    public override SpriteRenderer bkgRender
    {
        get { return _bkgRenderer; }
    }

    public float moveSpeed = 5;

    /// <summary>
    /// Seconds per leg, either up or down; a full tooth takes twice this.
    /// </summary>
    public float duration = 2f;

    Camera cam;

    private Vector2[] bottom;
    private Vector2[] top;

    /// <summary>
    /// True while the current leg runs from a bottom point to a top point.
    /// </summary>
    bool runUp = true;

    /// <summary>
    /// Time into the current leg; reset to 0 when each leg ends.
    /// </summary>
    float elapsed = 0;
    // 是否开始移动
    bool moving = false;
    /// <summary>
    /// Index of the top point of the current tooth. Forward legs go bottom[i]→top[i]→bottom[i+1],
    /// and reverse legs go bottom[i+1]→top[i]→bottom[i].
    /// </summary>
    int pointIndex = 0;
    bool reverseMovement;

    /// <summary>
    /// base.Start runs before _bkgRenderer is set; this is fine because TaskLoop only reads
    /// bkgRender after its first wait.
    /// </summary>
    public override void Start()
    {
        base.Start();

        _bkgRenderer = this.bkg.GetComponent<SpriteRenderer>();

        cam = Camera.main;
        bottom = new Vector2[bottomCount];
        top = new Vector2[topCount];
        float vpBottom = verticalMarginPercent;
        float vpTop = 1f - verticalMarginPercent;

        for (int i = 0; i < bottomCount; i++)
        {
            // Centers each point in an equal slice of the width. For 10 bottom points this gives x
            // = 0.05, 0.15 … 0.95; for 9 top points it gives 0.0556 … 0.944.
            float vx = (i + 0.5f) / bottomCount;
            // z = nearClipPlane places the point at that distance in front of the camera. Storing
            // the result in a Vector2 drops z.
            Vector3 vp = new Vector3(vx, vpBottom, cam.nearClipPlane);
            bottom[i] = cam.ViewportToWorldPoint(vp);
        }

        for (int i = 0; i < topCount; i++)
        {
            float vx = (i + 0.5f) / topCount;
            Vector3 vp = new Vector3(vx, vpTop, cam.nearClipPlane);
            top[i] = cam.ViewportToWorldPoint(vp);
        }
        // The interleaved list b0 t0 b1 t1 … b8 t8 b9 has 19 vertices, and its order matches the
        // legs Update walks.
        var list = new List<Vector2>();

        list.Add(bottom[0]);
        list.Add(top[0]);
        //填充2
        list.Add(bottom[1]);
        list.Add(top[1]);
        //添加3
        list.Add(bottom[2]);
        list.Add(top[2]);
        //添加4
        list.Add(bottom[3]);
        list.Add(top[3]);
        //5
        list.Add(bottom[4]);
        list.Add(top[4]);
        //填充6
        list.Add(bottom[5]);
        list.Add(top[5]);
        //添加7
        list.Add(bottom[6]);
        list.Add(top[6]);
        //添加8
        list.Add(bottom[7]);
        list.Add(top[7]);
        //添加9
        list.Add(bottom[8]);
        list.Add(top[8]);
        //添加10
        list.Add(bottom[9]);
        //----------
        DrawPolyline(CreateLineRenderer("right"), list);
        //播放位置
        playGameObject.transform.position = bottom[pointIndex];
        moving = true;
        Debug.Log(bottom[0].ToString() + "\t" + top[0].ToString());
    }

    /// <summary>
    /// A boundary step runs before each move. Forward movement stops when pointIndex reaches
    /// topCount (9): the player switches to reverse with index 8, starting from bottom[9]. Reverse
    /// movement stops when pointIndex drops to -1: the index is clamped to 0, the player snaps to
    /// bottom[0], and it walks forward again.
    /// </summary>
    private void Update()
    {
        if (pointIndex >= topCount)
        {
            reverseMovement = true;
            pointIndex = (topCount - 1);
        }

        if (pointIndex < 0)
        {
            pointIndex = 0;
            playGameObject.transform.position = bottom[pointIndex];
            reverseMovement = false;
        }

        if (runUp)
        {
            // 计算归一化插值因子 t
            elapsed += Time.deltaTime;
            // f runs from 0 to 1; t = 3f² − 2f³ eases in and out. For example, f = 0.25 gives t ≈
            // 0.156 and f = 0.5 gives t = 0.5.
            float f = Mathf.Clamp01(elapsed / duration);

            // 平滑步进
            float t = f * f * (3 - 2 * f);

            // 插值移动
            if (reverseMovement)
            {
                // In reverse the up leg starts from the next bottom point to the right, so this
                // tooth is walked backwards.
                playGameObject.transform.position = Vector2.Lerp(bottom[pointIndex + 1], top[pointIndex], t);
            }
            else
            {
                playGameObject.transform.position = Vector2.Lerp(bottom[pointIndex], top[pointIndex], t);
            }

            // Snaps to the exact endpoint. Any time past duration is dropped rather than carried
            // into the next leg.
            if (f >= 1f)
            {
                playGameObject.transform.position = top[pointIndex];
                runUp = false;
                elapsed = 0;
            }
        }
        else
        {
            // 计算归一化插值因子 t
            elapsed += Time.deltaTime;
            float f = Mathf.Clamp01(elapsed / duration);

            // 平滑步进
            float t = f * f * (3 - 2 * f);

            // 插值移动
            if (reverseMovement)
            {
                playGameObject.transform.position = Vector2.Lerp(top[pointIndex], bottom[pointIndex], t);
            }
            else
            {
                playGameObject.transform.position = Vector2.Lerp(top[pointIndex], bottom[pointIndex + 1], t);
            }

            if (f >= 1f)
            {
                // Ends at bottom[i] in reverse and at bottom[i+1] going forward, matching the Lerp
                // target above.
                playGameObject.transform.position = reverseMovement ? bottom[pointIndex] : bottom[pointIndex + 1];
                runUp = true;
                elapsed = 0;
                // In reverse the index goes down and the frame ends; going forward it goes up. In
                // both cases the boundary checks handle the new value on the next frame.
                if (reverseMovement)
                {
                    pointIndex--;
                    return;
                }

                pointIndex++;
            }
        }
    }

    /// <summary>
    /// Builds a separate, unparented two-point black line of width 0.02 with sorting order 100.
    /// </summary>
    void DrawLine(Vector2 from, Vector2 to)
    {
        var lineGO = new GameObject("Line");
        var lr = lineGO.AddComponent<LineRenderer>();
        lr.positionCount = 2;
        lr.sortingOrder = 100;
        lr.SetPosition(0, from);
        lr.SetPosition(1, to);
        lr.startWidth = lr.endWidth = 0.02f;
        lr.material = new Material(Shader.Find("Sprites/Default"));
        lr.startColor = lr.endColor = Color.black;
    }

    /// <summary>
    /// 返回按钮点击时要改变颜色的实心圆
    /// </summary>
    public override SpriteRenderer GetTargetSpriteRenderer()
    {
        // Returns null when playGameObject is unassigned.
        if (playGameObject != null)
        {
            return playGameObject.GetComponent<SpriteRenderer>();
        }

        return null;
    }
}
