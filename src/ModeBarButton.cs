/*
 * A button that, when clicked, resets all button sprites, shows its own selected sprite and
 * switches ModeBar to its mode. The button marked _default clicks itself in Start, which runs
 * after ModeBar.Awake, so the game opens in that mode.
 */
using Unity.VectorGraphics;
using UnityEngine;

public class ModeBarButton : MonoBehaviour
{
    public Sprite _selectedSprite;
    public Sprite _unselectedSprite;

    private ModeBar _modeBar;
    public ModeBar.Mode _mode;
    public bool _default;

    void Start()
    {
        _modeBar = FindObjectOfType(typeof(ModeBar)) as ModeBar;
        if (_default)
        {
            OnClick();
        }
    }

    void Update()
    {

    }

    public void Deselect()
    {
        GetComponent<SVGImage>().sprite = _unselectedSprite;
    }
    public void OnClick()
    {
        _modeBar.DeselectAll();
        GetComponent<SVGImage>().sprite = _selectedSprite;

        _modeBar.SetMode(_mode);
    }
}
