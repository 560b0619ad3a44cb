using UnityEngine;
using UnityEngine.UI;

public class SubGrid : MonoBehaviour
{
    PuzzleManager puzzleManager;
    public Vector3 initPosition, initScale;
    // to see if the sub grids are clickable or not
    // image - grayOut actually tell if something is clickable or not
    // Related to PuzzleManager bool areSubGridsClickable
    Image grayOut;
    public bool isLookingForInput = true;

    // Start is called before the first frame update
    void Start()
    {
        // Find only returns active objects named exactly "PuzzleManager" or "Gray Out"; otherwise
        // it returns null and GetComponent throws.
        puzzleManager = GameObject.Find("PuzzleManager").GetComponent<PuzzleManager>();
        // initial position is used for attemptPuzzle()
        initPosition = this.transform.localPosition;
        initScale = this.transform.localScale;

        grayOut = GameObject.Find("Gray Out").GetComponent<Image>();
    }

    private void Update()
    {
        //if the images are clickable (valid grids area is clicked)
        // AND the script is still not looking for input
        if (!grayOut.enabled && !isLookingForInput)
        {
            isLookingForInput = true;
        }
    }

    private void OnMouseUpAsButton()
    {
        if (isLookingForInput)
        {
            puzzleManager.SetSubPuzzle(GetIndex(), gameObject);
        }
    }

    public int GetIndex()
    {
        int index = 0;
        // Any name other than these four falls through to 0, the same index as Grid_TR.
        switch (this.name)
        {
            case "Grid_TR": index = 0; break;
            case "Grid_BR": index = 1; break;
            case "Grid_TL": index = 2; break;
            case "Grid_BL": index = 3; break;
            default: break;
        }
        return index;
    }
}
