/*
 * Drives a freshly built scene through typed input commands and checks the results on the
 * generator, the interface manager, the main camera and named scene objects. Every test calls
 * Scene.Build first, so it starts from a new scene whose start-up renders are finished. Scene.Run
 * advances one frame after each command, so each assertion sees every step already applied. The
 * scripts' state is static, so these tests run one at a time.
 */
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class RuleTests
{
    [Fact]
    public void CameraInputStopsOverTheUiAndInTheExportMenuAndZoomStopsAtMaxZoom()
    {
        Scene.Build();
        // The press at (400, 225), the 100 px move to the right and the release make a drag. The
        // scroll and the wait come after it, so one sequence tests both panning and zoom.
        var drag = new[] { "mouse 400 225", "down 0", "mouse 500 225", "up 0", "scroll 0.5", "wait 0.5" };
        Scene.Run("call MainCamera MouseEnter");
        Scene.Run(drag);
        Scene.Run("call MainCamera MouseExit", "set exportResX 16", "set exportResY 9", "call MainCamera toggleExportMenu");
        Scene.Run(drag);
        // Neither the drag over the UI nor the drag with the export menu open may move the camera,
        // so x stays 0 and the size stays 2.
        Assert.Equal(Vector3.zero.x, Scene.Camera.transform.position.x);
        Assert.Equal(2, Scene.Camera.orthographicSize);

        var zoomMessage = Player.Find("zoomMessage");
        // With the menu closed, zoom works again. Three scrolls of 0.9 must not reach the limit
        // yet, so the message stays hidden.
        Scene.Run("call MainCamera toggleExportMenu", "scroll 0.9", "scroll 0.9", "scroll 0.9");
        Assert.False(zoomMessage.activeSelf);
        Scene.Run("scroll 0.9", "scroll 0.9", "wait 2");
        Assert.True(zoomMessage.activeSelf);
        // Two more scrolls push past the limit. The size stops at 0.0001 instead of going further,
        // and the zoom message shows.
        Assert.Equal(0.0001f, Scene.Camera.orthographicSize, 6);
    }

    [Fact]
    public void ShiftTriplesControlSlowsIntsStepAndOnlyAHeldExitReleases()
    {
        Scene.Build();
        Scene.Run("hold LeftShift", "call tolerancePlus BeginPress", "wait 0.5", "call tolerancePlus EndPress", "release LeftShift");
        // With Shift held the rise is tripled: 4 + 32·2·3/60 = 4 + 3.2 = 7.2.
        Assert.Equal(4 + 32 * 2 * 3 / 60f, Scene.Generator.tolerance, 3);
        Scene.Run("hold LeftControl", "call toleranceMinus BeginPress", "wait 0.5", "call toleranceMinus EndPress");
        // With Control held the fall is scaled by 0.2, so 32·2·0.2/60 ≈ 0.213 comes off, which
        // leaves about 6.99.
        Assert.Equal(4 + 32 * 2 * 3 / 60f - 32 * 2 * 0.2f / 60, Scene.Generator.tolerance, 3);

        Scene.Run("call iterationsPlus BeginPress", "wait 1.2", "call iterationsPlus EndPress", "release LeftControl");
        // Control is still held, yet the integer count reaches 52 after 1.2 s. This shows that
        // Control does not slow integer steps.
        Assert.Equal(52, Scene.Generator.nbIterations);

        // With no mouse button down, PointerExit does not end the press, so the count keeps
        // falling during the wait.
        Scene.Run("call iterationsMinus BeginPress", "call iterationsMinus PointerExit", "wait 0.5");
        int held = Scene.Generator.nbIterations;
        Assert.True(held < 52);
        // With button 0 down, the exit ends the press, so the wait changes nothing.
        Scene.Run("down 0", "call iterationsMinus PointerExit", "wait 0.5", "up 0");
        Assert.Equal(held, Scene.Generator.nbIterations);
    }

    [Fact]
    public void TheToleranceFieldsSplitAbove99IntoMantissaAndPower()
    {
        Scene.Build();
        // 99 stays as "99" with power "0". 100 becomes 1 × 10², and 500 becomes 0.5 × 10³.
        // ApplyValues must turn each pair back into the same tolerance.
        foreach (var (tolerance, mantissa, power) in new[] { (99f, "99", "0"), (100f, "1", "2"), (500f, "0.5", "3") })
        {
            Scene.Generator.tolerance = tolerance;
            Scene.Interface.ShowValues();
            Assert.Equal(new[] { mantissa, power }, new[] { Scene.Text("toleranceFiefd"), Scene.Text("tolerancePowerFiefd") });
            Scene.Run("call MainCamera ApplyValues true");
            Assert.Equal(tolerance, Scene.Generator.tolerance, 3);
        }
    }

    [Fact]
    public void MandelbrotEscapesBySumOfDistancesJuliaByStraightDistance()
    {
        Scene.Build();
        var mandelbrot = Fractal.fractals.OfType<Mandelbrot>().Single();
        var julia = Fractal.fractals.OfType<Julia>().Single();
        mandelbrot.constant = Vector2.zero;
        julia.constant = new Vector2(2.5f, 2.5f);
        // (2.5, 2.5) is 5 away as a sum, 3.54 straight: beyond the tolerance 4 for one, not the other.
        Assert.Equal(0, mandelbrot.CalcPixel(new Vector2(2.5f, 2.5f)));
        // The Julia constant alone lies beyond the tolerance, so it escapes after one step even
        // from the origin.
        Assert.Equal(1, julia.CalcPixel(Vector2.zero));
    }

    [Fact]
    public void TheGradientTakesAtMostEightKeys()
    {
        Scene.Build();
        Scene.Run(Enumerable.Repeat("call MainCamera NewGradientKey", 6).ToArray());
        Assert.Equal(8, Scene.Interface.gradientKeys.Count);
        // The list and the scene objects must agree, so no extra key object is left behind when
        // the limit is reached.
        Assert.Equal(8, Engine.Scene.Count(o => o.name == "GradientKey"));
    }

    [Fact]
    public void ALockedRatioMakesTheOtherSideFollow()
    {
        Scene.Build();
        Scene.Run("set exportResX 160", "set exportResY 90", "call MainCamera toggleExportMenu", "call MainCamera ToogleLockRatio");
        Assert.Equal("lockRatioOn", Scene.Get<Image>("lockRatioIcon").sprite.name);
        // With 160×90 locked, setting x to 320 gives 320·90/160 = 180 for y.
        Scene.Run("set exportResX 320", "call MainCamera SetExportResolution true");
        Assert.Equal("180", Scene.Text("exportResY"));
        // Editing y to 45 gives 45·320/180 = 80 for x.
        Scene.Run("set exportResY 45", "call MainCamera SetExportResolution false");
        Assert.Equal("80", Scene.Text("exportResX"));

        Scene.Run("call MainCamera ToogleLockRatio", "set exportResX 100", "call MainCamera SetExportResolution true");
        Assert.Equal("lockRatioOff", Scene.Get<Image>("lockRatioIcon").sprite.name);
        // Once unlocked, setting x to 100 leaves y at its last value.
        Assert.Equal("45", Scene.Text("exportResY"));
    }

    [Fact]
    public void ThePathHistoryGoesBackForwardAndUpAndRefusesAMissingFolder()
    {
        Scene.Build();
        var folder = Scene.Windows(Scene.Folder());
        Directory.CreateDirectory(folder + "\\sub");
        Scene.Run("set exportResX 16", "set exportResY 9", "call MainCamera toggleExportMenu", $"call MainCamera DisplayPath {folder}", "call FileEntry#1 OpenDirectory");
        var sub = Scene.Interface.currentPath;
        Assert.EndsWith("sub\\", sub);

        Scene.Run("call MainCamera GoToParentDirectory");
        Assert.Equal(folder + "\\", Scene.Interface.currentPath);
        Scene.Run("call MainCamera GoToPreviousPath");
        Assert.Equal(sub, Scene.Interface.currentPath);
        Scene.Run("call MainCamera GoToNextPath");
        Assert.Equal(folder + "\\", Scene.Interface.currentPath);
        Assert.Equal(4, Scene.Interface.pathHistory.Count);

        // A folder that does not exist leaves the current path as it was and writes that path back
        // into the input field.
        Scene.Run("set filePathInput /no/such/folder", "call MainCamera DisplayPath /no/such/folder");
        Assert.Equal(folder + "\\", Scene.Interface.currentPath);
        Assert.Equal(folder + "\\", Scene.Text("filePathInput"));
    }

    [Fact]
    public void WritingWithTheDriveListOrAFailedWriteShowsTheExportError()
    {
        Scene.Build();
        Scene.Run("set exportResX 16", "set exportResY 9", "call MainCamera toggleExportMenu");
        Scene.Rendered();
        // No folder has been opened, so the drive list is showing and the write must produce the
        // error.
        Scene.Run("call MainCamera WriteExportFile");
        Assert.Single(Engine.Scene, o => o.name == "ExportError");

        Scene.Run($"call MainCamera DisplayPath {Scene.Folder()}", "set fileNameInput missing/fractal");
        // Opening a folder removes the earlier error.
        Assert.DoesNotContain(Engine.Scene, o => o.name == "ExportError");
        // The name points into a subfolder that does not exist. The IOException escapes the
        // command, and the error appears on the next frame with the menu still open.
        Assert.ThrowsAny<IOException>(() => Player.Execute("call MainCamera WriteExportFile"));
        Scene.Frames(1);
        Assert.Single(Engine.Scene, o => o.name == "ExportError");
        Assert.True(Scene.Interface.exportMenuOpen);
    }

    [Fact]
    public void AnEqualVersionOrNoConnectionKeepsTheInfoWindowHidden()
    {
        Scene.Build(Scene.Serve("fractal;\n3;\nv1.0;\nRien de neuf"));
        Thread.Sleep(300);
        Scene.Frames(2);
        Assert.False(Player.Find("infoWindow").activeSelf);

        // The default host is a closed port, so the check fails. Something is printed, and the
        // window stays hidden.
        var log = Scene.Output(() => Scene.Build());
        Assert.NotEqual("", log.Trim());
        Assert.False(Player.Find("infoWindow").activeSelf);
    }
}
