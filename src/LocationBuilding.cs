/*
 * One grid cell that either owns a building type or, as part of a larger building's footprint,
 * points at the owning cell. Type, road and working queries follow _pointerTo to the owner, so a
 * whole footprint answers as one building. Embiggen claims the footprint and GenerateGameobjects
 * creates the visible cube. GotDestroyed turns the owner into road, asks the map to remove
 * building clusters cut off from the outer road, and then recomputes road groups.
 */
using UnityEngine;
using System;

public class LocationBuilding
{
    private Vector2Int _pos;
    private LocationMap _map;
    private LocationCube _cube;
    private UnityEngine.Object _cubePrefab;

    private int _ruleIndex;
    /// <summary>
    /// -1 means no group is assigned; a map pass gives groups only to road cells.
    /// </summary>
    private int _roadgroup = -1;
    /// <summary>
    /// Visit marker for the map's dangling-group search; 1 means visited.
    /// </summary>
    private int _recurseFlag = -1;

    /// <summary>
    /// Set only on footprint cells other than the owner's own cell at _pos.
    /// </summary>
    private LocationBuilding _pointerTo;

    public int GetRuleIndex()
    {
        if (_pointerTo != null)
        {
            return _pointerTo.GetRuleIndex();
        }
        return _ruleIndex;
    }

    public void SetRoadgroup(int roadgroup)
    {
        _roadgroup = roadgroup;
    }
    public int GetRoadgroup()
    {
        return _roadgroup;
    }
    public int GetPointedRoadgroup()
    {
        if(_pointerTo != null)
        {
            return _pointerTo.GetRoadgroup();
        }
        return _roadgroup;
    }
    public bool IsRoad()
    {
        if(_pointerTo != null)
        {
            return _pointerTo.IsRoad();
        }
        return _ruleIndex == 0;
    }
    public void SetRecurseFlag(int recurseFlag)
    {
        _recurseFlag = recurseFlag;
    }
    public int GetRecurseFlag()
    {
        return _recurseFlag;
    }

    public LocationBuilding(LocationMap map, Vector2Int pos, int ruleIndex)
    {
        _map = map;
        _pos = pos;
        _ruleIndex = ruleIndex;
        _cubePrefab = Resources.Load("Prefabs/Cube");
    }

    /// <summary>
    /// Returns false when the footprint cannot be claimed, and the map then swaps in a small type.
    /// Footprints grow right and up from _pos: a size-2 owner at (3,4) covers (3,4), (4,4), (3,5)
    /// and (4,5). A cell outside the grid makes the map lookup throw, which the catch turns into
    /// false.
    /// </summary>
    public bool Embiggen()
    {
        if(_pointerTo != null)
        {
            return true;
        }
        int size = BuildingRules.GetInstance.GetSize(_ruleIndex);
        if (size == 1)
        {
            return true;
        }
        try
        {
            // Type -10 takes a one-row strip of five cells to the right, with no checks.
            if(_ruleIndex == -10)
            {
                for (int i = 1; i < size; i++)
                {
                    _map.GetAt(_pos.x + i, _pos.y).SetPointer(this);
                }
                _cube.SetSize(_ruleIndex);
                return true;
            }

            // Every cell is checked before any is claimed, so a failed check leaves the map
            // untouched.
            for (int i = 0; i < size; i++)
            {
                for (int j = 0; j < size; j++)
                {
                    if (!_map.GetAt(_pos.x + i, _pos.y + j).CanBeOverwritten())
                    {
                        return false;
                    }
                }
            }
            for (int i = 0; i < size; i++)
            {
                for (int j = 0; j < size; j++)
                {
                    if (i == 0 && j == 0) {
                        continue;
                    }
                    _map.GetAt(_pos.x + i, _pos.y + j).SetPointer(this);
                }
            }
            _cube.SetSize(_ruleIndex);
        }
        catch
        {
            return false;
        }
        return true;
    }

    public void MakeSafe()
    {
        // Rerolls to a size-1 type, or to road type 0 if none exist, then rebuilds the cube.
        _ruleIndex = BuildingRules.GetInstance.GetRandomSmallBuildingType();
        GenerateGameobjects();
    }

    public void SetPointer(LocationBuilding building)
    {
        // The owner's cube is scaled to cover this cell, so this cell's own cube is removed.
        if (_cube)
        {
            UnityEngine.Object.Destroy(_cube.gameObject);
            _cube = null;
        }
        _pointerTo = building;
    }
    public bool CanBeOverwritten()
    {
        // Road cells and cells already inside a footprint cannot be taken by a growing building.
        if(_pointerTo != null)
        {
            return false;
        }
        if(_ruleIndex == 0)
        {
            return false;
        }
        return true;
    }

    public void GenerateGameobjects()
    {
        if (_pointerTo != null)
        {
            return;
        }
        if (_cube)
        {
            UnityEngine.Object.Destroy(_cube.gameObject);
        }

        GameObject obj = (GameObject)UnityEngine.Object.Instantiate(_cubePrefab, new Vector3(_pos.x, _pos.y, 0.0f), Quaternion.identity);
        _cube = obj.GetComponent<LocationCube>();
        _cube.Init(this, _ruleIndex);
    }

    public void GotDestroyed(bool triggerRecalculate = true)
    {
        if (IsRoad())
        {
            return;
        }

        // Read before the index is cleared, since GetSize(0) always gives 1. Only the owner's
        // index changes; footprint cells follow the pointer and so read as road too.
        int size = BuildingRules.GetInstance.GetSize(_ruleIndex);
        _ruleIndex = 0;
        if (_cube)
        {
            _cube.Explode();
        }

        // Cascading calls pass false, so removing a cut-off cluster does not restart the checks
        // for each member.
        if (triggerRecalculate && _map)
        {
            _map.CheckForDanglingGroups(_pos.x, _pos.y);
            if (size == 2)
            {
                _map.CheckForDanglingGroups(_pos.x + 1, _pos.y);
                _map.CheckForDanglingGroups(_pos.x, _pos.y + 1);
                _map.CheckForDanglingGroups(_pos.x + 1, _pos.y + 1);
            }
            // Covers the eight border cells of the 3x3 footprint; the centre's neighbours all lie
            // inside the footprint.
            if (size == 3)
            {
                _map.CheckForDanglingGroups(_pos.x + 1, _pos.y);
                _map.CheckForDanglingGroups(_pos.x + 2, _pos.y);
                _map.CheckForDanglingGroups(_pos.x, _pos.y + 2);
                _map.CheckForDanglingGroups(_pos.x + 1, _pos.y + 2);
                _map.CheckForDanglingGroups(_pos.x + 2, _pos.y + 2);
                _map.CheckForDanglingGroups(_pos.x, _pos.y + 1);
                _map.CheckForDanglingGroups(_pos.x + 2, _pos.y + 1);
            }
            _map.Recalculate();
        }
    }
    
    public void SetWorking(bool working)
    {
        if(_pointerTo != null)
        {
            _pointerTo.SetWorking(working);
            return;
        }

        if (_cube)
        {
            _cube.SetWorking(working);
        }
    }
}
