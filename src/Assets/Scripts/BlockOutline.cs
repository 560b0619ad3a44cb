/*
 * Holds three border sprites set in the inspector; no behaviour.
 */
using UnityEngine;

public class BlockOutline : MonoBehaviour
{
    public Sprite bottomBorder;
    public Sprite rightBorder;
    public Sprite bothBorders;
}
