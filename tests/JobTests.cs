/*
 * Plays the program's jobs end to end. Each fact calls Scene.Build, feeds input and method calls
 * to Scene.Run as command strings (pointer moves, presses, keys, wheel, waits, field values, calls
 * by object name), then reads back texture sizes, pixels, field texts and scene objects. A render
 * can still be busy after a command, so facts wait with Rendered, Until or Frames before reading
 * its output. Some state is static and shared by facts in one process, such as
 * AddSubButton.messageShown and the Fractal.fractals list, so a fact that depends on it sets it
 * first.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One test for each job of JOBS.md, through the scene as the player builds it.</summary>
public class JobTests
{
    /// <summary>
    /// Counts every FractalImage object in the scene; facts compare the count before and after a
    /// render, since each finished render is expected to add exactly one.
    /// </summary>
    static int FractalSprites => Engine.Scene.Count(o => o.name == "FractalImage");

    [Fact]
    public void StartRendersTheMandelbrotSetAndSpaceRendersAgain()
    {
        Scene.Build();
        Assert.Equal(new[] { 0f, 0.5f, 1f }, Scene.Interface.gradientKeys.Select(k => k.time));
        Assert.Equal("50", Scene.Text("nbIterFiefd"));
        Assert.Equal(new Vector2Int(400, 225), Scene.Generator.textureSize);
        // Pixel (200, 112) is the middle of the 400 x 225 texture, where the origin lies inside
        // the set; the corner (0, 0) lies outside and is expected to be plain black.
        var origin = Scene.Pixel(200, 112);
        Assert.True(origin.r > 0.9f && origin.g < 0.1f && origin.b < 0.1f, "inside the set: the last colour, red");
        Assert.Equal(new Color(0, 0, 0), Scene.Pixel(0, 0));

        int sprites = FractalSprites;
        // Space is expected to start one more render, so once Rendered returns the FractalImage
        // count rises by exactly one.
        Scene.Run("key Space");
        Scene.Rendered();
        Assert.Equal(sprites + 1, FractalSprites);
    }

    [Fact]
    public void DragKeepsTheGrabbedPointUnderTheCursorAndTheWheelZooms()
    {
        Scene.Build();
        // Screen point (400, 225) is the middle of the screen; the world point under it is read
        // before the drag and compared, to four decimals, with the point under the cursor after
        // it.
        var grabbed = Scene.Camera.ScreenToWorldPoint(new Vector3(400, 225, 0));
        Scene.Run("mouse 400 225", "down 0", "mouse 500 300", "up 0");
        var under = Scene.Camera.ScreenToWorldPoint(Input.mousePosition);
        Assert.Equal(grabbed.x, under.x, 4);
        Assert.Equal(grabbed.y, under.y, 4);
        Scene.Rendered();
        // The newest FractalImage must sit at the camera's position, so a render made after a drag
        // is centred where the view now is.
        var rendered = Engine.Scene.Last(o => o.name == "FractalImage").transform.position;
        Assert.Equal(Scene.Camera.transform.position.x, rendered.x, 4);
        Assert.Equal(Scene.Camera.transform.position.y, rendered.y, 4);

        // A wheel step of 0.5 followed by one second is expected to halve the orthographic size
        // from 2 to 1; centerCamera then brings the position back to zero and the size back to 2
        // within 1.5 seconds.
        Scene.Run("scroll 0.5", "wait 1");
        Assert.Equal(1, Scene.Camera.orthographicSize, 3);

        Scene.Run("call MainCamera centerCamera", "wait 1.5");
        Assert.Equal(Vector3.zero.x, Scene.Camera.transform.position.x, 4);
        Assert.Equal(Vector3.zero.y, Scene.Camera.transform.position.y, 4);
        Assert.Equal(2, Scene.Camera.orthographicSize, 3);
    }

    [Fact]
    public void SwichTypeShowsAndRendersTheJuliaSet()
    {
        Scene.Build();
        // Row 112 of the Mandelbrot render is kept so that the last assertion can prove the Julia
        // render changed the pixels.
        var mandelbrot = Enumerable.Range(0, 400).Select(x => Scene.Pixel(x, 112)).ToList();
        Scene.Run("call MainCamera SwichType", "wait 0.5");
        Scene.Rendered();

        Assert.True(Scene.Generator.isJulia);
        Assert.Equal("Valeur de la constante C:", Scene.Text("vectorLabel"));
        Assert.Equal(new[] { "-0.8", "0.156" }, new[] { Scene.Text("vectorXFiefd"), Scene.Text("vectorYFiefd") });
        // After the switch every add and subtract button edits the constant, while in Mandelbrot
        // mode xPlus changes startValue.
        Assert.All(new[] { "xPlus", "xMinus", "yPlus", "yMinus" }, name => Assert.Equal("constant", Scene.Get<AddSubButton>(name).fieldName));
        Assert.Equal(new Vector2(0.5f, 0), Scene.Get<RectTransform>("typeSelector").anchorMin);
        Assert.Equal(1, FractalSprites);
        Assert.NotEqual(mandelbrot, Enumerable.Range(0, 400).Select(x => Scene.Pixel(x, 112)));
    }

    [Fact]
    public void ApplyValuesReadsTheFieldsAndAFractionalMantissaReadsBack()
    {
        Scene.Build();
        // Tolerance is typed as a mantissa and a power of ten: 5 and 2 give 5 × 10^2 = 500, which
        // reads back as 0.5 and 3, since 0.5 × 10^3 is the same 500.
        Scene.Run("set vectorXFiefd -0.5", "set toleranceFiefd 5", "set tolerancePowerFiefd 2", "set qualitySlider 0.25",
            "call MainCamera ApplyValues true");
        // With true the texture is 50 x 28, a quarter of each side of the 200 x 112 that the
        // quality label names and that the false call below sets.
        Assert.Equal(new Vector2Int(50, 28), Scene.Generator.textureSize);
        Assert.Equal(-0.5f, Scene.Generator.startValue.x);
        Assert.Equal(500, Scene.Generator.tolerance, 3);
        Assert.Equal(new[] { "0.5", "3" }, new[] { Scene.Text("toleranceFiefd"), Scene.Text("tolerancePowerFiefd") });
        // Quality 0.25 names 200 x 112: half of each side of 400 x 225 and so a quarter of its
        // pixels, with 225 / 2 = 112.5 shown as 112.
        Assert.EndsWith(" 200 x 112px", Scene.Text("qualityLabel"));

        Scene.Run("set nbIterFiefd 80", "call MainCamera ApplyValues false");
        Scene.Rendered();
        // The tolerance fields now hold 0.5 and 3, which read again as 500, while the new
        // iteration count of 80 is taken.
        Assert.Equal(500, Scene.Generator.tolerance, 3);
        Assert.Equal(80, Scene.Generator.nbIterations);
        Assert.Equal(new Vector2Int(200, 112), Scene.Generator.textureSize);
    }

    [Fact]
    public void HoldingAnAddButtonChangesTheFieldShowsTheHintAndReleaseRendersInFull()
    {
        Scene.Build();
        // messageShown is static and may be left true by an earlier fact in the same process;
        // clearing it lets the hold hint show, which is checked below by its alpha of 1.
        AddSubButton.messageShown = false;
        Scene.Run("call xPlus BeginPress", "wait 1");
        // The expected x after one second of holding is 62 × 0.5 / 60 ≈ 0.517, checked to three
        // decimals, and the field must show the same float through ToString.
        Assert.Equal(62 * 0.5f / 60, Scene.Generator.startValue.x, 3);
        Assert.Equal(Scene.Generator.startValue.x.ToString(), Scene.Text("vectorXFiefd"));
        // While the button is held the texture is 100 x 56, a quarter of each side of 400 x 225;
        // after release the render is back at the full 400 x 225.
        Assert.Equal(new Vector2Int(100, 56), Scene.Generator.textureSize);
        Assert.Equal(1, Scene.Get<CanvasGroup>("HoldMessage").alpha);

        Scene.Run("call xPlus EndPress");
        Scene.Rendered();
        Assert.Equal(new Vector2Int(400, 225), Scene.Generator.textureSize);
        // Seven seconds after the release the hint object must be gone from the scene, not merely
        // faded.
        Scene.Run("wait 7");
        Assert.DoesNotContain(Engine.Scene, o => o.name == "HoldMessage");
    }

    [Fact]
    public void TheGradientEditorAddsMovesColoursAndDeletesKeys()
    {
        Scene.Build();
        var gradient = Scene.Generator.colorRange;
        var menu = Scene.Get<CanvasGroup>("colorMenu");
        // The new key makes four out of the three keys at 0, 0.5 and 1. The expected times fit a
        // gradient bar that spans screen x 200 to 600: (300 − 200) / 400 = 0.25 here, (500 − 200)
        // / 400 = 0.75 at the end of the drag below, and x 900 lies past the end and gives 1.
        Scene.Run("mouse 300 60", "call MainCamera NewGradientKey");
        Assert.Equal(4, Scene.Interface.gradientKeys.Count);
        Assert.Equal(0.25f, Scene.Interface.currentGradientKey.time);
        Assert.True(menu.blocksRaycasts);

        var white = new Color(1, 1, 1);
        Scene.Run("call MainCamera ApplyColorPreset white");
        // The white preset must reach both the gradient itself and the texture of its preview
        // image.
        Assert.Equal(white, gradient.Evaluate(0.25f));
        Assert.Equal(white, Scene.Get<Image>("gradientPreview").sprite.texture.GetPixel(25, 0));
        Assert.Equal(0.2f, Scene.Camera.backgroundColor.r, 4);

        Scene.Run("call GradientKey#4 StartDrag", "mouse 900 60", "call GradientKey#4 Drag");
        Assert.Equal(1, Scene.Interface.currentGradientKey.time);
        Scene.Run("mouse 500 60", "call GradientKey#4 EndDrag");
        Assert.Equal(0.75f, Scene.Interface.currentGradientKey.time);
        // The HSV inputs give pure red at full alpha, then the alpha slider at 50 gives alpha 0.5,
        // so the key at 0.75 evaluates to (1, 0, 0, 0.5).
        Scene.Run("set hueInput 0", "set saturationInput 100", "set brightnessInput 100", "set alphaInput 100", "call MainCamera ApplyColorInputs",
            "set alphaSlider 50", "call MainCamera ApplyColorSliders");
        Assert.Equal(new Color(1, 0, 0, 0.5f), gradient.Evaluate(0.75f));

        // Deleting the moved red key leaves the original keys at 0, 0.5 and 1, and the blue at
        // 0.75 is then expected to be 0.5.
        Scene.Run("call MainCamera DeleteCurrentKey");
        Assert.Equal(3, Scene.Interface.gradientKeys.Count);
        Assert.Equal(0.5f, gradient.Evaluate(0.75f).b, 4);

        // Clicking a key opens the colour menu, and a press and release elsewhere closes it; the
        // test reads this through blocksRaycasts.
        Scene.Run("call GradientKey#1 Click");
        Assert.True(menu.blocksRaycasts);
        Scene.Run("down 0", "up 0");
        Assert.False(menu.blocksRaycasts);
    }

    [Fact]
    public void TheExportMenuOpensWithAPreviewAndTakesPresetsAndTypedSizes()
    {
        Scene.Build();
        Scene.Run("set exportResX 160", "set exportResY 90", "call MainCamera toggleExportMenu");
        Assert.True(Scene.Interface.exportMenuOpen);
        string progress = null;
        // The third child of the loader holds the progress text; the ?? keeps the last text read
        // while the loader exists, so its final value can be checked after the loader is removed.
        Scene.Until(() =>
        {
            var loader = Engine.Scene.FirstOrDefault(o => o.name == "Loader");
            progress = loader?.transform.GetChild(2).gameObject.GetComponent<TMPro.TextMeshProUGUI>().text ?? progress;
            return loader == null;
        });
        Assert.Equal("Calcul 100%", progress);
        Scene.Run("wait 0.3");
        Assert.Equal(1, Scene.Get<CanvasGroup>("exportMenu").alpha);
        // After 0.3 seconds the export menu must be fully opaque and sit at x 250.
        Assert.Equal(250, Player.Find("exportMenu").transform.position.x);
        var preview = Scene.Get<Image>("exportPreview").sprite.texture;
        Assert.Equal(new[] { 160, 90 }, new[] { preview.width, preview.height });

        int sprites = FractalSprites;
        // Preset 4 is expected to fill in 800 x 450; typing 320 then keeps the typed size and
        // moves the dropdown to entry 5.
        Scene.Run("call MainCamera SetResolutionPreset 4");
        Assert.Equal(new[] { "800", "450" }, new[] { Scene.Text("exportResX"), Scene.Text("exportResY") });
        Scene.Run("set exportResX 320", "call MainCamera SetExportResolution true");
        Assert.Equal(new[] { "320", "450" }, new[] { Scene.Text("exportResX"), Scene.Text("exportResY") });
        Assert.Equal(5, Scene.Get<TMPro.TMP_Dropdown>("exportResPreset").value);
        // The 800 x 450 render still running when the size changed is cancelled: only the new one shows.
        Scene.Rendered();
        // The pause and one more frame give a late result of the cancelled render time to arrive,
        // so a second sprite would show in the count.
        System.Threading.Thread.Sleep(200);
        Scene.Frames(1);
        Assert.Equal(sprites + 1, FractalSprites);

        Scene.Run("call MainCamera toggleExportMenu", "wait 0.5");
        Assert.False(Scene.Interface.exportMenuOpen);
        // Closing must deactivate the menu object, not only fade its alpha.
        Assert.False(Player.Find("exportMenu").activeSelf);
    }

    [Fact]
    public void AFolderListsItsFoldersThenItsFilesWithTheirIcons()
    {
        Scene.Build();
        var folder = Scene.Folder();
        Directory.CreateDirectory(Path.Combine(folder, "sub"));
        foreach (var file in new[] { "a.b.png", "photo.jpeg", "notes.txt" }) File.WriteAllText(Path.Combine(folder, file), "");
        Scene.Run("set exportResX 16", "set exportResY 9", "call MainCamera toggleExportMenu", $"set filePathInput {folder}", $"call MainCamera DisplayPath {folder}");

        // The first child of each entry holds its name, which may begin with '/', and the second
        // child its icon sprite, whose name gives the type.
        var entries = Engine.Scene.Where(o => o.name == "FileEntry")
            .Select(e => e.transform.GetChild(0).gameObject.GetComponent<TMPro.TextMeshProUGUI>().text.TrimStart('/') + " " + e.transform.GetChild(1).gameObject.GetComponent<Image>().sprite.name)
            .ToList();
        Assert.Equal("sub directory", entries[0]);
        // The folder must come first, while the files are sorted here, so their listed order is
        // not checked. The type follows the last dot, so a.b.png gives PNG, and an unknown
        // extension gives typeNotFound.
        Assert.Equal(new[] { "a.b.png PNG", "notes.txt typeNotFound", "photo.jpeg JPEG" }, entries.Skip(1).OrderBy(e => e));

        Scene.Run("call FileEntry#1 OpenDirectory");
        // The new path must end with a backslash, and the empty folder must show a single NoFile
        // entry.
        Assert.EndsWith("sub\\", Scene.Interface.currentPath);
        Assert.Single(Engine.Scene, o => o.name == "NoFile");
    }

    [Fact]
    public void WriteExportFileWritesThePreviewAsPngOrExrAndClosesTheMenu()
    {
        Scene.Build();
        var folder = Scene.Folder();
        Scene.Run("set exportResX 160", "set exportResY 90", "call MainCamera toggleExportMenu");
        Scene.Rendered();
        Scene.Run($"call MainCamera DisplayPath {folder}", "call MainCamera WriteExportFile");
        var png = File.ReadAllBytes(Path.Combine(folder, "fractal.png"));
        // These are the eight bytes that begin every PNG; after them come the IHDR chunk's length
        // and type, so bytes 16 to 23 are its width and height as big-endian integers, 160 and 90.
        Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, png.Take(8));
        Assert.Equal(new byte[] { 0, 0, 0, 160, 0, 0, 0, 90 }, png.Skip(16).Take(8));
        Assert.False(Scene.Interface.exportMenuOpen);

        Scene.Run("wait 0.5", "call MainCamera toggleExportMenu");
        Scene.Rendered();
        Scene.Run("set fileType 3", "call MainCamera WriteExportFile");
        // The four bytes are the integer 20000630 in little-endian order, the number
        // Texture2D.EncodeToEXR writes first; here fileType 3 is expected to give the file
        // fractal.exr.
        Assert.Equal(new byte[] { 0x76, 0x2F, 0x31, 0x01 }, File.ReadAllBytes(Path.Combine(folder, "fractal.exr")).Take(4));
    }

    [Fact]
    public void TheCoordinatesFollowTheOriginAndThePointer()
    {
        Scene.Build();
        // Worked pointer example: the screen's middle is (400, 225) and the orthographic size is
        // 2, so one pixel is 2 × 2 / 450 ≈ 0.00889 units; (600 − 400) × 0.00889 ≈ 1.777778 and
        // (300 − 225) × 0.00889 ≈ 0.6666667.
        Scene.Run("call MainCamera ToggleCoordinates", "mouse 600 300", "wait 0.3");
        Assert.Equal(1, Scene.Get<CanvasGroup>("coordCanvas").alpha);
        Assert.Equal("+ 1.777778\n+ 0.6666667 i", Scene.Text("coordPointerText"));
        // The vertical bar marks the origin, which lies at the screen's middle x of 400 while the
        // camera is centred.
        Assert.Equal(400, Player.Find("coordBarY").transform.position.x);

        // Dragging from (400, 225) to (300, 200) moves the view by −100 and −25 pixels, so the
        // bars that mark the origin follow it to x 300 and y 200.
        Scene.Run("mouse 400 225", "down 0", "mouse 300 200", "up 0");
        Assert.Equal(300, Player.Find("coordBarY").transform.position.x, 2);
        Assert.Equal(200, Player.Find("coordBarX").transform.position.y, 2);

        Scene.Run("call MainCamera ToggleCoordinates", "wait 0.3");
        Assert.Equal(0, Scene.Get<CanvasGroup>("coordCanvas").alpha);
    }

    [Fact]
    public void ATooltipShowsAfterItsDelayAboveOrLeftAndHidesOnLeaving()
    {
        Scene.Build();
        var tooltip = Player.Find("tooltipObject");
        // Leaving after 0.3 seconds must keep the tooltip hidden, while staying 0.8 seconds must
        // show it.
        Scene.Run("enter switchTypeButton", "wait 0.3", "exit switchTypeButton", "wait 1");
        Assert.False(tooltip.activeSelf);

        Scene.Run("enter switchTypeButton", "wait 0.8");
        Assert.True(tooltip.activeSelf);
        Assert.Equal(1, tooltip.GetComponent<CanvasGroup>().alpha);
        Assert.Equal(new[] { "Type de fractale", "Passer de Mandelbrot à Julia" }, new[] { Scene.Text("tooltipHeader"), Scene.Text("tooltipText") });
        Assert.Equal(new Vector2(400, 445), (Vector2)tooltip.transform.position);

        Scene.Run("exit switchTypeButton", "wait 0.5");
        Assert.False(tooltip.activeSelf);
        Scene.Run("enter exportButton", "wait 0.8");
        Assert.Equal(new Vector2(680, 420), (Vector2)tooltip.transform.position);
    }

    [Fact]
    public void AHigherVersionOpensTheInfoWindow()
    {
        // The served text carries v1.1, which is above the running v1.0, so the info window is
        // expected to open with both version names and the description.
        Scene.Build(Scene.Serve("fractal;\n4;\nv1.1;\nDe nouvelles couleurs"));
        var window = Player.Find("infoWindow");
        Scene.Until(() => window.activeSelf);
        Scene.Run("wait 0.5");
        Assert.Equal(1, window.GetComponent<CanvasGroup>().alpha);
        Assert.Equal(new[] { "Version actuelle: v1.0", "Nouvelle version: v1.1", "De nouvelles couleurs" },
            new[] { Scene.Text("currentVersionNameText"), Scene.Text("newVersionNameText"), Scene.Text("descriptionText") });

        // Scene.Output captures what the call prints; the download link must come out as an
        // OpenURL line for an https address.
        Assert.StartsWith("OpenURL https://", Scene.Output(() => Scene.Run("call UpdateHandler redirectToDownload")));
        Scene.Run("call UpdateHandler closeWindow", "wait 0.5");
        Assert.False(window.activeSelf);
    }

    [Fact]
    public void FractalFamilyGivesTheEscapeIteration()
    {
        Scene.Build();
        // Twenty iterations and zero constants make the expected counts depend only on the points:
        // a point that never escapes gives 19, one less than the limit.
        Scene.Generator.nbIterations = 20;
        var mandelbrot = Fractal.fractals.OfType<Mandelbrot>().Single();
        var julia = Fractal.fractals.OfType<Julia>().Single();
        mandelbrot.constant = julia.constant = Vector2.zero;

        Assert.Equal(19, mandelbrot.CalcPixel(new Vector2(-0.5f, 0)));
        // The counts fit Mandelbrot starting z at its zero constant, so (2, 2) escapes after one
        // step, and Julia starting z at the point itself, so (3, 0) is outside before any step and
        // gives 0.
        Assert.Equal(1, mandelbrot.CalcPixel(new Vector2(2, 2)));
        Assert.Equal(19, julia.CalcPixel(new Vector2(0.5f, 0)));
        Assert.Equal(0, julia.CalcPixel(new Vector2(3, 0)));
        Assert.Equal(new[] { "Mandelbrot", "Julia" }, Fractal.fractals.Select(f => f.name));
    }
}
