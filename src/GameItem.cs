/*
 * Serializable record pairing a name with a list of GameItemInfo entries.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GameItem
{
    public string name;
    public List<GameItemInfo> gameList;
}
