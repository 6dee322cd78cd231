/*
 * Sets a GameObject's layer and, when recursive, the layer of every descendant, depth first.
 */
using UnityEngine;

public static class RuntimeTools
{
    public static void SetLayer(GameObject go, int layer, bool recursive)
    {
        go.layer = layer;
        if (!recursive)
            return;
        for (int i = 0; i < go.transform.childCount; i++)
            SetLayer(go.transform.GetChild(i).gameObject, layer, true);
    }
}
