using UnityEngine;

public class Puzzle : MonoBehaviour
{
    PuzzleManager puzzleManager;
    // the puzzle's file name in StreamingAssets, such as "Tree.json"
    public string puzzleData;

    // Start is called before the first frame update
    void Start()
    {
        puzzleManager = GameObject.Find("PuzzleManager").GetComponent<PuzzleManager>();
    }

    private void OnMouseUpAsButton()
    {
        puzzleManager.NewPuzzle(puzzleData);
    }
}
