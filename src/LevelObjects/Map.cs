using UnityEngine;

namespace LevelObjects
{
    /// <summary>
    /// The level's grid of width x height cells of cellSize, with its blocked cells.
    /// </summary>
    public class Map : MonoBehaviour
    {
        public int width;
        public int height;
        public float cellSize = 1;
        public Vector2[] blockedCells = new Vector2[0];

        public bool isBlocked(int x, int y)
        {
            foreach (Vector2 cell in blockedCells)
            {
                if (cell.x == x && cell.y == y)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The cell's centre at ground height.
        /// </summary>
        public Vector3 GetCellPos(int x, int y)
        {
            return new Vector3(x * cellSize + cellSize / 2f, 0, y * cellSize + cellSize / 2f);
        }
    }
}
