using System.Collections;
using UnityEngine;

/// <summary>
/// Animates a transform's local scale and position from startScale and startPosition to the pose
/// the transform had when end values were captured. The animation waits a real-time delay first,
/// then runs over effectTime with a separate curve for scale and for position. With animateOnStart,
/// the capture happens in Start via RunAnimation; otherwise Awake captures it. At most one
/// animation coroutine runs at a time. Palette also reads positionCurve.
/// </summary>
public class JuicyUI : MonoBehaviour
{
    [Header("Booleans")]
    [Space(10)]
    public bool animateOnStart = false;
    public bool useOffset = false;

    [Header("Timing")]
    [Space(10)]
    public float effectTime = 1f;
    public float delay = 0f;

    [Header("Scale")]
    [Space(10)]
    public Vector3 startScale = Vector3.zero;
    public AnimationCurve scaleCurve;

    [Header("Position")]
    [Space(10)]
    public Vector3 startPosition = Vector3.zero;
    public AnimationCurve positionCurve;

    private Vector3 endScale = Vector3.zero;
    private Vector3 endPosition = Vector3.zero;
    private Vector3 fromPosition = Vector3.zero;

    private Coroutine currentCoroutine = null;

    void Awake()
    {
        if (!animateOnStart)
        { 
            SetupVariables();
        }
    }

    void Start()
    {
        if (animateOnStart)
        {
            RunAnimation();
        }
    }

    public void RunAnimation(bool isResettingVariables = true)
    {
        Debug.Log("Running an Animation");

        if (isResettingVariables)
        {
            SetupVariables();
        }

        // Stops any earlier run, so two coroutines never write the transform in alternate frames.
        CheckToStopCoroutine();
        currentCoroutine = StartCoroutine(Animation());
    }

    public void StopAnimation()
    {
        CheckToStopCoroutine();
    }

    /// <summary>
    /// Captures the transform's pose at call time as the end pose. With useOffset, startPosition is
    /// relative to that end: for example, an end of (100,0,0) and a start of (0,-50,0) give
    /// fromPosition (100,-50,0).
    /// </summary>
    void SetupVariables()
    {
            endScale = transform.localScale;
            endPosition = transform.localPosition;
            fromPosition = startPosition;

        if (useOffset)
        {
            fromPosition += endPosition;
        }
    }

    private void CheckToStopCoroutine()
    {
        if (currentCoroutine != null)
        {
            StopCoroutine(currentCoroutine);
        }
    }

    public IEnumerator Animation()
    {
        transform.localScale = startScale;
        transform.localPosition = fromPosition;

        // The start pose is applied before the delay, so the object holds that pose while it
        // waits; the wait uses unscaled time.
        yield return new WaitForSecondsRealtime(delay);

        float time = 0;
        float percent = 0;
        float lastTime = Time.realtimeSinceStartup;

        do
        {
            time += Time.realtimeSinceStartup - lastTime;
            // Real elapsed time over effectTime, clamped to 0–1, feeds both curves. LerpUnclamped
            // lets curve values above 1 overshoot the end pose.
            percent = Mathf.Clamp01(time / effectTime);
            lastTime = Time.realtimeSinceStartup;

            Vector3 tempScale = Vector3.LerpUnclamped(startScale, endScale, scaleCurve.Evaluate(percent));
            Vector3 tempPosition = Vector3.LerpUnclamped(fromPosition, endPosition, positionCurve.Evaluate(percent));

            transform.localScale = tempScale;
            transform.localPosition = tempPosition;

            yield return null;
        }
        while (percent < 1);

        // Snaps to the exact end pose in case the curves don't finish at 1.
        transform.localScale = endScale;
        transform.localPosition = endPosition;

        yield return null;
    }
}
