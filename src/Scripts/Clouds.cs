using System.Collections;
using UnityEngine;

// The plague cataclysm's clouds at both sides of the screen. Nothing is drawn: the
// clouds are active while the effect runs and fade out (go inactive) after StopEffect.
public class Clouds : MonoBehaviour
{
    private const float FADE_TIME = 1f;

    public GameObject Left;
    public GameObject Right;

    public bool IsShown { get; private set; }

    void Awake()
    {
        if (Left == null) Left = Part("Left");
        if (Right == null) Right = Part("Right");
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
        IsShown = true;
        Left.SetActive(true);
        Right.SetActive(true);
    }

    public void StopEffect()
    {
        IsShown = false;
        StartCoroutine(FadeOut());
    }

    private IEnumerator FadeOut()
    {
        yield return new WaitForSeconds(FADE_TIME);
        if (IsShown)
            yield break;
        Left.SetActive(false);
        Right.SetActive(false);
    }
}
