/*
 * Draws one building as a scaled cube with an icon and a selection square, and turns taps on it
 * into game actions. LocationBuilding creates it, calls Init, then calls SetSize when the building
 * spans several cells. Colour depends on the working flag and on the rule index kept in _colourId.
 * After Explode, every public method returns early. OnMouseUp reads the mode from ModeBar and acts
 * only when PinchZoom reports the touch stayed a tap, destroying or selecting the building.
 */
using UnityEngine;

public class LocationCube : MonoBehaviour
{
    /// <summary>
    /// Rule index last drawn; SetWorking reuses it to redraw with the new flag.
    /// </summary>
    public int _colourId;
    /// <summary>
    /// Cell position recorded at Init. SetSize offsets from it, so repeated calls do not drift.
    /// </summary>
    public Vector3 _originalPosition;

    private bool _working;
    private bool _exploded;

    private LocationBuilding _building;

    void Start()
    {
        _exploded = false;

        // Hides the selection square when the cube first appears.
        SetSelected(false);
    }

    public void Init(LocationBuilding source, int ruleIndex)
    {
        _building = source;
        SetColour(ruleIndex);
        _originalPosition = transform.position;
    }

    /// <summary>
    /// Working buildings use the full colour and others the subdued one, a duller version of the same
    /// hue.
    /// </summary>
    public void SetColour(int ruleIndex)
    {
        if (_exploded)
        {
            return;
        }

        _colourId = ruleIndex;
        // Reading material below gives the renderer a copy; the one from the last call is freed here.
        Destroy(GetComponent<Renderer>().material);
        GetComponent<Renderer>().material = Resources.Load("Materials/White") as Material;

        Color c;
        if (_working)
        {
            c = BuildingRules.GetInstance.GetColour(ruleIndex);
        } else
        {
            c = BuildingRules.GetInstance.GetSubduedColour(ruleIndex);
        }

        GetComponent<Renderer>().material.color = c;

        Sprite icon = BuildingRules.GetInstance.GetRule(ruleIndex).icon;
        Color iconColour = BuildingRules.GetInstance.GetRule(ruleIndex).iconColour;
        transform.Find("icon").GetComponent<SpriteRenderer>().sprite = icon;
        transform.Find("icon").GetComponent<SpriteRenderer>().color = iconColour;
    }

    public void SetSize(int ruleIndex)
    {
        if (_exploded)
        {
            return;
        }

        // Type -10 is 5 wide and 1.5 tall. Shifting x by 2 centres it over its five cells, and the
        // -0.25 shift makes it reach half a cell below its row.
        if(ruleIndex == -10)
        {
            float sizex = BuildingRules.GetInstance.GetSize(ruleIndex);
            float sizey = 1.5f;

            transform.localScale = new Vector3(sizex - 0.05f, sizey - 0.05f, 0.95f);
            transform.position = _originalPosition + new Vector3((sizex - 1) * 0.5f, -0.25f, 0.0f);
            return;
        }

        int size = BuildingRules.GetInstance.GetSize(ruleIndex);
        // The 0.05 shrink leaves a gap between neighbours. A size-3 cube becomes 2.95 wide and
        // moves right and up by 1, centring it on the 3x3 footprint whose lower-left cell is this
        // one.
        transform.localScale = new Vector3(size-0.05f, size-0.05f, 0.95f);
        transform.position = _originalPosition + new Vector3((size-1)*0.5f, (size-1) * 0.5f, 0.0f);
    }
    public void SetWorking(bool working)
    {
        if (_exploded)
        {
            return;
        }

        _working = working;

        // Redraws so the full or subdued colour takes effect at once.
        SetColour(_colourId);             
    }

    /// <summary>
    /// Marks the cube exploded, so its guards ignore later calls, and takes it out of view.
    /// </summary>
    public void Explode()
    {
        if (_exploded)
        {
            return;
        }

        _exploded = true;
        Destroy(gameObject);
    }

    void Update()
    {
        
    }

    void OnMouseUp()
    {
        if (_exploded)
        {
            return;
        }

        ModeBar modeBar = FindObjectOfType(typeof(ModeBar)) as ModeBar;
        PinchZoom pinchZoom = FindObjectOfType(typeof(PinchZoom)) as PinchZoom;
        // A drag or pinch clears the flag, so lifting a finger after panning breaks nothing.
        if (!pinchZoom.IfMoveCanBreak())
        {
            return;
        }


        ModeBar.Mode mode = modeBar.GetMode();
        if (mode == ModeBar.Mode.Chisel)
        {
            // Roads (0) and the -10 hub cannot be chiselled.
            if (_building.GetRuleIndex() <= 0)
            {
                return;
            }

            _building.GotDestroyed();
        }
        if (mode == ModeBar.Mode.Find)
        {
            SelectionManager manager = FindObjectOfType(typeof(SelectionManager)) as SelectionManager;
            // Clears the others first, so one building is selected at a time.
            manager.DeselectAll();
            manager.SetSelection(_building);
            SetSelected(true);
        }
    }

    public void SetSelected(bool selected)
    {
        if (_exploded)
        {
            return;
        }

        transform.Find("selectionSquare").GetComponent<SpriteRenderer>().enabled = selected;
    }
}
