/*
 * Lays out one panel's games as a six-column grid of square tiles sized to the content's width,
 * and makes each tile load its scene when clicked. GameMenuManager fills gameList right after
 * creating the panel, and Start then builds the grid from it.
 */
using System.Collections.Generic;
using script.utils;
using UnityEngine;
using UnityEngine.UI;

public class MenuPanelItemManager : MonoBehaviour
{
    [Header("设置")]
    public RectTransform content;

    public GameObject itemPrefab;
    public string jsonData; // 直接粘贴一段JSON字符串文本作为数据
    private Image _backgroundImage;
    public List<GameItemInfo> gameList;

    /// <summary>
    /// Grid constants in content pixels: six columns, 60 between tiles and 40 of padding on every
    /// edge.
    /// </summary>
    private int columns = 6;
    public int totalItems = 8;
    private float spacing = 60f;
    private float sideMargin = 200f;
    private float sidePadding = 40f;

    void Start()
    {
        // totalItems is overwritten from gameList, so the inspector value has no effect and
        // gameList must be set before Start.
        totalItems = gameList.Count;
        PopulateGrid();
    }

    private void PopulateGrid()
    {
        float contentWidth = content.rect.width; // 整个 Content 的可用宽度
        float totalHorizontalPadding = sidePadding * 2 + spacing * (columns - 1);
        // Tiles are square; e.g. a 1920-wide content gives (1920 - (80 + 300)) / 6 ≈ 256.7 per
        // tile.
        float itemWidth = (contentWidth - totalHorizontalPadding) / columns;

        // With 8 items this gives 2 rows, so the height below is 40 + 2 × 256.7 + 60 + 40 ≈ 653.3.
        int rows = Mathf.CeilToInt((float)totalItems / columns);

        // 计算总高度
        float totalRequiredHeight =
            sidePadding + // 顶部 padding
            rows * itemWidth + // 行的总高度
            (rows - 1) * spacing + // 行之间的间距
            sidePadding; // 底部 padding

        // 设置 Content 高度
        content.sizeDelta = new Vector2(content.sizeDelta.x, totalRequiredHeight);


        for (int i = 0; i < totalItems; i++)
        {
            int row = i / columns;
            int col = i % columns;

            GameObject item = Instantiate(itemPrefab, content);
            RectTransform rt = item.GetComponent<RectTransform>();

            // (可选) 添加点击事件
            Button button = item.GetComponent<Button>();
            if (button != null)
            {
                // Captured per iteration so each button opens its own entry.
                GameItemInfo itemInfo = gameList[i];
                button.onClick.AddListener(() => OnButtonClicked(itemInfo));
            }


            // 设置大小
            rt.sizeDelta = new Vector2(itemWidth, itemWidth);

            // 设置位置
            float x = sidePadding + col * (itemWidth + spacing) + itemWidth / 2;
            // Positions are tile centres measured right and down from the top-left; e.g. item 7 is
            // in row 1, column 1 and lands at (485, -485) with 256.7-wide tiles.
            float y = -sidePadding - row * (itemWidth + spacing) - itemWidth / 2;
            rt.anchoredPosition = new Vector2(x, y);

            // 设置内部图像等
            // 可在这里额外设置图像或文字内容
            Transform imageTransform = item.transform.Find("Image");
            if (imageTransform != null)
            {
                // 获取 RectTransform 组件
                var imageRect = imageTransform.GetComponent<RectTransform>();

                if (imageRect != null)
                {
                    // 设置缩放为 0.5 倍
                    imageRect.localScale = new Vector3(0.5f, 0.5f, 1f);
                }
                else
                {
                    Debug.LogWarning("子物体没有 RectTransform！");
                }
            }
            else
            {
                Debug.LogWarning("找不到名为 ‘Image’ 的子物体！");
            }
           

            // 只找自己和子物体的 Image，不查父对象
            Image image = null;
            Image[] icons = item.GetComponentsInChildren<Image>(true); // true = 包含 inactive

            // Takes the first Image in hierarchy order, inactive ones included, whose GameObject
            // carries the icon tag.
            foreach (var img in icons)
            {
                if (img.gameObject.CompareTag("icon"))
                {
                    image = img;
                    break;
                }
            }

            if (image != null)
            {
                // The icon field is a Resources path; if no sprite is found, the prefab's image
                // stays unchanged.
                var sprite = Resources.Load<Sprite>(gameList[i].icon);
                if (sprite != null)
                {
                    image.sprite = sprite;
                }

                RectTransform rect = image.GetComponent<RectTransform>();
                if (rect != null)
                {
                    // 按配置设置尺寸，未配置时默认 160
                    if (gameList[i].width == 0)
                    {
                        rect.sizeDelta = new Vector2(160f, 160f);
                    }
                    else
                    {
                        rect.sizeDelta = new Vector2(gameList[i].width, gameList[i].width);
                    }
                }
            }
        }
    }

    private void OnButtonClicked(GameItemInfo itemInfo)
    {
        Debug.Log("按钮被点击了！" + itemInfo.scene + "\t" + itemInfo.type);

        // The type is stored before the load so the next scene can read it from PlayerPrefs.
        PlayerPrefs.SetInt(Constants.HUMAN_TYPE, itemInfo.type);
        UnityEngine.SceneManagement.SceneManager.LoadScene(itemInfo.scene);
    }
}
