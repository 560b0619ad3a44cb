/*
 * Slides the palette between three local positions that Start derives from where the palette sits.
 * The hidden position is that spot, waiting is 55,85 further, and open is another 20,20 beyond.
 * Reveal and hide move between hidden and waiting in 1 s; open and close move between waiting and
 * open in 0.5 s. All moves are shaped by the JuicyUI component's positionCurve. Only one move
 * coroutine runs at a time, and open and close also stop JuicyUI's own animation so the two don't
 * fight over position. SetPaints fills the named paint swatches from a colour list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Palette : MonoBehaviour
{
    private JuicyUI juicy;

    /// <summary>
    /// Records whether the palette was last opened, so repeated OpenPalette or ClosePalette calls
    /// don't restart the same move.
    /// </summary>
    private bool isOpening;
    public const int MAX_PAINTS = 8;
    private Coroutine currentCoroutine;
    private Vector3 hiddenPosition;
    private Vector3 waitingPosition;
    private Vector3 openPosition;
    private Vector3 revealMovement; //from hidden to braodcast
    private Vector3 openMovement; //from broadcast to viewing position

    // Start is called before the first frame update
    void Start()
    {
        juicy = GetComponent<JuicyUI>();
        isOpening = false;
        revealMovement = new Vector3(55f, 85f, 0f);
        openMovement = new Vector3(20f, 20f, 0f);
        // For example, if the palette starts at (0,0,0), waiting is (55,85,0) and open is
        // (75,105,0).
        hiddenPosition = transform.localPosition;
        waitingPosition = transform.localPosition + revealMovement;
        openPosition = waitingPosition + openMovement;
    }

    // Update is called once per frame
    void Update()
    {

    }

    IEnumerator AnimateHidePalette()
    {
        // Each move starts from the current position, so interrupting one move with another
        // continues smoothly from wherever the palette is.
        Vector3 startPosition = transform.localPosition;
        Vector3 endPosition = hiddenPosition;
        float time = 0;
        float percent = 0;
        float lastTime = Time.realtimeSinceStartup;
        float effectTime = 1f;

        do
        {
            time += Time.realtimeSinceStartup - lastTime;
            percent = Mathf.Clamp01(time / effectTime);
            lastTime = Time.realtimeSinceStartup;

            // The curve value is the lerp factor at each real-time percent, and LerpUnclamped
            // allows overshoot past the end position.
            Vector3 tempPosition = Vector3.LerpUnclamped(startPosition, endPosition, juicy.positionCurve.Evaluate(percent));
            transform.localPosition = tempPosition;

            yield return null;
        }
        while (percent < 1);

        // Snaps to the exact end position in case the curve doesn't finish at 1.
        transform.localPosition = endPosition;

        yield return null;
    }

    IEnumerator AnimateRevealPalette()
    {
        Vector3 startPosition = transform.localPosition;
        Vector3 endPosition = waitingPosition;
        float time = 0;
        float percent = 0;
        float lastTime = Time.realtimeSinceStartup;
        float effectTime = 1f;

        do
        {
            time += Time.realtimeSinceStartup - lastTime;
            percent = Mathf.Clamp01(time / effectTime);
            lastTime = Time.realtimeSinceStartup;

            Vector3 tempPosition = Vector3.LerpUnclamped(startPosition, endPosition, juicy.positionCurve.Evaluate(percent));
            transform.localPosition = tempPosition;

            yield return null;
        }
        while (percent < 1);

        transform.localPosition = endPosition;

        yield return null;
    }

    IEnumerator AnimateOpenPalette()
    {
        Vector3 startPosition = transform.localPosition;
        Vector3 endPosition = openPosition;
        float time = 0;
        float percent = 0;
        float lastTime = Time.realtimeSinceStartup;
        // Opening and closing take half as long as revealing and hiding.
        float effectTime = 0.5f;

        do
        {
            time += Time.realtimeSinceStartup - lastTime;
            percent = Mathf.Clamp01(time / effectTime);
            lastTime = Time.realtimeSinceStartup;

            Vector3 tempPosition = Vector3.LerpUnclamped(startPosition, endPosition, juicy.positionCurve.Evaluate(percent));
            transform.localPosition = tempPosition;

            yield return null;
        }
        while (percent < 1);

        transform.localPosition = endPosition;

        yield return null;
    }

    IEnumerator AnimateClosePalette()
    {
        Vector3 startPosition = transform.localPosition;
        Vector3 endPosition = waitingPosition;
        float time = 0;
        float percent = 0;
        float lastTime = Time.realtimeSinceStartup;
        float effectTime = 0.5f;

        do
        {
            time += Time.realtimeSinceStartup - lastTime;
            percent = Mathf.Clamp01(time / effectTime);
            lastTime = Time.realtimeSinceStartup;

            Vector3 tempPosition = Vector3.LerpUnclamped(startPosition, endPosition, juicy.positionCurve.Evaluate(percent));
            transform.localPosition = tempPosition;

            yield return null;
        }
        while (percent < 1);

        transform.localPosition = endPosition;

        yield return null;
    }

    public void OpenPalette()
    {      
        // The move starts only on a change of state, but isOpening is set true either way.
        if(!isOpening)
        { 
            // JuicyUI may still be moving the same transform, so it is stopped before this
            // coroutine takes over.
            juicy.StopAnimation();
            CheckToStopCoroutine();
            currentCoroutine = StartCoroutine(AnimateOpenPalette());
        }

        isOpening = true;
    }

    public void ClosePalette()
    { 
        if(isOpening)
        {
            juicy.StopAnimation();
            CheckToStopCoroutine();
            currentCoroutine = StartCoroutine(AnimateClosePalette());
        }

        isOpening = false;
    }

    private void CheckToStopCoroutine()
    {
        if (currentCoroutine != null)
        {
            StopCoroutine(currentCoroutine);
        }
    }

    /// <summary>
    /// Moves the palette to the waiting position from wherever it is, leaving isOpening unchanged.
    /// </summary>
    public void MovePaletteIntoScene()
    {
        CheckToStopCoroutine();
       currentCoroutine = StartCoroutine(AnimateRevealPalette());
    }

    public void MovePaletteOutOfScene()
    {
        CheckToStopCoroutine();
        currentCoroutine = StartCoroutine(AnimateHidePalette());
    }

    /// <summary>
    /// A null list is ignored. Slots beyond the list's count are hidden, and colours past
    /// MAX_PAINTS are never shown. For example, three colours enable Paint_0 to Paint_2 with
    /// indices 0 to 2 and hide Paint_3 to Paint_7.
    /// </summary>
    public void SetPaints(List<Color> paints)
    {
        if (paints == null)
        {
            return;
        }

        for (int i = 0; i < Palette.MAX_PAINTS; ++i)
        {
            // Slots are looked up by name, and GameObject.Find only returns active objects, so
            // each of the eight Paint_ objects must be active in the scene.
            GameObject paint = GameObject.Find("Paint_" + i);
            Image image = paint.GetComponent<Image>();

            if (i < paints.Count)
            {
                image.enabled = true;
                image.color = paints[i];
                Paint paintScript = paint.GetComponent<Paint>();
                paintScript.paletteIndex = i;
            }
            else
            {
                image.enabled = false;
            }
        }
    }
}
