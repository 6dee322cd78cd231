/*
 * Shows average frame time and frames per second in a lower-left GUIText, recomputed every 10
 * frames from summed delta times and then reset; for example, 10 frames over 0.2 s show T: 0.020
 * and FPS: 50.0.
 */
using UnityEngine;

public class DBGInfo : MonoBehaviour
{
	#region Private fields
	GUIText _text;
	float _dt = 0.0f;
	uint _framesCount = 0;
	#endregion
	
	#region Built-in methods
	void Awake()
	{
		_text = gameObject.AddComponent<GUIText>();
		_text.anchor = TextAnchor.LowerLeft;
	}
	
	void Update()
	{
		_dt += Time.deltaTime;
		_framesCount++;
		if(_framesCount < 10)
			return;
		
		_text.text = string.Format("T: {0:0.000}\nFPS: {1:0.0}", 
			_dt / _framesCount, _framesCount / _dt);
		_dt = 0;
		_framesCount = 0;
	}
	#endregion
}
