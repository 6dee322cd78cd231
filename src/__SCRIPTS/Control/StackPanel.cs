/*
 * Keeps an ordered list of KGUI children parented under this panel and stacks them along one axis.
 * AddChild reparents a control and copies the panel's SortingOrder and Layer to it, but nothing is
 * repositioned until Sort is called. Sort reads each child's Size and the panel's own Size to
 * place the children. Size sums the child extents plus Offset gaps along the stacking axis, takes
 * the largest child across it, and adds Margin on both sides of the height. The list is created in
 * Awake, so every member relies on Awake having run.
 */
using UnityEngine;
using System.Collections.Generic;
using Alpha;

public class StackPanel : KGUI
{
    List<KGUI> _childs;
    /// <summary>
    /// Z step per child in Sort: with three or more children, child i gets ZOffset * i; with two,
    /// only the second child gets ZOffset.
    /// </summary>
    public float ZOffset;
    public int Margin;
    public int Offset = 20;
    public Orientation Orientation = Orientation.Vertical;

    void Awake()
    {
        _childs = new List<KGUI>();
    }

    public int ChildsCount { get { return _childs.Count; } }

    /// <summary>
    /// An index outside 0..Count-1 appends; otherwise the control is inserted before the current
    /// item at i. With three children, i = 1 makes it second and i = 3 appends.
    /// </summary>
    public void AddChild(KGUI control, int i = -1)
    {
        if (i < 0 || i >= _childs.Count)
            _childs.Add(control);
        else _childs.Insert(i, control);
        control.transform.parent = transform;
        control.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        control.SortingOrder = SortingOrder;
        control.Layer = gameObject.layer;
    }

    /// <summary>
    /// Only drops the control from the list; its parent, position and GameObject are left as they
    /// are.
    /// </summary>
    public void RemoveChild(KGUI control)
    {
        _childs.Remove(control);
    }

    public KGUI this[int i]
    {
        // An index past the end returns null instead of throwing.
        get { return (i < _childs.Count) ? _childs[i] : null; }
    }

    /// <summary>
    /// Like RemoveChild, this only empties the list and leaves the child GameObjects parented and
    /// in place.
    /// </summary>
    public void Clear()
    {
        _childs.Clear();
    }

    public void Sort()
    {
        if (Orientation == Orientation.Vertical)
        {
            if (_childs.Count <= 1) return;
            if (_childs.Count == 2)
            {
                _childs[0].transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
                _childs[1].transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
                // Two children are centred on the panel origin with their centres (h0 + h1) / 2 +
                // Offset apart. Heights 40 and 60 with Offset 20 give y = 40 and y = -30.
                _childs[0].transform.Translate(0.0f, (_childs[1].Size.y + Offset) * 0.5f, 0.0f);
                _childs[1].transform.Translate(0.0f, (_childs[0].Size.y + Offset) * -0.5f, ZOffset);
            }
            else
            {
                _childs[0].transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
                // The first child's top sits Margin below the panel's top edge, because Size.y
                // already includes both margins.
                _childs[0].transform.Translate(0.0f, (Size.y - _childs[0].Size.y) * 0.5f - Margin, 0.0f);
                for (int i = 1; i < _childs.Count; i++)
                {
                    // Each child hangs below the previous one with an Offset gap. Heights 40, 60
                    // and 20 with Offset 20 and Margin 0 give Size.y 160 and y = 60, -10, -70, so
                    // the stack spans -80..80 around the origin.
                    _childs[i].transform.localPosition = new Vector3(0.0f, _childs[i - 1].transform.localPosition.y - (_childs[i - 1].Size.y + _childs[i].Size.y) * 0.5f - Offset, ZOffset * i);
                }
            }
        }
        else
        {
            if (_childs.Count <= 1) return;
            if (_childs.Count == 2)
            {
                _childs[0].transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
                _childs[1].transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
                _childs[0].transform.Translate((_childs[1].Size.x + Offset) * -0.5f, 0.0f, 0.0f);
                _childs[1].transform.Translate((_childs[0].Size.x + Offset) * 0.5f, 0.0f, ZOffset);
            }
            else
            {
                _childs[0].transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
                // Horizontal stacks put the first child's left edge at the panel's left edge and
                // raise every child by Margin on y.
                _childs[0].transform.Translate((Size.x - _childs[0].Size.x) * -0.5f, Margin, 0.0f);
                for (int i = 1; i < _childs.Count; i++)
                {
                    _childs[i].transform.localPosition = new Vector3(_childs[i - 1].transform.localPosition.x + (_childs[i - 1].Size.x + _childs[i].Size.x) * 0.5f + Offset, Margin, ZOffset * i);
                }
            }
        }
    }

    public void SetLeftSideAnchor()
    {
        // Shifts the panel left by half its current width, so its left edge lands where its centre
        // was. Each call moves it again, using Size for the children present at that moment.
        transform.Translate(Size.x * -0.5f, 0.0f, 0.0f);
    }

    public override Vector2 Size
    {
        get
        {
            // An empty panel reports zero size.
            if (_childs.Count == 0) return new Vector2(0.0f, 0.0f);
            float width = 0.0f;
            float height = 0.0f;
            if (Orientation == Orientation.Vertical)
            {
                width = -1;
                for (int i = 0; i < _childs.Count; i++)
                {
                    if (i == 0) width = _childs[i].Size.x;
                    else
                    {
                        width = Mathf.Max(_childs[i].Size.x, width);
                        height += Offset;
                    }
                    height += _childs[i].Size.y;
                }
                if (width == -1) width = _childs[0].Size.x;
                // Vertical: the widest child's width, by the summed heights plus Offset between
                // each pair plus Margin at top and bottom.
                return new Vector2(width, height + Margin * 2);
            }
            else
            {
                height = -1;
                for (int i = 0; i < _childs.Count; i++)
                {
                    if (i == 0) height = _childs[i].Size.y;
                    else
                    {
                        height = Mathf.Max(_childs[i].Size.y, height);
                        width += Offset;
                    }
                    width += _childs[i].Size.x;
                }
                if (height == -1) height = _childs[0].Size.y;
                // Horizontal: the summed widths plus Offset between each pair, by the tallest
                // child plus Margin on both sides.
                return new Vector2(width, height + Margin * 2);
            }
        }
    }
}
