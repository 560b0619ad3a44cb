using UnityEngine;
using UnityEngine.UI;

public class Paint : MonoBehaviour
{

    public string paintName;
    public int paletteIndex;
    private PuzzleManager puzzleManager;
    private Color paintColor;

    // Start is called before the first frame update
    void Start()
    {
        this.puzzleManager = GameObject.Find("PuzzleManager").GetComponent<PuzzleManager>();
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Fires only when both press and release land on this collider.
    /// </summary>
    public void OnMouseUpAsButton()
    {
        Debug.Log("Paint " + paletteIndex + " selected! " + paintName);
        // Sends this object's Image color; the paintColor field is never read.
        this.puzzleManager.SetCurrentColor(GetComponent<Image>().color);
    }
}
