/*
 * One square of the link grid. It stores its row and column, forwards clicks and pointer entries
 * to the LGridGameManager given in Init, and tracks whether a start or end bug object is attached
 * through SetMonster. Init must run before any pointer event, since game is only set there.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(SpriteRenderer))]
[RequireComponent(typeof(BoxCollider2D))]
public class LCell : MonoBehaviour, IPointerClickHandler,IPointerEnterHandler
{
    public int row;
    public int col;
    public GameObject monsterVisual; // 挂怪物的位置
    public bool HasMonster { get; private set; }
    
    private LGridGameManager game;
    private SpriteRenderer sr;

    public GameObject bkg;

    public void Init(LGridGameManager gm, int r, int c, float size)
    {
        game = gm; row = r; col = c;
        sr = GetComponent<SpriteRenderer>();
        sr.sprite = null;            // 格子无精灵（或用极淡底色）
        // baseColor is white with alpha 0, so the cell itself stays invisible; field initializers
        // run before Init, so it is already set here.
        sr.color = baseColor;
        transform.localScale = Vector3.one * size;
        // 碰撞体用于点击
        var col2D = GetComponent<BoxCollider2D>();
        // The collider is 1 by 1 in local units, so the transform scale makes it exactly size by
        // size in the world.
        col2D.size = Vector2.one;
        col2D.isTrigger = true;
    }

    public void SetMonster(GameObject bugObject,bool isStart)
    {
        monsterVisual = bugObject;
        HasMonster = true;
        monsterVisual.name = isStart ? "start" : "end";
        gameObject.name = isStart? $"Cell_Start_{row}_{col}": $"Cell_End_{row}_{col}";
    }
    
    public void ResetVisual()
    {
        // Clears the flag but keeps the monsterVisual reference, which setBkgVisible with reset
        // still uses to hide the attached bug object.
        HasMonster = false;
        if (sr == null) sr = GetComponent<SpriteRenderer>();
        sr.sprite = null;
        sr.color  = baseColor;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        game.OnCellClicked(this);   // 将点击事件交给总控
    }
    
    private Color baseColor = new Color(1f, 1f, 1f, 0f); // 带透明度的白色




    public void setBkgVisible(bool b,bool reset = false)
    {
        // Showing the background always recolours it green; reset also hides the attached bug
        // object.
        bkg.SetActive(b);
        if (b)
        {
            bkg.GetComponent<SpriteRenderer>().color = Color.green;
        }

        if (reset)
        {
            if (monsterVisual != null)
            {
                monsterVisual.SetActive(false);
            }
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        game.OnPointerEnter(this);
    }
}
