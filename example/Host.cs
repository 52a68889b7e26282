// The start. It plays Unity's part: it builds in code what the scene and the prefabs would hold, with
// blank placeholder art, runs the player loop, and turns typed commands into clicks, taps and touches,
// printing the screen as text.
using System;
using System.Linq;
using System.Text;
using Unity.VectorGraphics;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
    public const string Commands = "commands: find | chisel | move | tap X Y | touch [SX SY ...] | wait [FRAMES]";

    public static void Main(string[] args)
    {
        int seed = int.TryParse(args.FirstOrDefault(arg => arg != "--pinch1d"), out int given) ? given : Environment.TickCount;
        Build(seed, args.Contains("--pinch1d"));
        Console.WriteLine("seed " + seed + "; " + Commands);
        Console.WriteLine(Print());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine(Run(line));
        }
    }

    /// <summary>
    /// A fresh scene with its assets, and its first frame.
    /// </summary>
    public static void Build(int seed, bool pinch1d)
    {
        PlayerLoop.Clear();
        UnityEngine.Random.InitState(seed);
        Input.touches = new Touch[0];

        Resources.Add("Materials/White", new Material { color = new Color(1f, 1f, 1f, 1f) });
        for (int i = 0; i < 12; i++)
        {
            Resources.Add("Icons/icon" + i, Icon("icon" + i));
        }
        Resources.Add("OtherIcons/rightArrow", Icon("rightArrow"));
        GameObject cube = new GameObject("Cube", typeof(LocationCube), typeof(Renderer));
        cube.transform.localScale = new Vector3(0.95f, 0.95f, 0.95f);
        cube.GetComponent<Renderer>().material = Resources.Load("Materials/White") as Material;
        Child(cube, "icon", typeof(SpriteRenderer));
        Child(cube, "selectionSquare", typeof(SpriteRenderer));
        Resources.Add("Prefabs/Cube", cube);
        Resources.Add("Prefabs/ProductionIcon", new GameObject("ProductionIcon", typeof(RectTransform), typeof(SVGImage)));

        GameObject camera = new GameObject("Main Camera", typeof(Camera), typeof(PinchZoom));
        if (pinch1d)
        {
            camera.AddComponent<PinchZoom1D>();
        }
        camera.transform.position = new Vector3(0f, 0f, -40f);

        // Unity's order of Start between objects is unspecified; here the mode buttons' Start runs
        // before that of the bar and the panel, which the default button's click reaches.
        foreach (ModeBar.Mode mode in Enum.GetValues(typeof(ModeBar.Mode)))
        {
            ModeBarButton button = new GameObject(mode.ToString(), typeof(RectTransform), typeof(SVGImage), typeof(ModeBarButton)).GetComponent<ModeBarButton>();
            button._mode = mode;
            button._default = mode == ModeBar.Mode.Find;
            button._selectedSprite = new Sprite { name = mode + "Selected" };
            button._unselectedSprite = new Sprite { name = mode + "Unselected" };
        }
        new GameObject("ModeBar", typeof(ModeBar));

        GameObject panel = new GameObject("SelectionPanel", typeof(RectTransform), typeof(SelectionManager));
        panel.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 500f);
        Child(panel, "BgSquare", typeof(Image));
        Child(panel, "SelectionIcon", typeof(SVGImage));
        Child(panel, "SelectionProductionDetails", typeof(RectTransform));

        new GameObject("Map", typeof(LocationMap));
        PlayerLoop.RunFrame();
    }

    /// <summary>
    /// An icon prefab with a blank placeholder sprite of its own name.
    /// </summary>
    private static GameObject Icon(string name)
    {
        GameObject icon = new GameObject(name, typeof(SpriteRenderer));
        icon.GetComponent<SpriteRenderer>().sprite = new Sprite { name = name };
        return icon;
    }

    private static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        GameObject child = new GameObject(name, components);
        child.transform.SetParent(parent.transform);
        return child;
    }

    /// <summary>
    /// Carries out one typed command, runs a frame and returns the screen. An unknown command
    /// returns the list of commands.
    /// </summary>
    public static string Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        int[] numbers = words.Skip(1).Select(word => int.TryParse(word, out int number) ? number : int.MinValue).ToArray();
        int frames = 1;
        switch (numbers.Contains(int.MinValue) ? null : words.FirstOrDefault())
        {
            case "find":
            case "chisel":
            case "move":
                // As Unity's Button calls its OnClick.
                Objects<ModeBarButton>().First(button => button._mode.ToString().ToLower() == words[0]).gameObject.SendMessage("OnClick");
                break;
            case "tap" when numbers.Length == 2:
                // As Unity's raycast delivers the mouse release to the cube under it.
                CubeAt(numbers[0], numbers[1])?.gameObject.SendMessage("OnMouseUp");
                break;
            case "touch" when numbers.Length % 2 == 0:
                Touch(numbers);
                break;
            case "wait" when numbers.Length < 2:
                frames = numbers.Length == 1 ? numbers[0] : 1;
                break;
            default:
                return Commands;
        }
        for (int i = 0; i < frames; i++)
        {
            PlayerLoop.RunFrame();
            // A finger that the next command does not move stays where it is.
            for (int j = 0; j < Input.touchCount; j++)
            {
                Input.touches[j].phase = TouchPhase.Stationary;
                Input.touches[j].deltaPosition = Vector2.zero;
            }
        }
        return Print();
    }

    /// <summary>
    /// Holds finger i at the i-th screen point: a new finger Began, a moved one Moved. Fingers
    /// beyond the points are lifted.
    /// </summary>
    private static void Touch(int[] points)
    {
        Touch[] held = Input.touches;
        Input.touches = new Touch[points.Length / 2];
        for (int i = 0; i < Input.touchCount; i++)
        {
            Vector2 position = new Vector2(points[2 * i], points[2 * i + 1]);
            Vector2 delta = i < held.Length ? position - held[i].position : Vector2.zero;
            TouchPhase phase = i >= held.Length ? TouchPhase.Began : delta.magnitude > 0f ? TouchPhase.Moved : TouchPhase.Stationary;
            Input.touches[i] = new Touch { fingerId = i, position = position, deltaPosition = delta, phase = phase };
        }
    }

    public static T[] Objects<T>() where T : UnityEngine.Object
    {
        return (T[])UnityEngine.Object.FindObjectsOfType(typeof(T));
    }

    public static T Find<T>() where T : UnityEngine.Object
    {
        return Objects<T>().FirstOrDefault();
    }

    /// <summary>
    /// The cube whose box covers the centre of grid cell x, y, or null.
    /// </summary>
    public static LocationCube CubeAt(int x, int y)
    {
        return Objects<LocationCube>().FirstOrDefault(cube =>
            Math.Abs(cube.transform.position.x - x) < cube.transform.localScale.x / 2f &&
            Math.Abs(cube.transform.position.y - y) < cube.transform.localScale.y / 2f);
    }

    /// <summary>
    /// The grid from the top row down, two characters a cell: '.' road where no cube is, '#' the
    /// hub, a to k an idle building of type 1 to 11 and A to K a working one, then '*' where the cube
    /// is selected. Below it the mode, the selection panel and the camera.
    /// </summary>
    public static string Print()
    {
        BuildingRules rules = BuildingRules.GetInstance;
        StringBuilder text = new StringBuilder();
        for (int y = 11; y >= -11; y--)
        {
            text.Append($"{y,3} ");
            for (int x = -11; x <= 11; x++)
            {
                LocationCube cube = CubeAt(x, y);
                if (cube == null)
                {
                    text.Append(". ");
                    continue;
                }
                bool working = cube.GetComponent<Renderer>().material.color != rules.GetSubduedColour(cube._colourId);
                char letter = cube._colourId < 0 ? '#' : (char)((working ? 'A' : 'a') + cube._colourId - 1);
                text.Append(letter).Append(cube.transform.Find("selectionSquare").GetComponent<SpriteRenderer>().enabled ? '*' : ' ');
            }
            text.AppendLine();
        }
        text.AppendLine("mode: " + Find<ModeBar>().GetMode());

        Transform panel = Find<SelectionManager>().transform;
        Color colour = panel.Find("BgSquare").GetComponent<Image>().color;
        text.AppendLine($"panel: y {((RectTransform)panel).anchoredPosition.y:0.0} colour #"
            + string.Concat(new[] { colour.r, colour.g, colour.b, colour.a }.Select(c => ((int)Math.Round(c * 255)).ToString("X2")))
            + " icon " + Name(panel.Find("SelectionIcon").GetComponent<SVGImage>().sprite));
        text.AppendLine("row:" + string.Concat(panel.Find("SelectionProductionDetails").Cast<Transform>()
            .Select(icon => $" {Name(icon.GetComponent<SVGImage>().sprite)}@{((RectTransform)icon).anchoredPosition.x}")));

        Vector3 position = Camera.main.transform.position;
        text.Append($"camera: {position.x:0.00} {position.y:0.00} {position.z:0.00}");
        return text.ToString();
    }

    private static string Name(Sprite sprite)
    {
        return sprite ? sprite.name : "none";
    }
}
