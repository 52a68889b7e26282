/*
 * Holds a 23 by 23 grid of cells, from -11 to 11 on each axis, and keeps road groups and working
 * state up to date. Start fills the grid with weighted random types, keeps a two-cell road border
 * and a strip for the hub, grows multi-cell buildings and places the hub. Recalculate labels each
 * connected road network; group 0 grows from the corner, and the other groups mark the buildings
 * beside them as working. After a building is destroyed, CheckForDanglingGroups removes any
 * neighbouring cluster that no longer reaches group 0.
 */
using System.Collections.Generic;
using UnityEngine;

public class LocationMap : MonoBehaviour
{
    private UnityEngine.Object _Cube;
    
    /// <summary>
    /// Indexed [x][y]. A lookup outside -11..11 throws, and several methods rely on catching or
    /// avoiding that.
    /// </summary>
    private Dictionary<int, Dictionary<int, LocationBuilding>> _Grid;
    private int _gridSize = 11;
    /// <summary>
    /// One list per road group of the non-road cells reached from it; index 0 is the outer network.
    /// </summary>
    private List<List<LocationBuilding>> _roadsideThings;

    private LocationBuilding _rootHub;

    public LocationBuilding GetAt(Vector2Int pos)
    {
        return GetAt(pos.x, pos.y);
    }
    public LocationBuilding GetAt(int x, int y)
    {
        return _Grid[x][y];
    }

    void Start()
    {
        _roadsideThings = new List<List<LocationBuilding>>();

        _Grid = new Dictionary<int, Dictionary<int, LocationBuilding>>();
        for (int x = -_gridSize; x <= _gridSize; x++)
        {
            _Grid[x] = new Dictionary<int, LocationBuilding>();
            for (int y = -_gridSize; y <= _gridSize; y++)
            {
                int rnd = BuildingRules.GetInstance.GetRandomBuildingType();
                // An x or y of -11, -10, 10 or 11 gives a road border two cells thick.
                if(x<=-_gridSize+1 || x >= _gridSize-1)
                {
                    rnd = 0;
                }
                if (y <= -_gridSize + 1 || y >= _gridSize - 1)
                {
                    rnd = 0;
                }
                // Row y = -9 from x = -2 to 2 stays road for the five-wide hub placed at the end.
                if(y == 2-_gridSize && x < 3 && x > -3)
                {
                    rnd = 0;
                }
                _Grid[x][y] = new LocationBuilding(this, new Vector2Int(x, y), rnd);
                // Road cells get no cube.
                if(rnd != 0)
                {
                    _Grid[x][y].GenerateGameobjects();
                }
            }
        }

        // Cells are visited by x, then by ascending y. A building that grows turns its neighbours
        // into pointer cells, which CanBeOverwritten then skips. Road cells cannot be claimed, so
        // the border and the hub strip stay free.
        for (int x = -_gridSize; x <= _gridSize; x++)
        {
            for(int y = -_gridSize; y <= _gridSize; y++)
            {
                if (_Grid[x][y].CanBeOverwritten())
                {
                    if (!_Grid[x][y].Embiggen())
                    {
                        _Grid[x][y].MakeSafe();
                    }
                }
            }
        }

        // The hub takes (-2, -9) and claims (-1..2, -9) through Embiggen. It reads only those
        // neighbours from the grid, so it can grow before being stored.
        _rootHub = new LocationBuilding(this, new Vector2Int(-2, 2 - _gridSize), -10);
        _rootHub.GenerateGameobjects();
        _rootHub.Embiggen();
        _Grid[-2][2 - _gridSize] = _rootHub;

    }

    /// <summary>
    /// Clears all labels and working flags, labels group 0 from (-10, -10), then gives each still
    /// unlabelled road cell its own new group.
    /// </summary>
    public void Recalculate()
    {
        for (int x = -_gridSize; x <= _gridSize; x++)
        {
            for (int y = -_gridSize; y < _gridSize; y++)
            {
                _Grid[x][y].SetRoadgroup(-1);
                _Grid[x][y].SetWorking(false);
            }
        }

        _roadsideThings = new List<List<LocationBuilding>>();
        _roadsideThings.Add(new List<LocationBuilding>());
        FloodfillRoadgroup(-_gridSize+1, -_gridSize+1, 0, true);

        for (int x = -_gridSize; x <= _gridSize; x++)
        {
            for (int y = -_gridSize; y < _gridSize; y++)
            {
                if (_Grid[x][y].IsRoad() && _Grid[x][y].GetRoadgroup() == -1)
                {
                    _roadsideThings.Add(new List<LocationBuilding>());
                    // Filling from a new group turns on every building that touches that road
                    // network.
                    FloodfillRoadgroup(x, y, _roadsideThings.Count - 1);
                }
            }
        }
    }

