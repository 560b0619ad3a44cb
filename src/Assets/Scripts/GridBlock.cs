/*
 * Forwards paint input from one grid cell to the PuzzleManager, passing its column, row and
 * SpriteRenderer to SetBlockColor. That happens on a click, or when the pointer enters the cell
 * with the left button held. Input is ignored while isLookingForInput is false. Update re-enables
 * it once the "Gray Out" image is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class GridBlock : MonoBehaviour
{

    private PuzzleManager puzzleManager;
    private int col;
    private int row;
    private Image grayOut;
    public bool isLookingForInput = true;

    // Start is called before the first frame update
    void Start()
    {
        this.puzzleManager = GameObject.Find("PuzzleManager").GetComponent<PuzzleManager>();
        this.col = this.row = 0;

        // For a name like "Block_3_5", parts becomes ["3","5"], giving col 3 and row 5. A name
        // without a second part keeps 0,0, and non-numeric parts make int.Parse throw.
        string[] parts = this.name.Replace("Block_", string.Empty).Split('_'); 

        if(parts.Length > 1)
        {
            this.col = int.Parse(parts[0]);
            this.row = int.Parse(parts[1]);
        }

        this.grayOut = GameObject.Find("Gray Out").GetComponent<Image>();
    }

    private void Update()
    {
        if (grayOut.enabled == false && isLookingForInput == false)
        {
            isLookingForInput = true;
        }
    }

    void OnMouseEnter()
    {
        if (isLookingForInput && Input.GetMouseButton(0))
        {
            this.SetNewColor();
        }
    }

    private void OnMouseDown()
    {
        if (isLookingForInput)
        {
            this.SetNewColor();
        }
    }

    private void SetNewColor()
    {
        this.puzzleManager.SetBlockColor(this.col, this.row, GetComponent<SpriteRenderer>());
    }
}
