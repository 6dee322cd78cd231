/*
 * Text label that shows an integer. Setting Value jumps straight to the number, while ChangeValue
 * counts from the shown number to the target over half a second. Formatter, if set, turns each
 * number into text.
 */
using System;
using UnityEngine;

[AddComponentMenu("K HUD/KCounterText")]
public class KCounterText : KText
{
	private int _actualValue;

	private int _currentValue;

	private int _startedValue;

	public Func<int, string> Formatter;

	private float _progress;

	/// <summary>
	/// The getter returns the target value, not the number currently displayed during an animation.
	/// </summary>
	public int Value
	{
		get
		{
			return _actualValue;
		}
		set
		{
			_actualValue = (_currentValue = value);
			Text = ((Formatter != null) ? Formatter(value) : value.ToString());
		}
	}

	public void ChangeValue(int value)
	{
		_progress = 1f;
		_actualValue = value;
		_startedValue = _currentValue;
	}

	private void Update()
	{
		if (_progress <= 0f)
		{
			return;
		}
		// Progress falls by 2 per second, from 1 to 0 in 0.5s. For example, counting from 100 to
		// 200, after 0.25s progress is 0.5 and the text shows 150.
		_progress -= Time.deltaTime * 2f;
		if (_progress > 0f)
		{
			_currentValue = _startedValue + (int)((_actualValue - _startedValue) * (1f - _progress));
		}
		else
		{
			_currentValue = _actualValue;
		}
		Text = ((Formatter != null) ? Formatter(_currentValue) : _currentValue.ToString());
	}
}
