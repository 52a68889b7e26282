/*
 * Builds, once per run, a random table of building types and answers lookups into it. The private
 * constructor runs on the first GetInstance call and loads and shuffles the icon sprites. It then
 * adds index 0 as the black size-1 road type and rolls eleven more types, each with a size, three
 * colours, an icon, an output count and a list of consumed type indices. Two weighted index lists
 * kept beside the table feed the random pickers. The colour and size getters answer index 0 (road)
 * and -10 themselves, giving -10 a size of 5 and a fixed grey.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public struct BuildingRule
{
    public int size;
    public Color colour;
    public Color subduedColour;
    public Sprite icon;
    public Color iconColour;

    public List<int> consumes;
    public int produces;

    /// <summary>
    /// Starts with no icon, an icon colour equal to the main colour, an output of 1 and an empty
    /// consumes list; callers set the rest afterwards.
    /// </summary>
    public BuildingRule(int insize, Color incolour, Color inSubduedColour)
    {
        size = insize;
        colour = incolour;
        subduedColour = inSubduedColour;
        icon = null;
        iconColour = incolour;
        produces = 1;

        consumes = new List<int>();
    }
}

public sealed class BuildingRules
{
    /// <summary>
    /// Guards the lazy creation below, so concurrent first calls still construct only one table.
    /// </summary>
    private static readonly object padlock = new object();
    private static BuildingRules instance = null;

    public static BuildingRules GetInstance
    {
        get
        {
            lock (padlock)
            {
                if (instance == null)
                {
                    instance = new BuildingRules();
                }
                return instance;
            }
        }
    }

    private float _salt;

    private List<BuildingRule> _rules;

    private List<int> _sizeDistribution;
    private List<int> _smallBuildings;
    private List<Sprite> _buildingIcons;

    private float RandHash(float f) {
        float pow = Mathf.Sin(f + _salt) * 43758.5453123f;
        return pow - (int)pow;
    }

    private BuildingRules()
    {
        _salt = UnityEngine.Random.value;

        _rules = new List<BuildingRule>();
        
        _sizeDistribution = new List<int>();
        _smallBuildings = new List<int>();

        _buildingIcons = new List<Sprite>();

        foreach (GameObject go in Resources.LoadAll("Icons", typeof(GameObject)))
        {
            _buildingIcons.Add(go.GetComponent<SpriteRenderer>().sprite);
        }

        // Sorting on a fresh random key per element shuffles the icons, so each run pairs types
        // with different sprites. The loop below reads entries 1 to 11, so the folder must yield
        // at least 12 icons.
        _buildingIcons = _buildingIcons.OrderBy(x => UnityEngine.Random.value).ToList();

        _rules.Add(new BuildingRule(1,
            Color.black,
            Color.black));

        int numIndex = 11;
        // Shared hue base in [0, 0.7). Each type adds up to 0.3 more, so hues stay inside [0, 1)
        // and cluster in a 0.3-wide band per run.
        float globalColourOffset = UnityEngine.Random.value*0.7f;

        for (int i = 1; i < numIndex+1; i++)
        {   
            // Thresholds overlap: below 0.2 gives 3, below 0.6 gives 2, else 1. That is about 20%
            // size 3, 40% size 2 and 40% size 1.
            float sizeRand = UnityEngine.Random.value;
            int size = 1;
            if (sizeRand < 0.6f)
            {
                size = 2;
            }
            if (sizeRand < 0.2f)
            {
                size = 3;
            }
            
            float colourOffset = UnityEngine.Random.value * 0.3f + globalColourOffset;
            // One roll drives both multipliers. Below 0.25 gives saturation x0.5, below 0.5 gives
            // x0.75, else x1. Only above 0.75 is the brightness full; otherwise it is 0.85.
            float colourRng = UnityEngine.Random.value;
            float satMult = 1.0f;
            if (colourRng < 0.5f)
            {
                satMult = 0.75f;
            }
            if (colourRng < 0.25f)
            {
                satMult = 0.5f;
            }
            float valMult = 0.85f;
            if (colourRng > 0.75f)
            {
                valMult = 1f;
            }

            Color colour = Color.HSVToRGB(colourOffset, satMult * 0.6f, 1.0f * valMult);
            // Same hue at half the saturation and 0.6 of the brightness.
            Color subduedColour = Color.HSVToRGB(colourOffset, satMult * 0.3f, 0.6f * valMult);
            Color iconColour = Color.HSVToRGB(colourOffset, satMult * 0.35f, 1.0f);
            BuildingRule newRule = new BuildingRule(size,
                colour,
                subduedColour);
            newRule.icon = _buildingIcons[i];
            newRule.iconColour = iconColour;
            newRule.produces = 1;
            if (UnityEngine.Random.value < 0.3f)
            {
                newRule.produces = 2;
            }

            // Adds consumed types until a roll fails. This stops at a self-reference, or when an
            // already-built lower rule consumes i, which keeps direct mutual consumption out.
            // Duplicates can still be added. Range excludes its upper bound, so numIndex + 1 lets the
            // last type be consumed too.
            while (UnityEngine.Random.value < 0.6f)
            {
                int consumed = UnityEngine.Random.Range(1, numIndex + 1);
                if (consumed == i || _rules.Count > consumed && _rules[consumed].consumes.Contains(i))
                {
                    break;
                }
                newRule.consumes.Add(consumed);
            }
            newRule.consumes.Sort();
            _rules.Add(newRule);

            // Weights picks by footprint area. Size 1 adds 9 entries, size 2 adds 9/4 = 2 and size
            // 3 adds 1, so small types are drawn far more often when the grid is filled.
            int density = 9/(size*size);
            for (int j = 0; j < density; j++)
            {
                _sizeDistribution.Add(i);
            }
            if (size == 1)
            {
                _smallBuildings.Add(i);
            }
        }
        // Logs each type as its index and a tab, then each consumed index followed by a comma.
        for (int i = 0; i < _rules.Count; i++)
        {
            BuildingRule rule = _rules[i];
            string letters = i.ToString() + "\t";
            foreach (int j in rule.consumes)
            {
                letters += j.ToString() + ",";
            }
            UnityEngine.Debug.Log(letters);
        }
    }

    public int GetRandomBuildingType()
    {
        // Falls back to the road type 0 when the list is empty.
        if (_sizeDistribution.Count == 0)
        {
            return 0;
        }
        return _sizeDistribution[UnityEngine.Random.Range(0, _sizeDistribution.Count)];
    }
    public int GetRandomSmallBuildingType()
    {
        if (_smallBuildings.Count == 0)
        {
            return 0;
        }
        return _smallBuildings[UnityEngine.Random.Range(0, _smallBuildings.Count)];
    }
    public Sprite GetIcon(int index)
    {
        // Negative indices read the road entry, whose icon is null.
        if (index < 0)
        {
            return _rules[0].icon;
        }

        return _rules[index].icon;
    }
    /// <summary>
    /// A negative index returns a default rule with a null icon, a clear colour and an empty consumes
    /// list.
    /// </summary>
    public BuildingRule GetRule(int index)
    {
        if(index < 0)
        {
            return new BuildingRule { consumes = new List<int>() };
        }
        return _rules[index];
    }
    public Color GetColour(int index)
    {
        // Index 0 (road) and -10 are answered without the table. -10 has no table entry, so it
        // must not reach the lookup at the end, and any other index outside 0..11 throws there.
        if(index == 0)
        {
            return Color.black;
        }
        if(index == -10)
        {
            return Color.HSVToRGB(0f, 0f, 0.65f);
        }

        return _rules[index].colour;
    }
    public Color GetSubduedColour(int index)
    {
        if (index == 0)
        {
            return Color.black;
        }
        if (index == -10)
        {
            return Color.HSVToRGB(0f, 0f, 0.65f);
        }
        return _rules[index].subduedColour;
    }
    public int GetSize(int index)
    {
        if(index == 0)
        {
            return 1;
        }
        // The 5 returned for -10 is the strip length LocationBuilding.Embiggen claims along one
        // row for that index.
        if (index == -10)
        {
            return 5;
        }

        return _rules[index].size;
    }
}
