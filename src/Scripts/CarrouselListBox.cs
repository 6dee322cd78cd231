/*
 * Turns the carousel into a list that cannot be tapped. Items keep full size near the middle and
 * shrink, fade and move toward the centre near the ends. SetPositions lays the items out a fixed
 * step apart around a grid-aligned centre. CorrectDelta limits scrolling so the first and last
 * items cannot travel past a border just inside the visible area. UpdateChilds turns each position
 * into the item's placement, scale, opacity and active state.
 */
using UnityEngine;

public class CarrouselListBox : CarrouselMenu
{
  public CarrouselListBox(){}

  protected override void Awake()
  {
    base.Awake();
    TapEnabled = false;
  }

  protected override void UpdateChilds()
  {
    float compressDelta = 1.0f - ScaleStep;
    float compressFactor = 1.0f / (ScaleStep*ScaleStep);

    for (int i = 0; i < _childs.Count; i++)
    {
      KGUI child = _childs[i];
      float width = (Orientation == ScrollOrientation.Vertical) ? ColliderSize.y : ColliderSize.x;
      // Distance from the centre as a fraction of the half extent, clamped to 0..1.
      float normalDeviation = Mathf.Abs(_positions[i] * 2) / width;      
      normalDeviation = Mathf.Clamp01(normalDeviation);

      float scale = 1.0f;
      
      // Scale falls off as a square over the outer ScaleStep of the range. Example with ScaleStep
      // 0.2: beyond 0.8 it uses 1 - 25c², so deviation 0.9 gives 0.75 and deviation 1 gives 0,
      // which hides the item.
      if (normalDeviation > compressDelta)
      {
        float c = normalDeviation - compressDelta;
        scale = 1.0f - c * c * compressFactor;
      }

      bool active = scale > 0.0f;

      float childX = _positions[i];
      // Shrunken items are pulled toward the centre by up to half a step, which closes the gaps
      // their smaller size would leave.
      if (scale < 1 )
      {
        if (childX > 0)
          childX -= DistanceStep/2*(1-scale);
        else
          childX += DistanceStep/2*(1-scale);
      }
      active = active && IsPositionInside(childX);

      child.gameObject.SetActive(active);
      if (active)
      {
        child.transform.localPosition = (Orientation == ScrollOrientation.Vertical) ? new Vector3(0, childX, ChildsZMargin) : new Vector3(childX, 0, ChildsZMargin);
        if (Orientation == ScrollOrientation.Vertical)
          child.transform.localScale = new Vector3(1, scale, scale); 
        else
          child.transform.localScale = new Vector3(scale, 1, scale);              
        
        child.Color = Help.SetOpacity(child.Color, scale);        
      }
    }
  }

  protected override float CorrectDelta(float delta)
  {
    // Border is the centre offset minus 0.3 step. Example: extent 500 and step 100 give floor(2.5)
    // * 100 - 30 = 170, so the first item stays at 170 or above and the last at -170 or below.
    float borderPosition = Mathf.Floor((Orientation == ScrollOrientation.Vertical ? ColliderSize.y : ColliderSize.x) * 0.5f / DistanceStep) * DistanceStep - DistanceStep * 0.3f;
    float newPosition = _positions[_positions.Count - 1] + delta;
    if (newPosition > - borderPosition)
    {
      delta += -borderPosition - newPosition;
    }
    newPosition = _positions[0] + delta;
    if (newPosition < borderPosition)
    {
      delta += borderPosition - newPosition;
    }            
    return delta;
  }

  protected override void Sort()
  {
    CheckSelectedIndex();    
  }

  protected override void SetPositions()
  {
    if (_selectedIndex < 0 || _selectedIndex >= _childs.Count)
      _selectedIndex = 0;
      
    // Selected item goes to the largest whole-step offset within half the extent, with later
    // indices one step lower each.
    float centerY = Mathf.Floor((Orientation == ScrollOrientation.Vertical ? ColliderSize.y : ColliderSize.x) * 0.5f / DistanceStep) * DistanceStep;
    for (int i = 0; i < _positions.Count; i++)
      _positions[i] = -(i - _selectedIndex) * DistanceStep + centerY;
  }

  public void CorrectSelection()
  {
    // A zero delta passed through CorrectDelta gives just the amount needed to pull the list back
    // inside its borders; the selection is then reapplied.
    Scroll(CorrectDelta(0f));
    SetSelection(_selectedIndex);
  }
}
