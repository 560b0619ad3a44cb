// Stand-in for Unity's built-in components and attributes: SpriteRenderer, BoxCollider2D, AudioSource, Animator,
// the AudioClip and Sprite assets (blank placeholders with a name), and Tooltip, SerializeField, Header and Space.
// Nothing is drawn or heard here; each keeps the state that the scripts set.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class SpriteRenderer : Behaviour
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class BoxCollider2D : Behaviour
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop, mute, playOnAwake = true;
        bool playing, paused;

        public bool isPlaying => playing;

        public void Play()
        {
            playing = true;
            paused = false;
        }

        public void Stop() => playing = paused = false;

        public void Pause()
        {
            paused = playing;
            playing = false;
        }

        public void UnPause()
        {
            playing |= paused;
            paused = false;
        }

        /// <summary>
        /// Unity's ToString gives the object's name and type, while this one reports the clip, the
        /// volume and the playback state.
        /// </summary>
        public override string ToString() => FormattableString.Invariant(
            $"{clip?.name} volume {volume:F2} {(playing ? "playing" : paused ? "paused" : "stopped")}{(mute ? " muted" : "")}");
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        /// <summary>
        /// Any name is stored here, while Unity's Animator keeps only the parameters its controller
        /// defines and warns on any other.
        /// </summary>
        public void SetBool(string name, bool value) => bools[name] = value;

        public bool GetBool(string name) => bools.TryGetValue(name, out var value) && value;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height) { }
    }
}
