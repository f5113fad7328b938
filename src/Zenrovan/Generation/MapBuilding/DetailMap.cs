/*
 * Fills a grid map with weighted random detail styles and spawns pooled prefabs one segment at a
 * time. GenerateRandomMap creates a generator from the seed's hash. CreateMap then picks a style
 * per cell from a list where each style index appears once per point of rarity, with emptySpace
 * extra outcomes that leave a cell empty. Each choice is written into the map as a style index or
 * an empty piece. SetDetail and RemoveDetail edit single cells and report the change through
 * MapUpdated.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

namespace Zenrovan.Generation.MapBuilding
{
    [CreateAssetMenu(menuName = "Scriptable Object/Generation/Detail Map")]
    public class DetailMap : GridMap
    {
        [Serializable]
        public class DetailStyle : PartStyle
        {
            [Tooltip("Ket that defines the area that this object will spawn in")]
            public string areaKey;

            [Tooltip("How we group the object (0 = none, 100 = lots)")]
            public int grouping = 50;
        }

        [SerializeField]
        [Tooltip("All of the objects on the map")]
        DetailStyle[] detailStyles;

        [Header("Styles")]
        [SerializeField, Range(0, 100)]
        [Tooltip("The amount of empty space to generate")]
        private int emptySpace = 10;

        public DetailStyle[] Styles => detailStyles;

        /// <summary>
        /// Spawns a pooled prefab for every filled cell of one square segment. The segment's
        /// coordinates times segmentSize give its first cell, so with segmentSize 8, segment (1,2)
        /// covers x 8 to 15 and z 16 to 23.
        /// </summary>
        public Poolable[] Spawn(int segmentIndex)
        {
            Stack<Poolable> poolables = new Stack<Poolable>();
            Int2 chunk = GetSegmentCoordinates(segmentIndex) * segmentSize;

            for (int x = chunk.x; x < chunk.x + segmentSize; x++)
            {
                for (int z = chunk.y; z < chunk.y + segmentSize; z++)
                {
                    int index = GetIndex(x, z);

                    if (map[index].notEmpty)
                    {
                        // The cell's id is the style index chosen during generation.
                        Poolable prefab = Styles[map[index].id].prefab.GetComponent<Poolable>();
                        poolables.Push(PoolManager.Spawn(prefab, GetPosition(x, z), GetRotation(x, z)));
                    }
                }
            }

            // ToArray on a Stack returns the last spawned object first.
            return poolables.ToArray();
        }

        public override void GenerateRandomMap()
        {
            DetailStyle[] mapStyles = new DetailStyle[Count];
            map = new MapBit[Count];
            psuedoRandom = new System.Random(seed.GetHashCode());

            // Create the map with styles
            CreateMap(mapStyles);

            // Apply the map information to our main map
            for (int i = 0; i < map.Length; i++)
            {
                if (mapStyles[i] != null)
                {
                    // Stores the style as a byte index into detailStyles.
                    AddMapPiece((byte)Array.IndexOf(detailStyles, mapStyles[i]), GetCoordinates(i));
                }
                else
                {
                    AddEmptyMapPiece(GetCoordinates(i));
                }
            }
        }

        public override Quaternion GetRotation(int x, int y)
        {
            // Rotation comes from the style's prefab, so every detail of one style faces the same
            // way.
            return Styles[map[GetIndex(x, y)].id].prefab.transform.rotation;
        }

        public void SetDetail(int x, int y, byte style)
        {
            map[GetIndex(x, y)] = new MapBit(style, 0);

            MapUpdated();
        }

        public void RemoveDetail(int x, int y)
        {
            map[GetIndex(x, y)] = new MapBit();

            MapUpdated();
        }

        public override void Clear()
        {
            map = null;
        }

        /// <summary>
        /// Fills the 'mapStyles' array with 'style' objects pulled from the weighted style odds
        /// </summary>
        private void CreateMap(DetailStyle[] mapStyles)
        {
            int[] chances = GetStyleOds();

            // Generate each segment
            for (int i = 0; i < Width; i++)
            {
                for (int j = 0; j < Length; j++)
                {
                    int index = GetIndex(i, j);

                    // Calculate the chance that anything will generate in this spot
                    int odds = psuedoRandom.Next(-emptySpace, chances.Length);

                    // odds runs from -emptySpace up to the length of chances, minus one, and
                    // negative values mean an empty cell. With emptySpace 10 and styles of rarity
                    // 3 and 1, chances is [0,0,0,1] and odds runs from -10 to 3. Of those 14
                    // values, 10 leave the cell empty, 3 pick style 0 and 1 picks style 1.
                    if (odds >= 0)
                    {
                        // Get a random part from the list of chances
                        byte styleIndex = (byte)chances[odds];

                        // Convert this part into its style
                        mapStyles[index] = detailStyles[styleIndex];
                    }
                    else
                    {
                        mapStyles[index] = null;
                    }
                }
            }
        }

        /// <summary>
        /// A style with rarity 0 never enters the list and so is never chosen.
        /// </summary>
        private int[] GetStyleOds()
        {
            List<int> styleOds = new List<int>();

            for (int i = 0; i < detailStyles.Length; i++)
            {
                for (int j = 0; j < detailStyles[i].rarity; j++)
                {
                    styleOds.Add(i);
                }
            }

            return styleOds.ToArray();
        }
    }
}
