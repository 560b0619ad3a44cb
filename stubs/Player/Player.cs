// Stands in for the Unity player and the game's scene (no .unity file is written): it makes the scene's objects
// that ../shared/GAME.md lists, PuzzleManager last, runs the frame loop through the Unity stand-in, and takes
// pointer commands on standard input until the input ends or the game quits.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Player
{
    // The largest side a puzzle may have; each quarter has clue lines for half of it
    const int MAX_SIDE = 10;
    static bool quit;
    static GameObject hovered;

    static Player()
    {
        Application.quitting += () => quit = true;
    }

    public static void Main()
    {
        Start();
        string line;
        while (!quit && (line = Console.ReadLine()) != null) Command(line);
    }

    // Loads the scene and runs its first frame, in which the scripts start
    public static void Start()
    {
        quit = false;
        hovered = null;
        Engine.Load(BuildScene);
        Engine.Frame();
    }

    public static void Command(string line)
    {
        string[] words = line.Trim().Split(' ', 2);
        string argument = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0])
        {
            case "click": Drag(argument); break;
            case "drag": Drag(argument.Split(' ', StringSplitOptions.RemoveEmptyEntries)); break;
            case "hover": Hover(Find(argument)); break;
            case "slide":
                int cut = argument.LastIndexOf(' ');
                var slider = Find(argument.Substring(0, Math.Max(cut, 0)))?.GetComponent<Slider>();
                if (slider != null) slider.value = float.Parse(argument.Substring(cut + 1), CultureInfo.InvariantCulture);
                break;
            case "wait":
                // Each frame adds the fixed simulated step to the waited time, so a wait runs a
                // set number of frames and takes no real time. In Unity, frames follow the clock
                // and the step varies.
                for (float waited = 0; waited < float.Parse(argument, CultureInfo.InvariantCulture); waited += Time.deltaTime) Engine.Frame();
                break;
            case "show":
                foreach (var gameObject in argument == "" ? Engine.SceneRoots() : new[] { Find(argument) })
                    if (gameObject != null) Show(gameObject.transform);
                break;
            case "": return;
            default: Console.WriteLine("unknown command: " + line); return;
        }
        Engine.Frame();
    }

    static GameObject Find(string path)
    {
        var gameObject = GameObject.Find(path);
        if (gameObject == null) Console.WriteLine("no object " + path);
        return gameObject;
    }

    static bool TakesPointer(GameObject gameObject)
    {
        var collider = gameObject.GetComponent<BoxCollider2D>();
        // An enabled Image counts as taking the pointer here, so OnMouseDown and the other OnMouse
        // messages go to it. In Unity those messages come only from colliders, and UI images get
        // the pointer through the event system instead.
        return collider != null ? collider.enabled : gameObject.GetComponent<Image>()?.enabled == true;
    }

    // Presses on the first object, moves over the others with the button held and releases; a click when there is one
    static void Drag(params string[] paths)
    {
        var first = Find(paths[0]);
        if (first == null) return;
        Input.mousePosition = first.transform.position;
        Input.mouseButtonHeld = true;
        if (TakesPointer(first)) first.SendMessage("OnMouseDown");
        var last = first;
        foreach (var path in paths.Skip(1))
        {
            Engine.Frame();
            last = Find(path);
            if (last == null) break;
            Input.mousePosition = last.transform.position;
            // Moving on sends OnMouseEnter to each new object but no OnMouseExit to the one just
            // left. Unity sends OnMouseExit as the pointer leaves a collider.
            if (TakesPointer(last)) last.SendMessage("OnMouseEnter");
        }
        Engine.Frame();
        Input.mouseButtonHeld = false;
        // Only OnMouseUpAsButton is sent on release, and only when the drag ends on the pressed
        // object. Unity also sends OnMouseUp to the pressed object on every release, and
        // OnMouseDrag on each frame while the button is held.
        if (last != first || !TakesPointer(first)) return;
        first.SendMessage("OnMouseUpAsButton");
        var button = first.GetComponent<Button>();
        if (button != null && button.enabled) button.onClick.Invoke();
    }

    // The pointer leaves the object before and those above it, and enters this one and those above it
    static void Hover(GameObject target)
    {
        List<GameObject> before = Ancestors(hovered), after = Ancestors(target);
        foreach (var gameObject in before.Except(after)) gameObject.GetComponent<EventTrigger>()?.OnPointerExit(new BaseEventData());
        if (target != null) Input.mousePosition = target.transform.position;
        foreach (var gameObject in after.Except(before)) gameObject.GetComponent<EventTrigger>()?.OnPointerEnter(new BaseEventData());
        hovered = target;
    }

    static List<GameObject> Ancestors(GameObject gameObject)
    {
        var list = new List<GameObject>();
        for (var transform = gameObject?.transform; transform != null; transform = transform.parent) list.Add(transform.gameObject);
        return list;
    }

    // What a screen would show: each enabled sprite, image and text, and each audio source and animator
    static void Show(Transform transform)
    {
        string path = string.Join("/", Ancestors(transform.gameObject).Select(o => o.name).Reverse());
        foreach (var component in transform.gameObject.GetComponents<Component>())
        {
            string shown = component switch
            {
                SpriteRenderer sprite when sprite.enabled => $"sprite {sprite.sprite?.name} {sprite.color}",
                Image image when image.enabled => $"image {image.color}",
                Text text when text.enabled => $"text \"{text.text}\" {text.color}",
                TMP_Text text when text.enabled => $"text \"{text.text.Substring(0, Math.Min(text.text.Length, text.maxVisibleCharacters))}\" {text.color}",
                AudioSource audio => $"audio {audio}",
                Animator animator => $"animator isTalking {animator.GetBool("isTalking")}",
                _ => null
            };
            if (shown != null) Console.WriteLine($"{path}: {shown} at {transform.position} scale {transform.lossyScale}");
        }
        for (int i = 0; i < transform.childCount; i++) Show(transform.GetChild(i));
    }

    static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        var child = new GameObject(name, components);
        child.transform.parent = parent.transform;
        return child;
    }

    static void Hide<T>(GameObject gameObject) where T : Behaviour => gameObject.GetComponent<T>().enabled = false;

    static AnimationCurve Linear() => AnimationCurve.Linear(0f, 0f, 1f, 1f);

    static void BuildScene()
    {
        var camera = new GameObject("Main Camera", typeof(Camera), typeof(BackgroundAudioManager)) { tag = "MainCamera" };
        var audio = camera.GetComponent<BackgroundAudioManager>();
        audio.TitleScreenSong = new AudioClip { name = "Title" };
        audio.MenuScreenSong = new AudioClip { name = "Menu" };
        audio.PuzzleSong = new AudioClip { name = "Puzzle" };
        audio.fadeCurve = Linear();
        audio.CrossfadeDuration = 1f;

        var backdrop = new GameObject("Backdrop", typeof(SpriteRenderer));

        var files = Directory.GetFiles(Application.streamingAssetsPath, "*.json").Select(Path.GetFileName).OrderBy(file => file, StringComparer.Ordinal).ToList();
        for (int i = 0; i < files.Count; i++)
        {
            var canvas = new GameObject("Puzzle_" + i, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Puzzle));
            canvas.transform.localPosition = new Vector3(-3f + 2f * i, 0f);
            canvas.GetComponent<Puzzle>().puzzleData = files[i];
            Child(canvas, "Easel", typeof(SpriteRenderer));
        }

        foreach (var name in new[] { "Grid_TR", "Grid_BR", "Grid_TL", "Grid_BL" })
        {
            var grid = new GameObject(name, typeof(BoxCollider2D), typeof(SubGrid)) { tag = "Grid" };
            grid.transform.localPosition = new Vector3(name[6] == 'R' ? 0.9f : -0.9f, name[5] == 'T' ? 0.9f : -0.9f);
            var numberCanvas = Child(grid, "Number Canvas");
            for (int i = 0; i < MAX_SIDE / 2; i++)
                foreach (var line in new[] { "Col", "Row" })
                {
                    var numbers = Child(numberCanvas, "Number" + line + "_" + i);
                    numbers.transform.localPosition = line == "Col" ? new Vector3(0.32f * i, 0.4f) : new Vector3(-0.4f, -0.32f * i);
                    for (int j = 0; j < Palette.MAX_PAINTS; j++)
                    {
                        var circle = Child(numbers, "Number_Circle_0_" + j, typeof(Image));
                        circle.tag = "ColorNumberCircle";
                        circle.transform.localPosition = line == "Col" ? new Vector3(0f, 0.1f * j) : new Vector3(-0.1f * j, 0f);
                        Hide<Image>(circle);
                        var number = Child(circle, "Number_0_" + j, typeof(Text));
                        number.tag = "ColorNumber";
                        Hide<Text>(number);
                    }
                }
        }

        var palette = new GameObject("Palette", typeof(Palette), typeof(JuicyUI), typeof(EventTrigger));
        palette.transform.localPosition = new Vector3(-120f, -140f);
        palette.GetComponent<JuicyUI>().positionCurve = Linear();
        foreach (var (id, call) in new[] { (EventTriggerType.PointerEnter, (Action)palette.GetComponent<Palette>().OpenPalette), (EventTriggerType.PointerExit, palette.GetComponent<Palette>().ClosePalette) })
        {
            var entry = new EventTrigger.Entry { eventID = id };
            entry.callback.AddListener(eventData => call());
            palette.GetComponent<EventTrigger>().triggers.Add(entry);
        }
        for (int i = 0; i < Palette.MAX_PAINTS; i++)
        {
            var paint = Child(palette, "Paint_" + i, typeof(Image), typeof(Paint));
            paint.transform.localPosition = new Vector3(10f * i, 0f);
            Hide<Image>(paint);
        }

        var brush = new GameObject("PaintBrush", typeof(PaintBrush));
        brush.GetComponent<PaintBrush>().paint = Child(brush, "Paint", typeof(Image));
        Hide<Image>(brush.GetComponent<PaintBrush>().paint);

        var bob = new GameObject("Bob", typeof(Animator), typeof(JuicyUI));
        bob.transform.localPosition = new Vector3(-4f, -3f);
        var popIn = bob.GetComponent<JuicyUI>();
        popIn.animateOnStart = true;
        popIn.startScale = Vector3.zero;
        popIn.scaleCurve = popIn.positionCurve = Linear();

        var textBox = new GameObject("Text Box", typeof(Image), typeof(AnimatedText));
        Hide<Image>(textBox);
        var dialogue = textBox.GetComponent<AnimatedText>();
        dialogue.dialogueSpeed = 1f;
        dialogue.speedCurve = Linear();
        dialogue.bobAnimator = bob.GetComponent<Animator>();
        Hide<TMP_Text>(Child(textBox, "TextMeshPro Text", typeof(TMP_Text)));

        new GameObject("ClockText", typeof(TMP_Text));
        var backArrow = new GameObject("Back Arrow", typeof(Image), typeof(Button));
        new GameObject("Help Button", typeof(Image), typeof(Button));
        Hide<Image>(new GameObject("Gray Out", typeof(Image)));
        var volume = new GameObject("Volume Slider", typeof(Slider), typeof(VolumeSlider));
        volume.GetComponent<Slider>().value = 1f;
        volume.GetComponent<Slider>().onValueChanged.AddListener(value => volume.GetComponent<VolumeSlider>().VolumeChanged());
        var exit = new GameObject("Exit Button", typeof(Image), typeof(Button));

        var pixel = Engine.Prefab(new GameObject("pixel", typeof(SpriteRenderer)) { tag = "PuzzlePixel" });
        var block = Engine.Prefab(new GameObject("block", typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(GridBlock)) { tag = "Block" });
        var blockOutline = Engine.Prefab(new GameObject("blockOutline", typeof(SpriteRenderer), typeof(BlockOutline)) { tag = "BlockOutline" });
        var borders = blockOutline.GetComponent<BlockOutline>();
        borders.bottomBorder = new Sprite { name = "bottomBorder" };
        borders.rightBorder = new Sprite { name = "rightBorder" };
        borders.bothBorders = new Sprite { name = "bothBorders" };

        var manager = new GameObject("PuzzleManager", typeof(PuzzleManager)).GetComponent<PuzzleManager>();
        manager.puzzlePixel = pixel;
        manager.block = block;
        manager.blockOutline = blockOutline;
        manager.backdrop = backdrop;
        backArrow.GetComponent<Button>().onClick.AddListener(manager.GoBack);
        exit.GetComponent<Button>().onClick.AddListener(manager.ExitGame);
    }
}
