/*
 * Random helpers for building game data: unique fixed-size groups of numbers, paired
 * LinkGameDataItem lists mixed by ShuffleList, and two distinct indices. Only
 * GenerateUniqueGroupArray uses System.Random; the others use UnityEngine.Random.
 */
using System.Collections.Generic;
using UnityEngine;
using script.tongshi;

namespace script.utils{
    public class Utils
    {
		 // 生成一个包含唯一组合且元素在指定范围内的数组
        public static int[] GenerateUniqueGroupArray(int length, int minValue, int maxValue, int groupSize)
        {
            // On any rejected input the method logs and returns null, so callers must check for
            // null.
            if (length % groupSize != 0)
            {
                Debug.Log("数组长度必须是分组大小的整数倍");
				return null;
            }

            int[] resultArray = new int[length];
            HashSet<string> usedGroups = new HashSet<string>();
            // Counts the distinct groups, since each of groupSize slots takes one value from the
            // range: minValue 0, maxValue 2 and groupSize 2 give 3^2 = 9.
            int possibleGroups = (int)Mathf.Pow((maxValue - minValue + 1), groupSize);

            // 确保有足够的组合来填充数组
            int numberOfGroups = length / groupSize;
            if (numberOfGroups > possibleGroups)
            {
                Debug.Log("要求的唯一组数超过了可能的组合数");
				return null;
            }

            System.Random rand = new System.Random();

            for (int i = 0; i < numberOfGroups; i++)
            {
                int[] currentGroup;
                string currentGroupString;
                int attempts = 0;

                // 生成一个尚未使用的唯一组，元素值在指定范围内
                do
                {
                    currentGroup = new int[groupSize];
                    for (int j = 0; j < groupSize; j++)
                    {
                        currentGroup[j] = rand.Next(minValue, maxValue + 1);
                    }

                    // Groups are compared through their comma-joined text, so order matters and
                    // 1,2 and 2,1 count as different groups.
                    currentGroupString = string.Join(",", currentGroup);
                    attempts++;

                    // The retry count restarts for each group, so one group that collides for 1000
                    // draws aborts the whole array.
                    if (attempts >= 1000)
                    {
                        Debug.Log("无法生成足够多的唯一组");
						return null;
                    }

                } while (usedGroups.Contains(currentGroupString));

                // 记录新组并放入数组中
                usedGroups.Add(currentGroupString);
                for (int j = 0; j < groupSize; j++)
                {
                    resultArray[i * groupSize + j] = currentGroup[j];
                }
            }

            return resultArray;
        }
		
		public static void ShuffleList<T>(List<T> list)
    {
        int n = list.Count;
        while (n > 1) // 只要还有超过1个元素就需要继续交换
        {
            n--; // 最后一个索引（每次减少1）
            int k = Random.Range(0, n + 1); // 生成0到n的随机索引
            T value = list[k]; // 交换当前位置元素和随机选择位置的元素
            list[k] = list[n]; // 将最后一个未被排序的元素放在随机选择的位置
            list[n] = value; // 将原来的随机选择的元素放在最后的位置
        }
    }
		
		public static List<LinkGameDataItem> GenerateSequence(int length, int max)
    {
        // 创建一个空数组
        int[] array = new int[length];

        // 创建哈希集合用来跟踪已使用的索引
        HashSet<int> usedIndices = new HashSet<int>();

        // 填充数组中的0到max-1的值
        for (int i = 0; i < max;)
        {
            // Each value from 0 to max-1 gets its own distinct index, so max must not exceed
            // length or this loop cannot finish.
            int randomIndex = UnityEngine.Random.Range(0, length);

            if (!usedIndices.Contains(randomIndex))
            {
                array[randomIndex] = (i++); // 只有索引未被使用时才递增i
                usedIndices.Add(randomIndex);
            }
        }

        // 填充剩余的0到max-1的值
        for (int i = 0; i < length; i++)
        {
            if (!usedIndices.Contains(i))
            {
                array[i] = UnityEngine.Random.Range(0, max);
            }
        }

        // 将数组转换为类的列表
        List<LinkGameDataItem> itemList = new List<LinkGameDataItem>();
        for (int i = 0; i < array.Length; i++)
        {
            itemList.Add(new LinkGameDataItem(i, array[i]));
            // Every slot yields a pair: index i with type t, and index i+length with type t+max.
            // With length 2, max 2 and array [1,0], the items are (0,1),(2,3),(1,0),(3,2) before
            // shuffling.
            itemList.Add(new LinkGameDataItem(i + length, array[i] + max));
        }

        // 打乱顺序
        ShuffleList(itemList);

        return itemList;
    }
		
		public static (int, int) GenerateTwoDifferentRandomNumbers(int max)
    {
        int randomNumber1 = UnityEngine.Random.Range(0, max);
        int randomNumber2;

        // Redraws until the values differ, so max must be at least 2 for this loop to end.
        do
        {
            randomNumber2 = UnityEngine.Random.Range(0, max);
        } while (randomNumber2 == randomNumber1); // 确保第二个数不同于第一个数

        return (randomNumber1, randomNumber2);
    }
		
    }
}
