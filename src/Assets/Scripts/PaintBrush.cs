using UnityEngine;
using UnityEngine.EventSystems;

public class PaintBrush : MonoBehaviour
{
    public GameObject paint;

    // Start is called before the first frame update
    void Start()
    {
        // The brush object follows the mouse in place of the system cursor.
        Cursor.visible = false;
    }

    // Update is called once per frame
    void Update()
    {
        Vector2 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        // ScreenToWorldPoint returns the camera's z, so z is reset to 0.
        this.transform.position = new Vector3(mousePos.x, mousePos.y, 0);
    }

    public void DisplayPaint(bool hasColor)
    {
        this.paint.GetComponent<UnityEngine.UI.Image>().enabled = hasColor;
    }

    public void SetPaint(Color color)
    {
        this.paint.GetComponent<UnityEngine.UI.Image>().color = color;
    }
}
