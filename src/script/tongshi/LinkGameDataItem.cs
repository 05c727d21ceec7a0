/*
 * Data record for one link game item: a position index, a type number and a scale, each reachable
 * through a lowercase auto-property and a capitalised property over it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static script.utils.Utils;
using System;

namespace script.tongshi{
    [System.Serializable]
    public class LinkGameDataItem
    {
        public int index { get; set; }
        public int type { get; set; }

        public float scale { get; set; }
        
        public LinkGameDataItem(int index, int type)
        {
            this.index = index;
            this.type = type;
        }

        public int Index
        {
            get { return index; }
            set { index = value; }
        }

        public int Type
        {
            get { return type; }
            set { type = value; }
        }

        /// <summary>
        /// The constructor does not set scale, so it stays 0 until assigned.
        /// </summary>
        public float Scale
        {
            get { return scale; }
            set { scale = value; }
        }
    }
}
