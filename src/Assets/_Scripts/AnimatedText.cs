/*
 * Shows a line of dialogue in a speech bubble. NewDialogue stops any running animation and starts
 * a coroutine that fades the bubble in if needed and reveals the characters over dialogueSpeed
 * seconds while the bob animator's isTalking flag is on. When afterDuration is positive, the
 * coroutine then waits that long and fades the bubble out. Timing uses Time.realtimeSinceStartup,
 * so the animation keeps running when Time.timeScale is zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AnimatedText : MonoBehaviour {
    const float DEFAULT_SPEED = 1f;
    const float TEXTBOX_POP_IN_OUT = 0.25f;
    public float dialogueSpeed;
    public AnimationCurve speedCurve;
    public Animator bobAnimator;

    Image textBubble;
    TMP_Text textComponent;
    IEnumerator coroutine;

    void Start() {
        // The text is found by a scene path built from this object's name, so a child named
        // TextMeshPro Text must sit under an object with that exact name, or GetComponent is
        // called on a null result.
        textComponent = GameObject.Find(name + "/TextMeshPro Text").GetComponent<TMP_Text>();
        textBubble = GetComponent<Image>();
    }

    /// <summary>
    /// Restarts the typewritting effect and prints a new line
    /// </summary>
    public void NewDialogue(string line, float afterDuration = 0f) {
        // Stopping first keeps two coroutines from writing the same text and alpha at once; the
        // stopped run never invokes its callback, and the field is overwritten by the new one.
        if (coroutine != null) {
            StopCoroutine(coroutine);
        }
        StartTypewriting(line, afterDuration);
    }

    void StartTypewriting(string line, float afterDuration) {
        // The callback clears the field when a run ends on its own, so a later NewDialogue has
        // nothing to stop.
        coroutine = TypewriteText(line, dialogueSpeed, afterDuration, () => coroutine = null);
        StartCoroutine(coroutine);
    }

    IEnumerator TypewriteText(string line, float duration, float afterDuration, System.Action finishedCallback = null) {
        textComponent.text = line;
        textComponent.maxVisibleCharacters = 0;
        var time = 0f;
        var percent = 0f;
        float lastTime = Time.realtimeSinceStartup;

        // fade in (if first time)
        if (!textBubble.enabled || textBubble.color.a < 1f) {
            // This branch runs when the bubble is hidden or partly transparent, and it always
            // starts from alpha 0, so a bubble caught mid-fade-out jumps to invisible before
            // fading back in.
            float startAlpha = 0f;
            float endAlpha = 1f;
            textBubble.color = new Color(textBubble.color.r, textBubble.color.g, textBubble.color.b, 0f);
            textComponent.color = new Color(textComponent.color.r, textComponent.color.g, textComponent.color.b, 0f);
            textBubble.enabled = true;
            textComponent.enabled = true;
            do {
                time += Time.realtimeSinceStartup - lastTime;
                percent = Mathf.Clamp01(time / TEXTBOX_POP_IN_OUT);
                lastTime = Time.realtimeSinceStartup;
                Vector2 newAlpha = Vector2.LerpUnclamped(
                    new Vector2(startAlpha, 0f),
                    new Vector2(endAlpha, 0f),
                    speedCurve.Evaluate(percent));
                textBubble.color = new Color(textBubble.color.r, textBubble.color.g, textBubble.color.b, newAlpha.x);
                textComponent.color = new Color(textComponent.color.r, textComponent.color.g, textComponent.color.b, newAlpha.x);
                yield return null;
            }
            while (percent < 1f);
        }
        // If the fade-in branch was skipped, the bubble was already enabled at full alpha, so this
        // only confirms it.
        textBubble.color = new Color(textBubble.color.r, textBubble.color.g, textBubble.color.b, 1f);
        textComponent.color = new Color(textComponent.color.r, textComponent.color.g, textComponent.color.b, 1f);

        // typewrite
        time = 0f;
        float startNumChars = 0f;
        float endNumChars = line.Length;
        bobAnimator.SetBool("isTalking", true);
        do {
            time += Time.realtimeSinceStartup - lastTime;
            // Example: with a 20-character line, dialogueSpeed 2 and a linear speedCurve, one
            // second in gives (int)(20 × 0.5) = 10 visible characters; the do-while always yields
            // at least one frame.
            percent = Mathf.Clamp01(time / duration);
            lastTime = Time.realtimeSinceStartup;
            Vector2 tempVisibleChars = Vector2.LerpUnclamped(
                new Vector2(startNumChars, 0f),
                new Vector2(endNumChars, 0f),
                speedCurve.Evaluate(percent)
            );
            textComponent.maxVisibleCharacters = (int)tempVisibleChars.x;
            yield return null;
        } while (percent < 1f);
        // Sets the exact final count in case the curve's value at 1 is not exactly 1.
        textComponent.maxVisibleCharacters = (int)endNumChars;
        bobAnimator.SetBool("isTalking", false);

        // fade out
        if (afterDuration > 0f) {

            // delay before fade out
            time = 0f;
            percent = 0f;
            lastTime = Time.realtimeSinceStartup;
            do {
                time += Time.realtimeSinceStartup - lastTime;
                percent = Mathf.Clamp01(time / afterDuration);
                lastTime = Time.realtimeSinceStartup;
                yield return null;
            } while (percent < 1f);

            time = 0f;
            percent = 0f;
            lastTime = Time.realtimeSinceStartup;
            float startAlpha = 1f;
            float endAlpha = 0f;
            do {
                time += Time.realtimeSinceStartup - lastTime;
                percent = Mathf.Clamp01(time / TEXTBOX_POP_IN_OUT);
                lastTime = Time.realtimeSinceStartup;
                Vector2 newAlpha = Vector2.LerpUnclamped(
                    new Vector2(startAlpha, 0f),
                    new Vector2(endAlpha, 0f),
                    speedCurve.Evaluate(percent));
                textBubble.color = new Color(textBubble.color.r, textBubble.color.g, textBubble.color.b, newAlpha.x);
                textComponent.color = new Color(textComponent.color.r, textComponent.color.g, textComponent.color.b, newAlpha.x);
                yield return null;
            }
            while (percent < 1f);
            // Disabling both makes the next NewDialogue take the fade-in branch again.
            textBubble.enabled = false;
            textComponent.enabled = false;
        }

        if (finishedCallback != null)
            finishedCallback.Invoke();
    }
}
