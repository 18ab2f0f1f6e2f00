// The player: does the engine's part for the scripts in src/. It builds the scene of SCENE.md
// with the real classes (setting serialized fields by reflection, as the engine does from the
// scene file), runs the frame loop at 60 frames a second, and passes typed commands as input.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Drives the frame loop by hand: Main builds the scene, then keeps running at most one queued
/// console line and one frame, so each command lands between two frames. Execute, Find, Frame and
/// BuildScene are public. realTime stays false unless Main runs, and then Frame runs frames back to
/// back with no sleeping.
/// </summary>
public static class Player
{
    /// <summary>
    /// Fixed game step of one sixtieth of a second. Every engine frame gets it however long the
    /// frame really took, and wait divides by it to turn seconds into a frame count.
    /// </summary>
    const float FrameTime = 1 / 60f;
    /// <summary>Set by Main: frames are paced at 60 a second of real time.</summary>
    static bool realTime;
    /// <summary>
    /// Real time since the class was first used; only Frame's pacing reads it.
    /// </summary>
    static readonly Stopwatch clock = Stopwatch.StartNew();
    /// <summary>
    /// Real-time second, on clock, at which the next frame is due; Frame moves it forward by one
    /// step on each call.
    /// </summary>
    static double nextFrame;

    static void Main()
    {
        // Set before BuildScene, whose last step runs a frame, so that first frame is paced as
        // well.
        realTime = true;
        BuildScene();
        // Hand-over between the reader thread and the loop: Console.ReadLine blocks, so it runs on
        // its own thread and frames keep coming while nobody types.
        var lines = new BlockingCollection<string>();
        // A background thread does not keep the process alive on its own.
        new Thread(() =>
        {
            for (string line; (line = Console.ReadLine()) != null;) lines.Add(line);
            // Marks the end of input (ReadLine gave null), which lets the loop below finish.
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();
        // IsCompleted turns true only once adding is complete and the queue is empty, so every
        // line read before the end of input still runs.
        while (!lines.IsCompleted)
        {
            // TryTake does not wait: with no line queued the loop just runs a frame. At most one
            // command runs per loop pass, so lines pasted together run at least one frame apart.
            if (lines.TryTake(out var line))
            {
                // A failing command is logged and the loop goes on; Execute itself lets exceptions
                // through.
                try { Execute(line); }
                catch (Exception e) { UnityEngine.Debug.LogException(e); }
            }
            Frame();
        }
        // Ends the process with code 0 once input has ended and every queued line has run.
        Environment.Exit(0);
    }

    public static void Frame()
    {
        // Without realTime, frames run as fast as the code allows, so 'wait 10' ends almost at
        // once in real time while game time still moves 10 seconds.
        if (realTime)
        {
            // The deadline moves one step per frame but never falls more than 0.1 s behind the
            // clock. After a stall the loop runs only about six frames (0.1 / (1/60)) without
            // sleeping, not every frame it missed. E.g. deadline 1.000 s and clock 2.000 s give
            // nextFrame = max(1.0167, 1.9) = 1.9; the wait is negative and the frame runs at once.
            nextFrame = Math.Max(nextFrame + FrameTime, clock.Elapsed.TotalSeconds - 0.1);
            // Milliseconds left, truncated toward zero by the cast: 16.9 ms left gives a 16 ms
            // sleep.
            int wait = (int)((nextFrame - clock.Elapsed.TotalSeconds) * 1000);
            if (wait > 0) Thread.Sleep(wait);
        }
        // Game time always advances by exactly FrameTime, whatever real time did.
        Engine.Frame(FrameTime);
    }

    /// <summary>Runs one typed command (see the README); a script's exception is thrown.</summary>
    public static void Execute(string line)
    {
        // At most four words, the fourth keeping the rest of the line: 'call X M two words' gives
        // call, X, M and 'two words'.
        var words = line.Trim().Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
        // A blank line does nothing and runs no frame.
        if (words.Length == 0) return;
        // Everything after the second word, spaces kept: 'set fileNameInput my image' gives 'my
        // image'. It is null when the line has fewer than three words.
        string rest = words.Length > 2 ? line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries)[2] : null;
        switch (words[0])
        {
            // Seconds to frames, rounded: 'wait 1' runs 60 frames, 'wait 0.01' runs round(0.6) = 1
            // frame and 'wait 0' runs none. A command missing a word throws
            // IndexOutOfRangeException, which Main logs.
            case "wait":
                for (int i = Mathf.RoundToInt(Number(words[1]) / FrameTime); i > 0; i--) Frame();
                break;
            // Screen position in pixels with z 0. It stays until the next mouse command, and no
            // frame runs here.
            case "mouse":
                Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]), 0);
                break;
            // The button stays down across frames until 'up'. GetMouseButtonDown is true only in
            // the first frame after 'down', since Input.EndFrame copies the state at each frame's
            // end.
            case "down":
            case "up":
                Input.SetMouseButton(int.Parse(words[1]), words[0] == "down");
                break;
            // A tap: the key is down for exactly one frame, so GetKey and GetKeyDown are both true
            // in it, and it is up again before the next command.
            case "key":
                Input.SetKey(Key(words[1]), true);
                Frame();
                Input.SetKey(Key(words[1]), false);
                break;
            // The key stays down over any number of frames until 'release', e.g. 'hold LeftShift'
            // then 'wait 1'.
            case "hold":
            case "release":
                Input.SetKey(Key(words[1]), words[0] == "hold");
                break;
            // The axis value is seen by one frame only, then set back to 0, like one turn of the
            // wheel.
            case "scroll":
                Input.SetAxis("Mouse ScrollWheel", Number(words[1]));
                Frame();
                Input.SetAxis("Mouse ScrollWheel", 0);
                break;
            // The first of input field, slider and dropdown found on the object takes the value. A
            // field gets the text as typed, a slider an invariant float and a dropdown an int
            // option index.
            case "set":
                var target = Find(words[1]);
                if (target.GetComponent<TMP_InputField>() is TMP_InputField field) field.text = rest;
                else if (target.GetComponent<Slider>() is Slider slider) slider.value = Number(rest);
                else target.GetComponent<TMP_Dropdown>().value = int.Parse(rest);
                break;
            // The fourth word, if any, is passed as the one argument; without it, a method with no
            // parameters is looked for.
            case "call":
                Call(Find(words[1]), words[2], words.Length > 3 ? words[3] : null);
                break;
            // Handlers on the object itself run, not those on its children, each with a new empty
            // event. No frame runs, so anything a handler delays shows only after a wait.
            case "enter":
                foreach (var handler in Find(words[1]).components.OfType<IPointerEnterHandler>()) handler.OnPointerEnter(new PointerEventData());
                break;
            case "exit":
                foreach (var handler in Find(words[1]).components.OfType<IPointerExitHandler>()) handler.OnPointerExit(new PointerEventData());
                break;
            // Show's lines already end with newlines.
            case "show":
                Console.Write(Show());
                break;
            default:
                throw new ArgumentException("unknown command: " + words[0]);
        }
    }

    /// <summary>
    /// Invariant culture: the decimal separator is '.', whatever the machine's locale, so '0.5'
    /// reads the same everywhere.
    /// </summary>
    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    /// <summary>
    /// The name must match a KeyCode member with its case, e.g. LeftShift; an unknown name throws
    /// ArgumentException.
    /// </summary>
    static KeyCode Key(string name) => (KeyCode)Enum.Parse(typeof(KeyCode), name);

    /// <summary>NAME is the first scene object of that name, NAME#N the Nth active one.</summary>
    public static GameObject Find(string name)
    {
        // Without '#', the first match in Engine.objects counts, inactive objects included. With
        // '#', only active scene objects count, parents before children, numbered from 1:
        // 'xPlus#2' is the second active xPlus.
        var parts = name.Split('#');
        // '#0' or a number past the last match makes ElementAtOrDefault return null, which leads
        // to the error below. A non-number after '#' throws FormatException.
        var found = parts.Length == 1
            ? Engine.objects.FirstOrDefault(o => o.name == name)
            : Engine.Scene.Where(o => o.name == parts[0]).ElementAtOrDefault(int.Parse(parts[1]) - 1);
        return found ?? throw new ArgumentException("no object " + name);
    }

    /// <summary>What a persistent call bound to the method does: one argument at most, bool,
    /// int, float or string.</summary>
    static void Call(GameObject target, string method, string argument)
    {
        // The parameter count to look for is decided only by whether an argument was given.
        int count = argument == null ? 0 : 1;
        // Components are tried in order. Within one, the first public method GetMethods returns
        // with that name and parameter count is used.
        foreach (var component in target.components)
        {
            var info = component.GetType().GetMethods().FirstOrDefault(m => m.Name == method && m.GetParameters().Length == count);
            if (info == null) continue;
            var type = count == 0 ? null : info.GetParameters()[0].ParameterType;
            // A string stays as typed, a float goes through Number, and any other type goes
            // through Convert.ChangeType: 'true' for bool, '3' for int. A text that doesn't
            // convert throws before anything is invoked.
            object value = type == null ? null : type == typeof(string) ? argument
                : type == typeof(float) ? Number(argument) : Convert.ChangeType(argument, type, CultureInfo.InvariantCulture);
            // Invoke wraps the method's own exception in TargetInvocationException. Rethrowing the
            // inner one through ExceptionDispatchInfo keeps its type and stack trace, so the
            // caller sees the script's exception.
            try { info.Invoke(component, value == null ? null : new[] { value }); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            return;
        }
        // Reached when no component has a public method with that name and count, e.g. an argument
        // given to a method that takes none.
        throw new ArgumentException($"no method {method} with {count} argument(s) on {target.name}");
    }

    /// <summary>The screen as text: a line for each active element that shows something.</summary>
    static string Show()
    {
        var screen = new System.Text.StringBuilder();
        // Active elements only, parents before children; an element with nothing to describe
        // prints no line.
        foreach (var element in Engine.Scene)
        {
            var shown = element.components.Select(Describe).Where(d => d != null).ToList();
            if (shown.Count > 0) screen.AppendLine(element.name + ": " + string.Join(", ", shown));
        }
        var camera = Camera.main;
        // The position is cast to Vector2, dropping z.
        screen.AppendLine($"camera {(Vector2)camera.transform.position} size {camera.orthographicSize} background {camera.backgroundColor}");
        // The ?. counts objects without a SpriteRenderer as having no sprite.
        screen.AppendLine("fractal sprites " + Engine.Scene.Count(o => o.GetComponent<SpriteRenderer>()?.sprite != null));
        return screen.ToString();
    }

    /// <summary>
    /// One description per component, or null for kinds not shown. The first matching case wins, so
    /// an Image with a sprite is named by its sprite and one without by its colour.
    /// </summary>
    static string Describe(Component component)
    {
        switch (component)
        {
            // Newlines are escaped so each element stays on one output line.
            case TextMeshProUGUI label: return $"text \"{label.text.Replace("\n", "\\n")}\"";
            case TMP_InputField field: return $"field \"{field.text}\"";
            case Slider slider: return "slider " + slider.value;
            case TMP_Dropdown dropdown: return "dropdown " + dropdown.value;
            case Image image when image.sprite != null:
                // A sprite with an empty name shows as its texture size, such as 256x128.
                return "sprite " + (image.sprite.name != "" ? image.sprite.name : $"{image.sprite.texture.width}x{image.sprite.texture.height}");
            case Image image: return "colour " + image.color;
            // At most two decimals: 0.333 shows as 0.33 and 1 as 1.
            case CanvasGroup group: return $"alpha {group.alpha:0.##}";
            default: return null;
        }
    }

    /// <summary>Builds the scene of SCENE.md from an empty one and runs its first frame.</summary>
    public static void BuildScene()
    {
        // Everything is cleared first, so calling BuildScene again starts a fresh scene at time 0.
        Engine.Reset();
        Screen.SetResolution(800, 450, false);

        // Prefabs, kept out of the running scene.
        var fractalImage = Prefab("FractalImage");
        fractalImage.AddComponent<SpriteRenderer>();
        // The prefab and its Background child each get a SpriteRenderer; Show counts active
        // objects whose SpriteRenderer has a sprite.
        Element("Background", fractalImage).AddComponent<SpriteRenderer>();

        var gradientKey = Prefab("GradientKey");
        // The Image is added while the values are built, before Add adds GradientKey, so myImage
        // is a component already on the prefab.
        Add<GradientKey>(gradientKey, new { myImage = gradientKey.AddComponent<Image>() });

        var fileEntry = Prefab("FileEntry");
        // Each fileType lists its extensions without a dot, JPEG with two. Every icon and the
        // three special sprites are blank named placeholders.
        Add<filePrefabScript>(fileEntry, new
        {
            textReference = Text("Name", fileEntry, ""),
            iconReference = Element("Icon", fileEntry).AddComponent<Image>(),
            filesTypes = new List<fileType> { FileType("PNG", "png"), FileType("JPEG", "jpg", "jpeg"), FileType("TGA", "tga"), FileType("EXR", "exr") },
            typeNotFound = Blank("typeNotFound"),
            disk = Blank("disk"),
            directory = Blank("directory"),
        });
        var noFile = Prefab("NoFile");
        // A null name puts the text on the prefab itself rather than on a child.
        Text(null, noFile, "Dossier vide");
        var noAccess = Prefab("NoAccess");
        Text(null, noAccess, "Accès refusé");
        var exportError = Prefab("ExportError");
        Text(null, exportError, "Erreur lors de l'export");

        var loader = Prefab("Loader");
        Add<loaderScript>(loader, new
        {
            fill1 = Element("fill1", loader).transform,
            fill2 = Element("fill2", loader).transform,
            canvasGroup = loader.AddComponent<CanvasGroup>(),
            label = Text("label", loader, ""),
            textBeforePercents = "Calcul",
            tweenType = LeanTweenType.linear,
            tweenSpeed = 0.1f,
        });

        var holdMessage = Prefab("HoldMessage");
        // Starts fully transparent.
        holdMessage.AddComponent<CanvasGroup>().alpha = 0;
        Text(null, holdMessage, "Maj: plus vite, Ctrl: plus lentement");

        // The interface, under the canvas.
        var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
        // The tooltip starts inactive as well as transparent, so Scene and show leave it out until
        // it is activated.
        var tooltip = Element("tooltipObject", canvas);
        tooltip.AddComponent<CanvasGroup>().alpha = 0;
        tooltip.SetActive(false);
        Add<TooltipMain>(canvas, new
        {
            mainCanvas = canvas.GetComponent<Canvas>(),
            tooltipObject = tooltip,
            tooltipHeader = Text("tooltipHeader", tooltip, ""),
            tooltipText = Text("tooltipText", tooltip, ""),
            delay = 0.5f,
            margin = 10f,
        });
        // Positions are in pixels of the 800 by 450 screen; Trigger makes each button a 100 by 30
        // rect.
        Trigger("switchTypeButton", canvas, new Vector2(400, 420), "Type de fractale", "Passer de Mandelbrot à Julia", TooltipMain.TooltipPos.up);
        Trigger("exportButton", canvas, new Vector2(740, 420), "Exporter", "Enregistrer l'image", TooltipMain.TooltipPos.left);

        // Kept by name so the four x and y buttons can be handed to interfaceManager below.
        var buttons = new Dictionary<string, AddSubButton>();
        // Each tuple is name, field name, component and speed. The x and y buttons give only the
        // component, the others only a field name, and each minus button has its plus button's
        // speed negated.
        foreach (var (name, fieldName, component, speed) in new (string, string, string, float)[]
        {
            ("xPlus", null, "x", 0.5f), ("xMinus", null, "x", -0.5f), ("yPlus", null, "y", 0.5f), ("yMinus", null, "y", -0.5f),
            ("tolerancePlus", "tolerance", null, 2f), ("toleranceMinus", "tolerance", null, -2f),
            ("iterationsPlus", "nbIterations", null, 10f), ("iterationsMinus", "nbIterations", null, -10f),
        })
            buttons[name] = Add<AddSubButton>(Element(name, canvas), new { fieldName, fieldInFieldName = component, speed, messagePrefab = holdMessage });

        var exportMenu = Element("exportMenu", canvas);
        exportMenu.AddComponent<CanvasGroup>();
        var colorMenu = Element("colorMenu", canvas);
        colorMenu.AddComponent<CanvasGroup>();
        var coordCanvas = Element("coordCanvas", canvas);
        var coordPointer = Element("coordPointer", coordCanvas);
        var gradientKeyParent = Element("gradientKeyParent", canvas);
        // A 400 by 20 strip placed at 400, 60.
        gradientKeyParent.transform.position = new Vector2(400, 60);
        ((RectTransform)gradientKeyParent.transform).sizeDelta = new Vector2(400, 20);
        // One slider and one input per part, named e.g. hueSlider and hueInput, built in this
        // order so both lists line up.
        string[] colorParts = { "hue", "saturation", "brightness", "alpha" };

        var zoomMessage = Element("zoomMessage", canvas);
        Text(null, zoomMessage, "Zoom maximal atteint");

        var camera = new GameObject("MainCamera", typeof(Camera));
        camera.transform.position = new Vector3(0, 0, -10);
        var view = camera.GetComponent<Camera>();
        view.orthographic = true;
        // Half the view height is 2 world units, so on the 800 by 450 screen the camera sees 4
        // units high and about 7.1 wide (4 × 800 / 450).
        view.orthographicSize = 2;
        // Field values are set after the component is added; each name must be a field of
        // generator.
        Add<generator>(camera, new
        {
            qualityMultiplicator = 0.5f,
            isJulia = false,
            startValue = new Vector2(0, 0),
            constant = new Vector2(-0.8f, 0.156f),
            nbIterations = 50,
            tolerance = 4f,
            colorRange = new Gradient(),
            imagePrefab = fractalImage,
            refreshDistanceTolerance = 0.5f,
            refreshZoomTolerance = 0.5f,
            smallRefreshDistanceTolerance = 0.05f,
            smallRefreshZoomTolerance = 0.05f,
            refreshTimeout = 1f,
            longTimeout = 3f,
        });
        // These are the class's own field names, spelling included, since Add looks each one up
        // exactly. The elements built here exist before interfaceManager itself is added.
        Add<interfaceManager>(camera, new
        {
            vectorXFiefd = Field("vectorXFiefd", canvas, ""),
            vectorYFiefd = Field("vectorYFiefd", canvas, ""),
            nbIterFiefd = Field("nbIterFiefd", canvas, ""),
            toleranceFiefd = Field("toleranceFiefd", canvas, ""),
            tolerancePowerFiefd = Field("tolerancePowerFiefd", canvas, ""),
            qualitySlider = SliderElement("qualitySlider", canvas, 0.5f),
            qualityLabel = Text("qualityLabel", canvas, ""),
            vectorLabel = Text("vectorLabel", canvas, ""),
            typeSelector = (RectTransform)Element("typeSelector", canvas).transform,
            exportResX = Field("exportResX", exportMenu, "1920"),
            exportResY = Field("exportResY", exportMenu, "1080"),
            exportResPreset = Dropdown("exportResPreset", exportMenu, 0),
            exportPreview = Element("exportPreview", exportMenu).AddComponent<Image>(),
            exportMenu,
            exportTweenDuration = 0.3f,
            defaultTween = LeanTweenType.easeInOutCubic,
            fileDisplayPrefab = fileEntry,
            fileDisplayParent = Element("fileDisplayParent", exportMenu).transform,
            filePathInput = Field("filePathInput", exportMenu, ""),
            fileNameInput = Field("fileNameInput", exportMenu, "fractal"),
            noFilePrefab = noFile,
            noAccessPrefab = noAccess,
            fileType = Dropdown("fileType", exportMenu, 0),
            exportErrorPrefab = exportError,
            exportErrorParent = Element("exportErrorParent", exportMenu).transform,
            lockRatioIcon = Element("lockRatioIcon", exportMenu).AddComponent<Image>(),
            lockRatioSriteOn = Blank("lockRatioOn"),
            lockRatioSriteOff = Blank("lockRatioOff"),
            loaderPrefab = loader,
            gradientKeys = new List<GradientKey>(),
            gradientKeyPrefab = gradientKey,
            gradientKeyParent = gradientKeyParent.transform,
            gradientPreview = Element("gradientPreview", canvas).AddComponent<Image>(),
            colorMenu,
            colorSliders = colorParts.Select(part => SliderElement(part + "Slider", colorMenu, 0)).ToList(),
            colorInputs = colorParts.Select(part => Field(part + "Input", colorMenu, "")).ToList(),
            applyColor = new List<Image> { Element("applyColor", colorMenu).AddComponent<Image>() },
            applySaturation = new List<Image> { Element("applySaturation", colorMenu).AddComponent<Image>() },
            applyBrightess = new List<Image> { Element("applyBrightess", colorMenu).AddComponent<Image>() },
            preventSaturation = new List<Image> { Element("preventSaturation", colorMenu).AddComponent<Image>() },
            coordCanvas = coordCanvas.AddComponent<CanvasGroup>(),
            coordBarX = (RectTransform)Element("coordBarX", coordCanvas).transform,
            coordBarY = (RectTransform)Element("coordBarY", coordCanvas).transform,
            coordPointer = (RectTransform)coordPointer.transform,
            coordPointerText = Text("coordPointerText", coordPointer, ""),
            changeFieldButtons = new[] { buttons["xPlus"], buttons["xMinus"], buttons["yPlus"], buttons["yMinus"] },
            typeSelectAnimationSpeed = 3f,
        });
        Add<CameraMovement>(camera, new { zoomSpeed = 1f, zoomSmoothSpeed = 0.1f, maxZoom = 0.0001f, zoomMessage });

        // A root object of its own, outside the canvas; its info window starts inactive.
        var updates = new GameObject("UpdateHandler");
        var infoWindow = Element("infoWindow", updates);
        infoWindow.AddComponent<CanvasGroup>();
        infoWindow.SetActive(false);
        Add<UpdateHandler>(updates, new
        {
            infoWindow,
            currentVersionNameText = Text("currentVersionNameText", infoWindow, ""),
            newVersionNameText = Text("newVersionNameText", infoWindow, ""),
            descriptionText = Text("descriptionText", infoWindow, ""),
        });

        // The first frame starts every active behaviour before any command arrives.
        Frame();
    }

    /// <summary>
    /// The true marks the object as an asset. Engine.Added does nothing for components of an asset,
    /// so scripts on prefabs get no Awake, Start or Update.
    /// </summary>
    static GameObject Prefab(string name) => new GameObject(name, true, typeof(RectTransform));

    /// <summary>A UI element under the parent; a prefab's elements are prefab parts too.</summary>
    static GameObject Element(string name, GameObject parent)
    {
        // The child takes its parent's asset flag, so anything built under a prefab is skipped by
        // Engine.Added too.
        var element = new GameObject(name, parent.asset, typeof(RectTransform));
        element.transform.parent = parent.transform;
        return element;
    }

    /// <summary>A text on the parent itself when name is null.</summary>
    static TextMeshProUGUI Text(string name, GameObject parent, string text)
    {
        // A null name adds the text to the parent itself, as the message prefabs do.
        var label = (name == null ? parent : Element(name, parent)).AddComponent<TextMeshProUGUI>();
        label.text = text;
        return label;
    }

    static TMP_InputField Field(string name, GameObject parent, string text)
    {
        var field = Element(name, parent).AddComponent<TMP_InputField>();
        field.text = text;
        return field;
    }

    static Slider SliderElement(string name, GameObject parent, float value)
    {
        var slider = Element(name, parent).AddComponent<Slider>();
        slider.value = value;
        return slider;
    }

    static TMP_Dropdown Dropdown(string name, GameObject parent, int value)
    {
        var dropdown = Element(name, parent).AddComponent<TMP_Dropdown>();
        dropdown.value = value;
        return dropdown;
    }

    static void Trigger(string name, GameObject parent, Vector2 position, string header, string text, TooltipMain.TooltipPos tooltipPos)
    {
        var button = Element(name, parent);
        button.transform.position = position;
        ((RectTransform)button.transform).sizeDelta = new Vector2(100, 30);
        Add<TooltipTrigger>(button, new { header, text, tooltipPos });
    }

    /// <summary>Art is not part of the project: a blank placeholder sprite with a name.</summary>
    static Sprite Blank(string name)
    {
        // A 1 by 1 texture shown whole, with the pivot at its corner.
        var sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        sprite.name = name;
        return sprite;
    }

    /// <summary>
    /// The icon is a blank sprite named after the type.
    /// </summary>
    static fileType FileType(string name, params string[] extentions) => new fileType { extentions = extentions.ToList(), icon = Blank(name) };

    /// <summary>Adds the component and sets its inspector values, public or serialized.</summary>
    static T Add<T>(GameObject target, object values) where T : Component
    {
        // Each property of the anonymous object goes to the instance field of the same name,
        // public or private, with no conversion. A name with no such field makes GetField return
        // null and SetValue throw NullReferenceException.
        var component = target.AddComponent<T>();
        // Property names come from the anonymous type, so new { exportMenu } sets the field
        // exportMenu.
        foreach (var value in values.GetType().GetProperties())
            typeof(T).GetField(value.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value.GetValue(values));
        return component;
    }
}
