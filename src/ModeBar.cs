/*
 * Holds the current input mode and the list of mode buttons. Awake gathers every ModeBarButton and
 * the SelectionManager, so both are ready when a button's Start sets the default mode. Changing
 * mode clears the selection, and DeselectAll resets every button's sprite but not the mode.
 */
using Unity.VectorGraphics;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public class ModeBar : MonoBehaviour
{
    public enum Mode
    {
        Find,
        Chisel,
        Move
    };
    private Mode _mode;

    public List<ModeBarButton> _buttons;

    private SelectionManager _selectionManager;
    void Awake()
    {
        _buttons = ((ModeBarButton[])FindObjectsOfType(typeof(ModeBarButton))).ToList<ModeBarButton>();
        _selectionManager = FindObjectOfType(typeof(SelectionManager)) as SelectionManager;
    }

    public void SetMode(Mode mode)
    {
        _selectionManager.DeselectAll();

        _mode = mode;
    }

    public Mode GetMode()
    {
        return _mode;
    }
    public void DeselectAll()
    {
        foreach (ModeBarButton button in _buttons)
        {
            button.Deselect();
        }
    }
    // Update is called once per frame
    void Update()
    {
        
    }
}
