/*
 * Draws a standalone rows by cols grid centred on the world origin, filled with square cells that
 * toggle between defaultColor and clickedColor on mouse clicks. Start draws the lines first. It
 * then gives each cell its own 1 pixel sprite, a BoxCollider2D for mouse hits and a
 * CellClickHandler holding the colours.
 */
using UnityEngine;

public class SelectableGridRenderer : MonoBehaviour
{
    public int rows = 10;
    public int cols = 10;
    public float cellSize = 1f;
    public float lineWidth = 0.01f;
    public Color lineColor = Color.black;
    public Color defaultColor = Color.clear;
    public Color clickedColor = Color.green;

    void Start()
    {
        DrawGrid();
        CreateCells();
    }

    void DrawGrid()
    {
        GameObject gridParent = new GameObject("GridLines");
        // With 10 columns and cellSize 1 the left edge is at -5, and cols + 1 vertical lines run
        // from -5 to 5.
        float offsetX = -(cols * cellSize) / 2f;
        float offsetY = -(rows * cellSize) / 2f;

        for (int i = 0; i <= cols; i++)
        {
            Vector3 start = new Vector3(offsetX + i * cellSize, offsetY, 0);
            Vector3 end = new Vector3(offsetX + i * cellSize, offsetY + rows * cellSize, 0);
            CreateLine(start, end, gridParent.transform);
        }

        for (int i = 0; i <= rows; i++)
        {
            Vector3 start = new Vector3(offsetX, offsetY + i * cellSize, 0);
            Vector3 end = new Vector3(offsetX + cols * cellSize, offsetY + i * cellSize, 0);
            CreateLine(start, end, gridParent.transform);
        }
    }

    void CreateLine(Vector3 start, Vector3 end, Transform parent)
    {
        GameObject lineObj = new GameObject("Line");
        lineObj.transform.parent = parent;
        LineRenderer lr = lineObj.AddComponent<LineRenderer>();
        lr.startWidth = lineWidth;
        lr.endWidth = lineWidth;
        lr.material = new Material(Shader.Find("Sprites/Default"));
        lr.startColor = lineColor;
        lr.endColor = lineColor;
        lr.positionCount = 2;
        lr.useWorldSpace = true;
        lr.SetPosition(0, start);
        lr.SetPosition(1, end);
    }

    void CreateCells()
    {
        GameObject cellsParent = new GameObject("Cells");
        float offsetX = -(cols * cellSize) / 2f;
        float offsetY = -(rows * cellSize) / 2f;

        for (int y = 0; y < rows; y++)
        {
            for (int x = 0; x < cols; x++)
            {
                GameObject cell = new GameObject("Cell_" + x + "_" + y);
                cell.transform.parent = cellsParent.transform;
                // Cell centres sit half a cell in from the edge, so x = 0 gives -4.5 in the
                // example above; the name puts the column first.
                cell.transform.position = new Vector3(offsetX + (x + 0.5f) * cellSize, offsetY + (y + 0.5f) * cellSize, 0);

                SpriteRenderer sr = cell.AddComponent<SpriteRenderer>();
                // A new texture and sprite are created for every cell.
                sr.sprite = CreateSquareSprite();
                sr.color = defaultColor;
                Debug.Log(cell.name);
                // Sorting order -1 keeps cells behind the lines, which use the default order 0.
                sr.sortingOrder = -1;
                
                // Sliced mode lets sr.size set the drawn size directly, so the 1 pixel sprite,
                // 0.01 units at the default 100 pixels per unit, fills cellSize by cellSize.
                sr.drawMode = SpriteDrawMode.Sliced;
		
                sr.size = new Vector2(cellSize, cellSize);

                BoxCollider2D col = cell.AddComponent<BoxCollider2D>();
                col.size = new Vector2(cellSize, cellSize);

                CellClickHandler handler = cell.AddComponent<CellClickHandler>();
                handler.Init(sr, defaultColor, clickedColor);
            }
        }
    }

    Sprite CreateSquareSprite()
    {
        Texture2D tex = new Texture2D(1, 1);
        tex.SetPixel(0, 0, Color.white);
        tex.Apply();
        // The pivot is the centre, so the cell position marks its middle.
        return Sprite.Create(tex, new Rect(0, 0, 1, 1), Vector2.one * 0.5f);
    }
}

/// <summary>
/// Holds one cell's colours and flips between them on every mouse press; Init must run first, since
/// sr is only set there.
/// </summary>
public class CellClickHandler : MonoBehaviour
{
    private SpriteRenderer sr;
    private Color defaultColor;
    private Color clickedColor;
    private bool isClicked = false;

    public void Init(SpriteRenderer renderer, Color defaultCol, Color clickedCol)
    {
        sr = renderer;
        defaultColor = defaultCol;
        clickedColor = clickedCol;
    }

    /// <summary>
    /// Fired through the cell's collider; each press flips isClicked, so two presses restore
    /// defaultColor.
    /// </summary>
    void OnMouseDown()
    {
        isClicked = !isClicked;
        sr.color = isClicked ? clickedColor : defaultColor;
        Debug.Log("000000000000000");
    }
}
