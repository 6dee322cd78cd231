using UnityEngine;

// The war's bomb shadows, falling across EmissionWidth from its top edge while emission
// is on. Nothing is drawn: it keeps the emission's extent and switch.
public class FallingBombsEffect : MonoBehaviour
{
    public float EmissionWidth { get; set; }
    public Vector2 BombSize { get; set; } = new Vector2(80, 80);
    public bool EmissionEnabled { get; set; }

    void Awake()
    {
        EmissionWidth = Help.TargetScreenSize.x;
    }
}