    /// <summary>
    /// A labelled road cell ends the branch. A non-road cell is recorded for the group, set working
    /// unless the fill is for group 0, and does not spread. With outside set, a road cell spreads
    /// only if three or four of its neighbours are roads. Group 0 therefore covers the thick border
    /// but stops at one-cell-wide roads, which later get their own groups. An off-grid lookup
    /// throws, and the empty catch ends that visit.
    /// </summary>
    private void FloodfillRoadgroup(int x, int y, int roadgroup, bool outside=false)
    {
        try
        {
            if (_Grid[x][y].IsRoad())
            {
                if (_Grid[x][y].GetRoadgroup() != -1)
                {
                    return;
                }

                _Grid[x][y].SetRoadgroup(roadgroup);
                if (outside)
                {
                    int adjacents = 0;
                    if (_Grid[x - 1][y].IsRoad())
                    {
                        adjacents++;
                    }
                    if (_Grid[x + 1][y].IsRoad())
                    {
                        adjacents++;
                    }
                    if (_Grid[x][y - 1].IsRoad())
                    {
                        adjacents++;
                    }
                    if (_Grid[x][y + 1].IsRoad())
                    {
                        adjacents++;
                    }
                    if (adjacents <= 2)
                    {
                        return;
                    }

                }
                FloodfillRoadgroup(x - 1, y, roadgroup, outside);
                FloodfillRoadgroup(x + 1, y, roadgroup, outside);
                FloodfillRoadgroup(x, y - 1, roadgroup, outside);
                FloodfillRoadgroup(x, y + 1, roadgroup, outside);
            }
            else
            {
                // A building beside several road cells of one group is added once for each such
                // cell.
                _roadsideThings[roadgroup].Add(_Grid[x][y]);
                if (!outside)
                {
                    _Grid[x][y].SetWorking(true);
                }
            }
        }
        catch
        {

        }
    }

    void ResetRecurseFlag()
    {
        for (int x = -_gridSize; x <= _gridSize; x++)
        {
            for (int y = -_gridSize; y < _gridSize; y++)
            {
                // 0 marks a cell as not visited.
                _Grid[x][y].SetRecurseFlag(0);
            }
        }
    }
    /// <summary>
    /// Relabels only group 0 and leaves other road groups unset, relying on GotDestroyed calling
    /// Recalculate afterwards. Each of the four neighbours of (x, y) is then tested on its own.
    /// </summary>
    public void CheckForDanglingGroups(int x, int y)
    {
        for (int mx = -_gridSize; mx <= _gridSize; mx++)
        {
            for (int my = -_gridSize; my < _gridSize; my++)
            {
                _Grid[mx][my].SetRoadgroup(-1);
            }
        }
        _roadsideThings = new List<List<LocationBuilding>>();
        _roadsideThings.Add(new List<LocationBuilding>());
        FloodfillRoadgroup(-_gridSize + 1, -_gridSize + 1, 0, true);

        CheckForDanglingGroup(x +1, y);
        CheckForDanglingGroup(x -1, y);
        CheckForDanglingGroup(x, y+1);
        CheckForDanglingGroup(x, y-1);
    }

    void CheckForDanglingGroup(int x, int y)
    {
        ResetRecurseFlag();

        // False means the whole cluster was searched without reaching group 0, so every cell
        // flagged 1 belongs to it and is destroyed without further checks. A true result leaves
        // partial flags, which the next reset clears.
        if (!RecursiveDanglingGroupCheck(x, y))
        {
            for (int mx = -_gridSize; mx <= _gridSize; mx++)
            {
                for (int my = -_gridSize; my < _gridSize; my++)
                {
                    if(_Grid[mx][my].GetRecurseFlag() == 1)
                    {
                        _Grid[mx][my].GotDestroyed(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns true once any path of building cells reaches a group-0 road, and visited cells
    /// return false so loops end. Only road cells carry a group, and pointer cells report their
    /// owner's. For example, a neighbour that is a group-0 road returns true at once. A road of
    /// another group returns false with nothing flagged, so nothing is destroyed.
    /// </summary>
    bool RecursiveDanglingGroupCheck(int x, int y)
    {
        if (_Grid[x][y].GetRecurseFlag() == 1)
        {
            return false;
        }
        if( _Grid[x][y].GetPointedRoadgroup() == 0)
        {
            return true;
        }
        if(_Grid[x][y].GetRuleIndex() == 0)
        {
            return false;
        }

        _Grid[x][y].SetRecurseFlag(1);

        if (RecursiveDanglingGroupCheck(x + 1, y))
        {
            return true;
        }
        if (RecursiveDanglingGroupCheck(x - 1, y))
        {
            return true;
        }
        if (RecursiveDanglingGroupCheck(x, y + 1))
        {
            return true;
        }
        if (RecursiveDanglingGroupCheck(x, y - 1))
        {
            return true;
        }

        return false;
    }
    /// <summary>
    /// Flags and destroys every non-road cell connected to (x, y), without recalculation; road
    /// cells are flagged but end the branch.
    /// </summary>
    void RecursiveDestroy(int x, int y)
    {
        if (_Grid[x][y].GetRecurseFlag() == 1)
        {
            return;
        }
        _Grid[x][y].SetRecurseFlag(1);
        if (_Grid[x][y].GetRuleIndex() == 0)
        {
            return;
        }
        _Grid[x][y].GotDestroyed(false);

        RecursiveDestroy(x + 1, y);
        RecursiveDestroy(x - 1, y);
        RecursiveDestroy(x, y+1);
        RecursiveDestroy(x, y - 1);
    }

    void Update()
    {
        
    }
}
