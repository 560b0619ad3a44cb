/*
 * Passes this object's Slider value to the main camera's BackgroundAudioManager as its maximum
 * audio level.
 */
using UnityEngine;
using UnityEngine.UI;

public class VolumeSlider : MonoBehaviour
{

    public void VolumeChanged()
    {
        Camera.main.GetComponent<BackgroundAudioManager>().SetMaxAudio(GetComponent<Slider>().value);
    }
}
