/*
 * Drives a building selection panel. Awake caches the panel's background square and icon.
 * SetSelection fills them from the building's rule in BuildingRules, then rebuilds a row showing
 * what that rule consumes and produces. DeselectAll clears selection on the LocationCubes and
 * drops the building. Update slides the panel to y = 0 while a building is selected and toward y =
 * 500 when none is, so setting or clearing the building is what shows or hides it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Unity.VectorGraphics;

public class SelectionManager : MonoBehaviour
{
    /// <summary>
    /// Null means nothing is selected; Update reads this to pick the panel's target height.
    /// </summary>
    private LocationBuilding _selectedBuilding;
    private List<LocationCube> _allCubes;
    private Image _selectionBgColourSquare;
    private SVGImage _selectionIcon;

    public void DeselectAll()
    {
        // Scene cubes are gathered only while the list is empty, so later calls reuse the same
        // list.
        if (_allCubes.Count == 0)
        {
            _allCubes = ((LocationCube[])FindObjectsOfType(typeof(LocationCube))).ToList<LocationCube>();
        }
        foreach (LocationCube cube in _allCubes)
        {
            // Unity's bool conversion skips cubes destroyed since the list was gathered.
            if (cube)
            {
                cube.SetSelected(false);
            }
        }
        _selectedBuilding = null;
    }

    public void SetSelection(LocationBuilding building)
    {
        _selectedBuilding = building;
        int ruleIndex = building.GetRuleIndex();
        _selectionBgColourSquare.color = BuildingRules.GetInstance.GetColour(ruleIndex);

        Sprite icon = BuildingRules.GetInstance.GetRule(ruleIndex).icon;
        Color iconColour = BuildingRules.GetInstance.GetRule(ruleIndex).iconColour;
        _selectionIcon.sprite = icon;
        _selectionIcon.color = iconColour;
        SetProductionDetails();
    }

    /// <summary>
    /// Requires a selected building, because it reads that building's rule index; SetSelection
    /// assigns one before calling it.
    /// </summary>
    public void SetProductionDetails()
    {
        GameObject ProductionIconPrefab = Resources.Load("Prefabs/ProductionIcon") as GameObject;
        Transform parent = this.transform.Find("SelectionProductionDetails");

        // Clears the previous selection's icons before laying out new ones.
        foreach (Transform child in parent)
        {
            Destroy(child.GetComponent<SVGImage>());
            Destroy(child.gameObject);
        }
        int ruleIndex = _selectedBuilding.GetRuleIndex();
        BuildingRule rule = BuildingRules.GetInstance.GetRule(ruleIndex);
        BuildingRules Rules = BuildingRules.GetInstance;
        float xPos = 0f;
        float width = 50f;
        float margin = 5f;
        // Icons run left to right, each advancing width plus margin (55), with one extra margin
        // before and after the arrow. Two consumed icons land at 0 and 55, the arrow at 115, and
        // the first produced icon at 175.
        foreach (int consumedRuleIndex in rule.consumes)
        {
            GameObject iconObject = Instantiate(ProductionIconPrefab, parent);
            Sprite icon = Rules.GetRule(consumedRuleIndex).icon;
            Color iconColour = Rules.GetRule(consumedRuleIndex).iconColour;
            iconObject.GetComponent<SVGImage>().sprite = icon;
            iconObject.GetComponent<SVGImage>().color = iconColour;
            iconObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(xPos, 0f);
            xPos += width + margin;
        }
        xPos += margin;
        GameObject arrow = Instantiate(ProductionIconPrefab, parent);
        // The arrow takes its sprite from a SpriteRenderer on a loaded prefab; its colour stays as
        // the prefab's.
        arrow.GetComponent<SVGImage>().sprite = ((GameObject)Resources.Load("OtherIcons/rightArrow")).GetComponent<SpriteRenderer>().sprite;
        arrow.GetComponent<RectTransform>().anchoredPosition = new Vector2(xPos, 0f);
        xPos += width + margin;
        xPos += margin;
        // produces is a count, so the building's own icon is repeated that many times.
        for (int i = 0; i < rule.produces; i++)
        { 
            GameObject iconObject = Instantiate(ProductionIconPrefab, parent);
            Sprite icon = Rules.GetRule(ruleIndex).icon;
            Color iconColour = Rules.GetRule(ruleIndex).iconColour;
            iconObject.GetComponent<SVGImage>().sprite = icon;
            iconObject.GetComponent<SVGImage>().color = iconColour;
            iconObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(xPos, 0f);
            xPos += width + margin;
        }

    }
    void Awake()
    {
        _allCubes = new List<LocationCube>();
        // Both child objects are looked up by name once here and cached for SetSelection.
        _selectionBgColourSquare = transform.Find("BgSquare").GetComponent<Image>();
        _selectionIcon = transform.Find("SelectionIcon").GetComponent<SVGImage>();
    }

    // Update is called once per frame
    void Update()
    {
        RectTransform rt = GetComponent<RectTransform>();
        float desired = 0f;
        if (_selectedBuilding == null)
        {
            desired = 500f;
        }
        // Each frame covers a fraction 20 * deltaTime of the remaining gap; at 60 fps that is
        // about a third, so the first step from 0 toward 500 reaches about 167.
        float newY = rt.anchoredPosition.y + (desired - rt.anchoredPosition.y) * 20f * Time.deltaTime;
        rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, newY);
    }
}
