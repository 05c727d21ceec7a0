/*
 * Shared static values: a string key and three game numbers, 0, 1 and 2.
 */
using UnityEngine;

namespace script.utils
{
    public class Constants
    {
        public static string HUMAN_TYPE = "HumanType";
		
		//游戏数据
		public static int GAME_RED = 0;
		
		public static int GAME_BLUE = 1;
		
		public static int GAME_TWO = 2;
        
    }
		
}
