/*
 * Forwards arrow keys, Space and left mouse clicks to a RootPlayer's virtual move and fire
 * methods. Unity calls Update only while this component is enabled, so Enable and Disable switch
 * input on and off without the player's code.
 */
using UnityEngine;

/// <summary>
/// 启用时把方向键、空格和触摸转给玩家（不依赖玩家自己的 Update）
/// </summary>
public class InputControl : MonoBehaviour
{
    public RootPlayer player;

    public void Enable()
    {
        enabled = true;
    }

    public void Disable()
    {
        enabled = false;
    }

    void Update()
    {
        // With no player assigned, input is ignored.
        if (player == null) return;
        if (Input.GetKeyDown(KeyCode.LeftArrow)) player.MoveLeft();
        if (Input.GetKeyDown(KeyCode.RightArrow)) player.MoveRight();
        if (Input.GetKeyDown(KeyCode.UpArrow)) player.MoveUp();
        if (Input.GetKeyDown(KeyCode.DownArrow)) player.MoveDown();
        if (Input.GetKeyDown(KeyCode.Space)) player.actionFire();
        if (Input.GetMouseButtonDown(0))
        {
            // A click stores its screen position before firing, so actionFire can tell it from
            // Space, which leaves touchPos as it was.
            player.touchPos = Input.mousePosition;
            player.actionFire();
        }
    }
}
