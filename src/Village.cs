/*
 * Holds a village's house sprites and exposes an AnimateIn entry point.
 */
using UnityEngine;

public class Village : MonoBehaviour {
	public tk2dSprite[] Houses;

	public void AnimateIn() {

	}

}
