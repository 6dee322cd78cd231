/// <summary>
/// Two values naming a direction: Vertical or Horizontal.
/// </summary>
public enum Orientation
{
    Vertical,
    Horizontal
}
