/*
 * Runs a path-drawing puzzle on a rows by cols grid of LCell objects centred on the world origin,
 * with grid lines and two bug objects on two different random cells. Pressing a bug cell starts a
 * path, and entering further cells while pressed appends each one once. Reaching the other bug
 * cell sends the path to LPathValidator. A valid path plays a particle and sound, then after 0.5
 * seconds adds a point and rebuilds the board with new bug positions; an invalid path is cleared
 * so the player can try again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = System.Random;

public class LGridGameManager : RootPlayer
{
    [Header("Grid")]
    public int rows = 10;
    public int cols = 10;
    float cellSize = 0.5f;
    [Range(0.001f, 0.1f)]
    float lineWidth = 0.01f;
    public Color lineColor = Color.black;

    [Header("Prefabs & Assets")]
    public GameObject cellPrefab;
    public LineRenderer pathLinePrefab;

    private LCell[,] grid;
    private Vector2 origin;
    private LCell startMonster, endMonster;
    private LineRenderer activePathLine;
    private List<LCell> currentPath = new();

    private bool isTouch = false;

    public GameObject itemPrefab;
    
    private GameObject startObject,endObject;
    public ParticleSystem particleItem;

    public override void Start()
    {
        base.Start();
        if (cellPrefab == null)
        {
            Debug.LogError("请给 GridGameManager 绑定 cellPrefab（含 Cell 脚本）。");
            return;
        }
        if (isMobile)
        {
            // Set before BuildGrid, which reads cellSize and lineWidth.
            cellSize = 0.8f;
            lineWidth = 0.02f;
        }

        // Order matters: the bug objects and the grid must exist before PlaceTwoMonsters, and
        // ResetPathLine creates the LineRenderer that UpdatePathLine later writes to.
        initMonster();
        BuildGrid();
        PlaceTwoMonsters();
        ResetPathLine();
        initTimeAndScoreText();
        initTopButton(1,false);
        AudioManager.Instance?.PlayMusic(AudioManager.CIRCLE_BKG);
    }

    private void initMonster()
    {
        // The two bug objects are created once and reused on every placement; they stay hidden
        // until PlaceTwoMonsters moves and activates them.
        startObject = Instantiate(itemPrefab, transform);
        RongHeItem rongHeItem = startObject.GetComponent<RongHeItem>();
        rongHeItem.initData("tablelink/bug");
        float scale = 0.03f;
        rongHeItem.transform.localScale = new Vector3(scale,scale,1);
        startObject.SetActive(false);
        endObject =  Instantiate(itemPrefab, transform);
        RongHeItem rongHeItem2 = endObject.GetComponent<RongHeItem>();
        rongHeItem2.initData("tablelink/bug");
        rongHeItem2.transform.localScale = new Vector3(scale,scale,1);
        endObject.SetActive(false);
    }

    // ---------- 生成与绘制网格 ----------
    void BuildGrid()
    {
        grid = new LCell[rows, cols];

        // 以左下为原点
        origin = new Vector2(-cols * cellSize * 0.5f + cellSize * 0.5f,
            -rows * cellSize * 0.5f + cellSize * 0.5f);

        // 创建格子
        Transform cellsRoot = new GameObject("Cells").transform;
        cellsRoot.SetParent(transform, false);

        for (int r = 0; r < rows; r++)
        {
            for (int c = 0; c < cols; c++)
            {
                Vector2 pos = origin + new Vector2(c * cellSize, r * cellSize);
                // Instantiate with a position and parent places the cell at that world position.
                // With 10 columns and cellSize 0.5, origin.x = -2.5 + 0.25 = -2.25, so column 9
                // sits at 2.25 and the grid is symmetric about x = 0.
                var go = Instantiate(cellPrefab, pos, Quaternion.identity, cellsRoot);
                go.name = $"Cell_{r}_{c}";
                var cell = go.GetComponent<LCell>();
                cell.Init(this, r, c, cellSize);
                grid[r, c] = cell;
            }
        }

        // 绘制细格线
        Transform linesRoot = new GameObject("GridLines").transform;
        linesRoot.SetParent(transform, false);

        float width = cols * cellSize, height = rows * cellSize;
        // 计算边框的左下角坐标
        Vector3 leftBottom = new Vector3(origin.x - cellSize * 0.5f, 
            origin.y - cellSize * 0.5f, 0f);
        // 横向线
        for (int r = 0; r <= rows; r++)
        {
            Vector3 start = leftBottom + new Vector3(0, r * cellSize, 0);
            Vector3 end   = leftBottom + new Vector3(width, r * cellSize, 0);
            CreateLine(linesRoot, start, end);
        }
        // 纵向线
        for (int c = 0; c <= cols; c++)
        {
            Vector3 start = leftBottom + new Vector3(c * cellSize, 0, 0);
            Vector3 end   = leftBottom + new Vector3(c * cellSize, height, 0);
            CreateLine(linesRoot, start, end);
        }
    }

    void CreateLine(Transform parent, Vector3 a, Vector3 b)
    {
        var lrGO = new GameObject("Line");
        lrGO.transform.SetParent(parent, false);

        // Each grid line is a separate GameObject with a two-point LineRenderer and its own new
        // material instance, coloured lineColor at both ends.
        var lr = lrGO.AddComponent<LineRenderer>();
        lr.positionCount = 2;
        lr.SetPositions(new[] { a, b });

		// 设置线宽
        lr.startWidth = lr.endWidth = lineWidth;

        
		// 使用世界坐标，而不是局部坐标
		lr.useWorldSpace = true;
		// 设置Material
        lr.material = new Material(Shader.Find("Sprites/Default"));
		// 设置起点/终点到同一个颜色值
        lr.startColor = lr.endColor = lineColor;

		// 将线条放置在所有格子的上层
		lr.sortingOrder = 1000;

    }

    // ---------- 两只怪物 ----------
    void PlaceTwoMonsters()
    {
        
        // The first cell is picked freely and the second is rerolled until it differs, so the grid
        // needs at least two cells for the loop to end.
        Random rnd = new Random();
        int r1 = rnd.Next(rows);
        int c1 = rnd.Next(cols);

        // 随机选择格子
        int r2, c2;
        do { 
            r2 = rnd.Next(rows); 
            c2 = rnd.Next(cols); 
        } while (r1 == r2 && c1 == c2); // 保证不同格子

        startMonster = grid[r1, c1];
        endMonster   = grid[r2, c2];

        // Both placements reuse the same two bug objects from initMonster, which are moved onto
        // their cells and then shown.
        startMonster.SetMonster(startObject, true);
        startObject.transform.position = startMonster.transform.position;
        endMonster.SetMonster(endObject, false);
        endObject.transform.position = endMonster.transform.position;
        startObject.SetActive(true);
        endObject.SetActive(true);
    }


    public void OnCellClicked(LCell cell)
    {
        // Only an empty path can start, and only on a cell holding a bug, which may be either the
        // start or the end one; once a path exists, clicks change nothing.
        if (currentPath.Count == 0)
        {
            Debug.Log("OnCellClicked2");
            if (!cell.HasMonster) return;
            currentPath.Add(cell);
            cell.setBkgVisible(true);
            UpdatePathLine();
            isTouch = true;
        }
        else
        {
            if (currentPath.Contains(cell))
            {
                return;
            }
        }
    }
    
    public void OnPointerEnter(LCell cell)
    {
        // Cells entered while isTouch is set are highlighted even if already in the path but
        // appended only the first time, so moving back over the path does not shorten it.
        if (isTouch)
        {
            cell.setBkgVisible(true);
            if (!currentPath.Contains(cell))
            {
                currentPath.Add(cell);                   // 只添加一次，避免重复
            }
            UpdatePathLine();

            // The path is finished when the end bug cell is its last cell, or when a path begun on
            // the end cell reaches the start cell, so it can be drawn in either direction.
            if ((cell == endMonster && 
                 currentPath[currentPath.Count -1] == endMonster)||
                (cell == startMonster && currentPath[0] == endMonster)
                )
            {
                bool success =  LPathValidator.IsStraightOrOneTurn(currentPath);
                // Cleared before acting on the result, so further pointer entries are ignored
                // during the half-second success delay.
                isTouch = false;
                if (success)
                {
                    particleItem.gameObject.SetActive(true);
                    particleItem.gameObject.transform.position = currentPath[^1]
                        .transform.position;
                    particleItem.Play();
                    AudioManager.Instance?.playEffect(AudioManager.SUCCESS_EFFECT);
                    // The score and board reset wait half a second while the particle plays; reset
                    // then picks new bug cells.
                    StartCoroutine(DoAfterDelay(0.5f, () => {
                        score += 1;
                        AudioManager.Instance?.playEffect(AudioManager.COIN_EFFECT);
                        updateScore();
                        reset();
                        particleItem.gameObject.SetActive(false);
                    }));
                }
                else
                {
                    // On failure the bugs stay where they are; only highlights, the path and the
                    // line are cleared.
                    foreach (var item in currentPath)
                    {
                        item.setBkgVisible(false);
                    }
                    AudioManager.Instance?.playEffect(AudioManager.FAILED_EFFECT);
                    isTouch = false;
                    currentPath.Clear();
                    UpdatePathLine();
                }
            }
        }
    }

    // ---------- 辅助 ----------
    bool IsAdjacent4(LCell a, LCell b)
    {
        // True only for orthogonal neighbours: (2,3) and (2,4) qualify, (2,3) and (3,4) do not.
        return (a.row == b.row && Mathf.Abs(a.col - b.col) == 1) ||
               (a.col == b.col && Mathf.Abs(a.row - b.row) == 1);
    }

    void ResetPathLine()
    {
        // The path LineRenderer is instantiated once and reused; later calls only empty it and the
        // path.
        if (activePathLine == null)
        {
            activePathLine = Instantiate(pathLinePrefab, transform);
        }
        activePathLine.positionCount = 0;
        currentPath.Clear();
    }

    void UpdatePathLine()
    {
        // Mirrors currentPath point for point; an empty path draws nothing.
        activePathLine.positionCount = currentPath.Count;
        for (int i = 0; i < currentPath.Count; i++)
            activePathLine.SetPosition(i, currentPath[i].transform.position);
    }

    /// <summary>
    /// Clears bug flags, places new bugs and empties the path, but unlike reset it does not hide
    /// cell highlights.
    /// </summary>
    public void Restart()
    {
        // 清除格内图标
        foreach (var cell in grid)
            cell.ResetVisual();

        // 随机重新放两只怪物
        PlaceTwoMonsters();

        // 清除路径线
        ResetPathLine();
    }

    private void reset()
    {
        isTouch = false;
        currentPath.Clear();
        UpdatePathLine();
        // Highlights and the shared bug objects are hidden on every cell before PlaceTwoMonsters
        // reactivates the two objects; in the other order the newly placed bugs would be hidden.
        foreach (var t in grid)
        {
            t.setBkgVisible(false,true);
            t.ResetVisual();
        }
        PlaceTwoMonsters();
    }
    
    /// <summary>
    /// WaitForSeconds counts scaled game time, so the callback comes later if Time.timeScale is
    /// lowered.
    /// </summary>
    IEnumerator DoAfterDelay(float delay, Action action)
    {
        // 等待指定的秒数
        yield return new WaitForSeconds(delay);

        // 执行传入的回调函数
        action?.Invoke();
    }
}
