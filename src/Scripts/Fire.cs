using System.Collections;
using UnityEngine;

// The wildfire cataclysm's flames, smoke and sparkles. Nothing is drawn: the parts are
// active while the fire burns and fade out (go inactive) after StopEffect.
public class Fire : MonoBehaviour
{
    private const float FADE_TIME = 1f;

    public GameObject Particle;
    public GameObject Smoke;
    public GameObject Sparkles;

    public bool IsBurning { get; private set; }

    void Awake()
    {
        if (Particle == null) Particle = Part("Particle");
        if (Smoke == null) Smoke = Part("Smoke");
        if (Sparkles == null) Sparkles = Part("Sparkles");
    }

    private GameObject Part(string partName)
    {
        var part = new GameObject(partName);
        part.AddComponent<MeshRenderer>();
        part.transform.parent = transform;
        part.transform.localPosition = Vector3.zero;
        return part;
    }

    public void StartEffect()
    {
        IsBurning = true;
        SetPartsActive(true);
    }

    // The fire dies out faster for a larger speed.
    public void StopEffect(float speed)
    {
        IsBurning = false;
        StartCoroutine(FadeOut(FADE_TIME / speed));
    }

    private IEnumerator FadeOut(float time)
    {
        yield return new WaitForSeconds(time);
        if (!IsBurning)
            SetPartsActive(false);
    }

    private void SetPartsActive(bool active)
    {
        Particle.SetActive(active);
        Smoke.SetActive(active);
        Sparkles.SetActive(active);
    }
}
