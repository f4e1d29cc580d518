using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The selection screen's buttons, on the dungeon list's grandparent.
/// </summary>
public class scene_dungeonselector : MonoBehaviour
{
    public Button btnNotRedy;
    public Button btnRedy;
    public Button btnStart;
    public Button btnBuy;
}
