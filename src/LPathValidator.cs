/*
 * Checks a drawn cell path: every step must move to a 4-neighbour, and the direction may change at
 * most once.
 */
using System.Collections.Generic;
using UnityEngine;

public static class LPathValidator
{
    /// <summary>
    /// 直线或仅 1 次拐弯：
    ///   - 移动只能是上下左右的单步（曼哈顿距离 == 1）
    ///   - 方向变化最多 1 次
    /// </summary>
    public static bool IsStraightOrOneTurn(List<LCell> path)
    {
        // An empty or single-cell path is never valid.
        if (path == null || path.Count < 2)
            return false;

        var dirs = new List<Vector2Int>();

        // 取连续两格的差值 → 方向
        for (int i = 1; i < path.Count; i++)
        {
            int dr = path[i].row - path[i - 1].row;
            int dc = path[i].col - path[i - 1].col;

            // 必须严格单步且不斜：|dr| + |dc| == 1
            if (Mathf.Abs(dr) + Mathf.Abs(dc) != 1)
                return false;

            // 统一成 -1/0/1 方便比较
            dirs.Add(new Vector2Int(Mathf.Clamp(dr, -1, 1),
                                     Mathf.Clamp(dc, -1, 1)));
        }
        
        // For example, (0,0),(0,1),(0,2),(1,2) gives directions (0,1),(0,1),(1,0), one turn, so
        // true; a reversal such as (0,1) then (0,-1) also counts as a turn.
        int turns = 0;
        for (int i = 1; i < dirs.Count; i++)
        {
            if (dirs[i] != dirs[i - 1])
            {
                turns++;
                if (turns > 1)          // 拐两次及以上直接失败
                    return false;
            }
        }
        
        return true;
    }
}
