using UnityEngine;

/// <summary>
/// This class handles saving the init, row start and col start for each pixel during the rush mechanic
/// This class is used in PuzzleManager.
/// Note: This script is attached in pixel group (not individual pixel) due to the coordinates split
/// </summary>
public class PuzzlePixel : MonoBehaviour
{
    /// <summary>
    /// END_ROW keeps INIT_POSITION's y and END_COL keeps its x, so rows run along x and columns
    /// along y.
    /// </summary>
    public static Vector3 INIT_POSITION = new Vector3(-0.231f, 0.472f, 0);
    public static Vector3 END_ROW = new Vector3(0.229f, 0.472f, 0);
    public static Vector3 END_COL = new Vector3(-0.231f, 0.01f, 0);
    void Awake()
    {
        
    }

}
