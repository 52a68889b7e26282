/*
 * xUnit tests that build the example scene with a fixed seed through Host.Build, drive it with the
 * same typed commands as the console through Host.Run, and check the printed screen together with
 * the scene's components. Host, the player loop and the random generator are all static, so every
 * test starts with its own Build, which clears the scene and reseeds before the map is made. The
 * helpers pick a line out of a printed screen, list the cells a cube covers, read a cube's colour
 * and check which mode button shows its selected sprite.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Unity.VectorGraphics;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each job through the scene that the example builds, picking its cells from the generated map.
/// </summary>
public class JobTests
{
    /// <summary>
    /// First throws when no line starts with start, which fails the test rather than returning
    /// null.
    /// </summary>
    private static string Line(string screen, string start)
    {
        return screen.Split('\n').First(line => line.StartsWith(start));
    }

    /// <summary>
    /// Lists the size × size cells with the anchor as the lowest x and y, x varying fastest: for
    /// size 2 anchored at (3, 4), i from 0 to 3 gives (3, 4), (4, 4), (3, 5), (4, 5).
    /// </summary>
    private static IEnumerable<(int x, int y)> Square(LocationCube cube)
    {
        int size = BuildingRules.GetInstance.GetSize(cube._colourId);
        Vector3 anchor = cube._originalPosition;
        return Enumerable.Range(0, size * size).Select(i => ((int)anchor.x + i % size, (int)anchor.y + i / size));
    }

    private static Color Colour(LocationCube cube)
    {
        // In the stub, reading material gives the renderer its own copy, so this is the colour of
        // this cube alone.
        return cube.GetComponent<Renderer>().material.color;
    }

    private static void AssertSelectedButton(ModeBar.Mode mode)
    {
        foreach (ModeBarButton button in Host.Objects<ModeBarButton>())
        {
            // Assert.Same compares identity, so each button must show exactly the Sprite instance
            // Host gave it: the selected one for mode, the unselected one for every other.
            Assert.Same(button._mode == mode ? button._selectedSprite : button._unselectedSprite, button.GetComponent<SVGImage>().sprite);
        }
    }

    [Fact]
    public void StartHasTheOuterRoadTheHubRowAndEachBuildingUnderItsCube()
    {
        // Build runs the first frame, and an exception in Awake or Start is only logged to
        // standard error, so the log is captured during Build to catch one.
        TextWriter error = Console.Error;
        StringWriter log = new StringWriter();
        Console.SetError(log);
        Host.Build(1, false);
        Console.SetError(error);
        Assert.DoesNotContain("Exception", log.ToString());
        LocationMap map = Host.Find<LocationMap>();
        Dictionary<(int x, int y), LocationCube> cover = new Dictionary<(int x, int y), LocationCube>();
        for (int x = -11; x <= 11; x++)
        {
            for (int y = -11; y <= 11; y++)
            {
                cover[(x, y)] = Host.CubeAt(x, y);
                // Cells 10 or more from the centre on either axis form the outer road ring and
                // have no cube.
                if (Math.Max(Math.Abs(x), Math.Abs(y)) >= 10)
                {
                    Assert.True(map.GetAt(x, y).IsRoad());
                    Assert.Null(cover[(x, y)]);
                }
                else
                {
                    // The five cells x -2 to 2 on row -9 belong to the cube with _colourId -10;
                    // every other inner cell's cube carries the map's rule index.
                    Assert.Equal(y == -9 && Math.Abs(x) <= 2 ? -10 : map.GetAt(x, y).GetRuleIndex(), cover[(x, y)]._colourId);
                }
            }
        }
        foreach (LocationCube cube in Host.Objects<LocationCube>())
        {
            int size = BuildingRules.GetInstance.GetSize(cube._colourId);
            // The -10 cube covers five cells, one row of five, not GetSize's 5 × 5 = 25; every
            // other cube covers exactly size × size grid cells.
            Assert.Equal(cube._colourId == -10 ? 5 : size * size, cover.Values.Count(covering => covering == cube));
        }
        Assert.Equal("mode: Find", Line(Host.Print(), "mode:"));
        AssertSelectedButton(ModeBar.Mode.Find);
    }

    [Fact]
    public void ModeBarClickSelectsOnlyItsButtonSetsTheModeAndClearsTheSelection()
    {
        Host.Build(2, false);
        // Find is the mode after Build, so this tap is expected to select the cube at (0, 0) and
        // mark its cells with '*'.
        Assert.Contains('*', Host.Run("tap 0 0"));

        string screen = Host.Run("chisel");

        Assert.Equal("mode: Chisel", Line(screen, "mode:"));
        AssertSelectedButton(ModeBar.Mode.Chisel);
        Assert.DoesNotContain('*', screen);
    }

    [Fact]
    public void FindTapShowsTheBuildingOrTheHubAndAModeChangeSlidesThePanelOut()
    {
        Host.Build(3, false);
        BuildingRules rules = BuildingRules.GetInstance;
        int type = Host.Find<LocationMap>().GetAt(0, 0).GetRuleIndex();
        BuildingRule rule = rules.GetRule(type);
        Image background = Host.Find<SelectionManager>().transform.Find("BgSquare").GetComponent<Image>();

        Host.Run("tap 0 0");
        // The panel starts at y 500 in Host.Build and is expected at y 0 after these 30 frames,
        // half a second at the stub's 60 frames a second.
        string screen = Host.Run("wait 30");

        int consumed = rule.consumes.Count;
        // Consumed icons sit 55 apart from 0, the arrow 5 past the last consumed slot, produced
        // icons 65 past theirs: with 2 consumed and 1 produced, the x values are 0, 55, arrow 115,
        // product 175.
        string row = "row:" + string.Concat(rule.consumes.Select((c, i) => $" {rules.GetRule(c).icon.name}@{55 * i}"))
            + $" rightArrow@{55 * consumed + 5}" + string.Concat(Enumerable.Range(0, rule.produces).Select(i => $" {rule.icon.name}@{55 * (consumed + i) + 65}"));
        Assert.Equal(row, Line(screen, "row:"));
        Assert.StartsWith("panel: y 0.0 ", Line(screen, "panel:"));
        Assert.EndsWith(" icon " + rule.icon.name, Line(screen, "panel:"));
        Assert.Equal(rules.GetColour(type), background.color);

        // The hub shows no icon, only the arrow at 5, and its five selected cells print as '#*'
        // each.
        screen = Host.Run("tap 0 -9");

        Assert.Equal("row: rightArrow@5", Line(screen, "row:"));
        Assert.EndsWith(" icon none", Line(screen, "panel:"));
        Assert.Equal(rules.GetColour(-10), background.color);
        Assert.Contains("#*#*#*#*#*", Line(screen, " -9"));

        // A mode change is expected to send the panel back to y 500 within 30 frames.
        Host.Run("move");
        Assert.StartsWith("panel: y 500.0 ", Line(Host.Run("wait 30"), "panel:"));
    }

    [Fact]
    public void ChiselTapTurnsABuildingToRoadAndPowersTheBuildingsAlongIt()
    {
        Host.Build(4, false);
        BuildingRules rules = BuildingRules.GetInstance;
        LocationMap map = Host.Find<LocationMap>();
        Host.Run("chisel");
        List<(int x, int y)> square = Square(Host.CubeAt(0, 0)).ToList();
        int cubes = Host.Objects<LocationCube>().Length;

        // The hub is tapped first, then (0, 0) twice; afterwards exactly one cube is gone, the hub
        // still stands and every cell of the earlier square is road.
        Host.Run("tap 0 -9");
        Host.Run("tap 0 0");
        Host.Run("tap 0 0");

        Assert.Equal(cubes - 1, Host.Objects<LocationCube>().Length);
        Assert.Equal(-10, Host.CubeAt(0, -9)._colourId);
        foreach ((int x, int y) in square)
        {
            Assert.True(map.GetAt(x, y).IsRoad());
            Assert.Null(Host.CubeAt(x, y));
            // Where(cube => cube) uses the bool conversion to drop null neighbours, which are road
            // cells.
            foreach (LocationCube neighbour in new[] { Host.CubeAt(x - 1, y), Host.CubeAt(x + 1, y), Host.CubeAt(x, y - 1), Host.CubeAt(x, y + 1) }.Where(cube => cube))
            {
                Assert.Equal(rules.GetColour(neighbour._colourId), Colour(neighbour));
            }
        }
        // With seed 4 the cube at (-8, 8) is out of reach of the new road, so it must keep its
        // subdued colour.
        LocationCube far = Host.CubeAt(-8, 8);
        Assert.Equal(rules.GetSubduedColour(far._colourId), Colour(far));
        Assert.NotEqual(rules.GetColour(far._colourId), Colour(far));
    }

    [Fact]
    public void ChiselledRoadAroundAClusterCutsItOffAndItCollapses()
    {
        Host.Build(5, false);
        LocationMap map = Host.Find<LocationMap>();
        Host.Run("chisel");
        LocationCube target = Host.CubeAt(0, 0);
        List<(int x, int y)> square = Square(target).ToList();

        // Each non-road cell touching the target's square from outside is tapped in turn, and the
        // target must survive until the last of them is tapped.
        foreach ((int x, int y) in square.SelectMany(c => new[] { (c.x - 1, c.y), (c.x + 1, c.y), (c.x, c.y - 1), (c.x, c.y + 1) }).Except(square).Where(c => !map.GetAt(c.Item1, c.Item2).IsRoad()))
        {
            Assert.True(target);
            Host.Run($"tap {x} {y}");
        }

        // False through the bool conversion means the target has been destroyed.
        Assert.False(target);
        Assert.All(square, c => Assert.True(map.GetAt(c.x, c.y).IsRoad()));
    }

    [Fact]
    public void AClusterWhoseLastLinkIsChiselledIntoTheOuterRoadStays()
    {
        // A 1×1 at (-8, y) beside a 1×1 on the edge at (-9, y); its other neighbours are away from the edge.
        Func<int, int, bool> single = (x, y) => Square(Host.CubeAt(x, y)).Count() == 1;
        // Holds when every cell the cube at x, y covers lies within 8 of the centre, inside the
        // ring at 9.
        Func<int, int, bool> inner = (x, y) => Square(Host.CubeAt(x, y)).All(c => Math.Max(Math.Abs(c.x), Math.Abs(c.y)) <= 8);
        int row = int.MinValue;
        for (int seed = 9; row == int.MinValue && seed < 29; seed++)
        {
            Host.Build(seed, false);
            // int.MinValue is the default when no row fits, which keeps the loop trying seeds 9 to
            // 28.
            row = Enumerable.Range(-7, 15).FirstOrDefault(y => single(-9, y) && single(-8, y) && inner(-8, y + 1) && inner(-8, y - 1) && inner(-7, y), int.MinValue);
        }
        Host.Run("chisel");
        LocationCube kept = Host.CubeAt(-8, row);

        // The three inner neighbours go first, so the edge cell (-9, row) is the kept cube's last
        // link when it is chiselled.
        Host.Run($"tap -8 {row + 1}");
        Host.Run($"tap -8 {row - 1}");
        Host.Run($"tap -7 {row}");
        Host.Run($"tap -9 {row}");

        Assert.True(Host.Find<LocationMap>().GetAt(-9, row).IsRoad());
        Assert.True(kept);
    }

    [Fact]
    public void PinchZoomDragPansWithoutBreakingAndSpreadZoomsInWithinItsClamp()
    {
        Host.Build(6, false);
        Transform camera = Camera.main.transform;
        Host.Run("chisel");

        // A one-finger drag of 100 pixels to the right is expected to pan the camera left past x
        // -1, and the tap after it must still find the cube at (0, 0).
        Host.Run("touch 360 640");
        Host.Run("touch 460 640");
        Host.Run("tap 0 0");

        Assert.True(camera.position.x < -1f);
        Assert.NotNull(Host.CubeAt(0, 0));

        // An empty touch lifts every finger, so both fingers of the next command are Began and a
        // fresh pinch starts; the spread then grows from 120 to 320 pixels.
        Host.Run("touch");
        Host.Run("touch 300 640 420 640");
        Host.Run("touch 200 640 520 640");
        Assert.InRange(camera.position.z, -39f, -1f);

        // A spread across the full 720-pixel width is expected to reach the zoom clamp exactly, at
        // z -0.01.
        Host.Run("touch 0 640 720 640");
        Assert.Equal(-0.01f, camera.position.z);
    }

    [Fact]
    public void PinchZoom1DKeepsTheStartWorldPointsUnderTheFingers()
    {
        Host.Build(7, true);
        // These world points are taken with the camera where it starts; after the fingers move
        // apart, each must still lie under its finger to three decimals.
        Vector3 start0 = Under(300, 600);
        Vector3 start1 = Under(420, 720);

        Host.Run("touch 300 600 420 720");
        Host.Run("touch 240 540 480 780");

        foreach ((Vector3 start, Vector3 now) in new[] { (start0, Under(240, 540)), (start1, Under(480, 780)) })
        {
            Assert.Equal(start.x, now.x, 3);
            Assert.Equal(start.y, now.y, 3);
        }
    }

    private static Vector3 Under(float x, float y)
    {
        // The camera's distance to z = 0 is passed as z, so the result lies on that plane: with
        // the camera at z -40, point.z is 40 and the result's z is -40 + 40 = 0.
        return Camera.main.ScreenToWorldPoint(new Vector3(x, y, -Camera.main.transform.position.z));
    }

    [Fact]
    public void BuildingRulesHaveTheRoadSizesOneToThreeAcyclicConsumptionAndTheHub()
    {
        Host.Build(8, false);
        BuildingRules rules = BuildingRules.GetInstance;

        Assert.Equal(1, rules.GetSize(0));
        Assert.Equal(Color.black, rules.GetColour(0));
        Assert.Null(rules.GetRule(0).icon);
        for (int i = 1; i <= 11; i++)
        {
            List<int> consumes = rules.GetRule(i).consumes;
            Assert.InRange(rules.GetSize(i), 1, 3);
            // consumes must be sorted and must not hold i, and no consumed rule may consume i
            // back, which rules out cycles of length one or two.
            Assert.Equal(consumes.OrderBy(c => c), consumes);
            Assert.DoesNotContain(i, consumes);
            Assert.All(consumes, c => Assert.DoesNotContain(i, rules.GetRule(c).consumes));
        }
        // The hub, rule -10, is grey and has size 5, though it covers only one row of five cells
        // in the scene.
        Assert.Equal(5, rules.GetSize(-10));
        Assert.Equal(new Color(0.65f, 0.65f, 0.65f, 1f), rules.GetColour(-10));
    }
}
