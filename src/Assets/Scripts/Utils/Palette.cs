/*
 * Named colors shared by UI and effects; components are 0 to 1 floats, and alpha is 1 unless a
 * fourth value is given.
 */
using UnityEngine;

public static class Palette
{
    /// <summary>
    /// White with zero alpha, so fading toward it changes only opacity.
    /// </summary>
    public static readonly Color WhiteTransparent = new Color(1f, 1f, 1f, 0f);
    public static readonly Color Red = new Color(0.957f, 0.184f, 0.106f); // { r = 244, g = 47, b = 27
    public static readonly Color DarkRed = new Color(0.506f, 0.02f, 0.224f);
    /// <summary>
    /// Given in 0 to 255 bytes and converted implicitly to a float Color.
    /// </summary>
    public static readonly Color MainMenuRed = new Color32(255, 0, 45, 255);
    public static readonly Color Teal = new Color(0.573f, 0.922f, 0.875f); // r = 146, g = 235, b = 223
    public static readonly Color Gold = new Color(0.984f, 0.816f, 0.259f); // r = 251, g = 208, b = 66
    public static readonly Color MiddleGray = new Color(0.85f, 0.85f, 0.85f);
    public static readonly Color GoldBright = new Color(1f, 0.706f, 0f);
    public static readonly Color Darkness = new Color(0.341f, 0.216f, 0.239f); // r = 87, g = 55, b = 61
    public static readonly Color BrightYellow = new Color(1f, 0.871f, 0f);
    public static readonly Color Orange = new Color(1f, 0.641f, 0f);
    public static readonly Color Military = new Color(0.655f, 0.702f, 0.243f); // r = 167, g = 179, b = 62
    /// <summary>
    /// The two fog colors are half transparent, unlike the opaque UI colors above.
    /// </summary>
    public static readonly Color FireFog = new Color(0.91f, 0.506f, 0f, 0.5f);
    public static readonly Color PlagueFog = new Color(0.616f, 0.69f, 0f, 0.5f);
    public static readonly Color AlmostBlack = new Color(0.149f, 0.149f, 0.149f);
    public static readonly Color MoneyGreen = new Color(0.427f, 0.792f, 0.129f);
    public static readonly Color SoftRed = new Color(1f, 0.078f, 0.235f);
    public static readonly Color Blue = new Color(0.137f, 0.671f, 0.922f);
    public static readonly Color DarkGold = new Color(0.957f, 0.565f, 0.106f);
    /// <summary>
    /// The two neutral reputation tones differ only in brightness; the Light variant is the paler
    /// one.
    /// </summary>
    public static readonly Color NeutralRep = new Color(0.757f, 0.667f, 0.533f);
    public static readonly Color NeutralRepLight = new Color(0.886f, 0.804f, 0.678f);
    public static readonly Color SandyBack = new Color(0.961f, 0.902f, 0.71f);
    public static readonly Color PromoTeal = new Color(0.749f, 0.98f, 0.91f);
    public static readonly Color DarkBack = new Color(0.847f, 0.788f, 0.624f);
    public static readonly Color DarkDialogRed = new Color(0.663f, 0.071f, 0.322f);
}
