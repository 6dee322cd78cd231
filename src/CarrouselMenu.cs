/* --------------------------------------
 * Carrousel Menu
 * Easy to use component for creating categories selectors
 *
 * This component operates both axes and can be used also as standard scroller
 * --------------------------------------
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using TouchScript.Gestures;

public class CarrouselMenu : KGUI {
	
	#region Public Enums
	public enum ScrollOrientation {
		Horizontal,
		Vertical
	}
	
	public enum ScrollStyle {
		Linear,
		Round
	}
	#endregion

	public delegate void ListHandler(KGUI selected, int idx);
	public event ListHandler SelectedChanged;
	public ScrollStyle Style;
	/// <summary>
	/// Space between childs on the Z axis (depth), this will hide elements under others even if they are below
	/// </summary>
	public float ChildsZOffset;
	/// <summary>
	/// Extra depth level that will keep the child over the underlying sliding elements
	/// </summary>
	public float ChildsZMargin = 0.1f;

	// Pan gesture
	PanGesture _pan;

	#region Private Variables
	[SerializeField] Vector2 _colliderSize = Help.TargetScreenSize; // Default to same size as Panel and will cover the entire surface
	[SerializeField] ScrollOrientation _scrollOrientation;
	[SerializeField] float _distanceStep = 100f;
	protected int _selectedIndex;
	#region Collider Components

	BoxCollider2D _rCollider,_lCollider;
	public Vector2 ColliderSize {
		get { return _colliderSize; }
		set {_colliderSize = value;UpdateCollider();}
	}

	public float ColliderZOffset {
		// Both colliders share one z, so the getter reads only the right one.
		get {return _rCollider.transform.localPosition.z;}
		set {
			_rCollider.transform.localPosition = new Vector3(_rCollider.transform.localPosition.x,_rCollider.transform.localPosition.y,value);
			_lCollider.transform.localPosition = new Vector3(_lCollider.transform.localPosition.x,_lCollider.transform.localPosition.y,value);
		}
	}
	#endregion

	protected List<KGUI> _childs = new List<KGUI>();
	protected List<float> _positions = new List<float>();
	protected List<int> _indexes = new List<int>();
	int _max,_min;
	float _limit;
	Coroutine _momentum,_snaping;
	#endregion
	#region Public Variables
	public float DistanceStep {
		get {return _distanceStep;}
		set {_distanceStep = value; UpdateLimit();SetPositions();}
	}

	public ScrollOrientation Orientation {
		get { return _scrollOrientation; }
		set {_scrollOrientation = value;UpdateCollider();}
	}

	/// <summary>
	/// Pan velocity when releasing
	/// </summary>
	public float MomentumForce = 4f;
	/// <summary>
	/// Snap movement amount, this is the smoothness of snaping with a for loop
	/// </summary>
	public float SnapPerSecond = 100f;
	/// <summary>
	/// Fast switch mode, this is a switch in 1 frame, be carefull with the ammount
	/// </summary>
	public float TapSwitchSpeed = 500f;
	/// <summary>
	/// Dead zone of anim snapping
	/// </summary>
	public float DeadZone = 1f;
	/// <summary>
	/// How smooth are the childs scaling
	/// </summary>
	public float ScaleStep = 0.1f;
	/// <summary>
	/// Linear alpha percent increased when scaleting
	/// </summary>
	public float ScaleToAlpha = 3f;
	/// <summary>
	/// Max size of selected child
	/// </summary>
	public float MaxScale = 1f;
	public bool TapEnabled = true;
	public bool UserInteractive = true;
	/// <summary>
	/// Current selected child
	/// </summary>
	public KGUI Selected {
		get {
			// This returns null when there are no children.
			if (_childs != null && _childs.Count > 0) return _childs[_selectedIndex];
			else return null;
		}
	}
	public int SelectedId {
		get {return _selectedIndex;}
	}
	/// <summary>
	/// Manually set the selected index, this is the same as Snap but doesn't animate it
	/// </summary>
	/// <param name="value"></param>
	public void SetSelection(int value) {
		_selectedIndex = value;
		UpdateLimit();
		SetPositions();
		Sort();
		UpdateChilds();
		// The event fires even when the index is unchanged.
		if (SelectedChanged != null)
			SelectedChanged(Selected,_selectedIndex);
	}
	public int Count {
		get { return _childs.Count; }
	}
	public KGUI this[int i]{
		get {return _childs[i];}
	}
	#endregion

	void OnValidate() {
		UpdateLimit();
		SetPositions();
		Sort();
		UpdateChilds();
		// OnValidate can run before Awake has created the colliders.
		if (_rCollider != null) UpdateCollider();
	}

	public override int Layer {
		get {return gameObject.layer;}
		// The colliders follow the layer so their taps stay on the same layer as the menu.
		set {gameObject.layer = value; _rCollider.gameObject.layer = value ; _lCollider.gameObject.layer = value;}
	}

	#region Initialization
	protected virtual void Awake() {
		_rCollider = new GameObject("Right").AddComponent<BoxCollider2D>();
		_rCollider.transform.parent = transform;
		_rCollider.transform.Translate(0,0,-0.2f);

		_lCollider = new GameObject("Left").AddComponent<BoxCollider2D>();
		_lCollider.transform.parent = transform;
		_lCollider.transform.Translate(0,0,-0.2f);

		_pan = gameObject.AddComponent<PanGesture>();
		_pan.StateChanged += (object sender, GestureStateChangeEventArgs args) => {
			// Pass if touch interactions are off
			if (!UserInteractive) return;
			// Depending on the orientation, get the correct axis delta to check speed
			float delta = Orientation == ScrollOrientation.Horizontal ? _pan.LocalDeltaPosition.x : _pan.LocalDeltaPosition.y;
			switch(args.State) {
			case Gesture.GestureState.Began:
				// If values are still being updated but the user input touch then we stop the movement and snap
				if (_momentum != null) StopCoroutine(_momentum);
				if (_snaping != null) StopCoroutine(_snaping);
				break;
			case Gesture.GestureState.Changed:
				Scroll(CorrectDelta(delta));
				break;
			case Gesture.GestureState.Ended:
				// Stop all movement snaps and go to the momentum
				if (_momentum != null) StopCoroutine(_momentum);
				if (_snaping != null) StopCoroutine(_snaping);
				// The last frame's delta divided by the frame time turns it into a per-second
				// release velocity.
				_momentum = StartCoroutine(Momentum(CorrectDelta(delta)/Time.deltaTime));
				break;
			}
		};

		TapGesture rTap = _rCollider.gameObject.AddComponent<TapGesture>();
		rTap.StateChanged += (object sender, GestureStateChangeEventArgs args) => {
			// Taps are ignored while a snap runs, so repeated taps don't stack animations. Right
			// moves to the next child and wraps to 0 after the last.
			if (UserInteractive && TapEnabled && rTap.State == Gesture.GestureState.Ended && _snaping == null && _childs.Count > 0) {
				_snaping = StartCoroutine(Snap(_selectedIndex == _childs.Count-1 ? 0 : _selectedIndex + 1,TapSwitchSpeed));
			}
		};

		TapGesture lTap = _lCollider.gameObject.AddComponent<TapGesture>();
		lTap.StateChanged += (object sender, GestureStateChangeEventArgs args) => {
			if (UserInteractive && TapEnabled && lTap.State == Gesture.GestureState.Ended && _snaping == null && _childs.Count > 0) {
				// Left moves to the previous child and wraps to the last from 0.
				_snaping = StartCoroutine(Snap(_selectedIndex == 0 ? _childs.Count-1 : _selectedIndex - 1, TapSwitchSpeed));
			}
		};
	}

	public void Start() {
		// Layout runs once; JumpTo clears the flag to force it again.
		if (_isLoaded) return;

		// The pan is locked to the scroll axis so cross-axis drags don't start it.
		if (Orientation == ScrollOrientation.Horizontal) {
			_pan.ThresholdAxis = TouchScript.Gestures.Simple.SimplePanGesture.Axis.OnlyX;
		} else {
			_pan.ThresholdAxis = TouchScript.Gestures.Simple.SimplePanGesture.Axis.OnlyY;
		}

		SetPositions();
		Sort();
		UpdateChilds();
		UpdateCollider();

		_isLoaded = true;
	}
	#endregion

	public void AddChilds(params KGUI[] childs) {
		for(int i=0;i<childs.Length;i++) {
			_childs.Add(childs[i]);
			childs[i].transform.parent = transform;
			// Each new child goes one step after the last one, and everything is then re-laid out
			// from the selection.
			_positions.Add(_positions.Count == 0 ? 0 : _positions[_positions.Count-1] + _distanceStep);
			_indexes.Add(_indexes.Count == 0 ? 0 : _indexes[_indexes.Count-1] + 1);
		}
		UpdateLimit();
		SetPositions();
		Sort();
		UpdateChilds();
	}

	public void Clear(bool destroyChilds = false, Transform newParent = null) {
		// Kept children are detached with their scale and color reset, since UpdateChilds had
		// changed both.
		for(int i=0;i<_childs.Count;i++)
			if (destroyChilds) 
				Destroy(_childs[i].gameObject);
		else {
			_childs[i].transform.parent = newParent;
			_childs[i].transform.localScale = new Vector3(1,1,1);
			_childs[i].Color = Color.white;
		}
			

		_childs.Clear();
		_positions.Clear();
		_indexes.Clear();
	}

	public bool GetPositionOf(KGUI element,out float position) {
		for(int i=0; i < _childs.Count;i++) if (_childs[i] == element) {
			position = transform.position.x + _positions[i];
			return true;
		}
		position = 0;
		// An element that isn't found gives false with a position of 0.
		return false;
	}
	public bool GetPositionOf(int idx, out float position) {
		if (idx >= 0 && idx < _positions.Count) {
			position = transform.position.x + _positions[idx];
			return true;
		} else {
			position = 0;
			return false;
		}
	}

	#region Positions and Sorting
	void UpdateCollider() {
		if (Orientation == ScrollOrientation.Horizontal) {
			float x = _colliderSize.x * 0.5f;
			// Each collider covers half the area, centered a quarter of the size from the middle,
			// on the positive side for right and the negative side for left.
			_rCollider.offset = new Vector2(x * 0.5f,0);
			_rCollider.size = new Vector2(x,_colliderSize.y);
			_lCollider.offset = new Vector2(x * -0.5f,0);
			_lCollider.size = new Vector2(x,_colliderSize.y);
		} else {
			float y = _colliderSize.y * 0.5f;
			_rCollider.offset = new Vector2(0,y * 0.5f);
			_rCollider.size = new Vector2(_colliderSize.x,y);
			_lCollider.offset = new Vector2(0,y * -0.5f);
			_lCollider.size = new Vector2(_colliderSize.x,y);
		}
	}

	// This updates the limit of how many elements are display at the same time. 
	/*
	 * 1 2 3 4...15 16 17
	 * ^^^^^^^^^^^^^^^^^^
	 * 		Limit
	 * 
	 * */
	void UpdateLimit() {
		// Half the child count, rounded, plus one, in steps. For example, 6 children with a step
		// of 100 give (3 + 1) * 100 = 400, so a child wraps once it passes ±400 from the center.
		_limit = (Mathf.RoundToInt(_childs.Count * 0.5f) + 1) * _distanceStep;
	}

	/// <summary>
	/// Positions all the childs by the selected index as base
	/// </summary>
	protected virtual void SetPositions() {
		// An out-of-range selection, including any selection on an empty list, falls back to 0.
		if (_selectedIndex < 0 || _selectedIndex >= _childs.Count) _selectedIndex = 0;
		_min=0; _max = _positions.Count-1;
		// Offsets are relative to the selected child. Vertical negates them so later children go
		// downward.
		for(int i = 0, offset = -_selectedIndex; i < _positions.Count; i++,offset = i - _selectedIndex) {
			_indexes[i] = offset;
			if (Orientation == ScrollOrientation.Horizontal)
				_positions[i] = offset * _distanceStep;
			else
				_positions[i] = -offset * _distanceStep;
				
		}
	}

	/// <summary>
	/// This function sorts the childs when passing the defined limit depending on the scroll amount,
	/// child x is reset on the right hand or on the left side
	/// </summary>
	protected virtual void Sort() {
		int i = _min;
		int j = _max;
		// This walks from both ends toward the middle, half the count each way, and wraps any
		// child past the limit to the opposite end. That makes the list circular, with _min and
		// _max tracking the indexes of the lowest and highest positions.
		for(int m = 0; m < _positions.Count/2; m++,i++,j--) {
			if (i >= _positions.Count)
				i = 0;
			if (j < 0)
				j = _positions.Count-1;
			if (_positions[i] < -_limit) {
				_positions[i] = _positions[_max] + _distanceStep;
				if (_min == i) for(int k = 0; k < _positions.Count; k++)
					if (_positions[k] < _positions[_min]) _min = k;
				_max = i;
			}
			if (_positions[j] > _limit) {
				_positions[j] = _positions[_min] - _distanceStep;
				if (_max == j) for(int k = 0; k < _positions.Count; k++)
					if (_positions[k] > _positions[_max]) _max = k;
				_min = j;
			}
		}
		// Indexes are rebuilt from the wrapped positions, so they always mean "steps from the
		// center", not list order.
		for(int n = 0; n < _indexes.Count; n++)
			_indexes[n] = (int)System.Math.Round(_positions[n] / _distanceStep);
		CheckSelectedIndex();
	}

	/// <summary>
	/// Checks which element is on the center to manually set the selected index
	/// </summary>
	protected void CheckSelectedIndex() {
		int prevSel = _selectedIndex;
		for(int i=0;i<_positions.Count;i++)
			if (Mathf.Abs(_positions[i]) < Mathf.Abs(_positions[_selectedIndex])) _selectedIndex = i;
		if (prevSel!=_selectedIndex && SelectedChanged != null)
			SelectedChanged(_childs[_selectedIndex],_selectedIndex);
	}

	/// <summary>
	/// Used to override in a childed class to provide new limits targeting the centered elements
	/// In example adding a deadzone in the middle of the carrousel
	/// </summary>
	/// <returns>The delta.</returns>
	/// <param name="delta">Delta.</param>
	protected virtual float CorrectDelta(float delta) {
		return delta;
	}

	protected virtual void UpdateChilds() {
		for(int i = 0 ; i < _childs.Count; i++) {
			KGUI child = _childs[i];
			// Distance from the center in steps times ScaleStep. For example, a position of 200
			// with a step of 100 and a ScaleStep of 0.1 gives 0.2, so the scale is 0.8 * MaxScale.
			// At 1 or beyond, the scale is 0 and the child is hidden.
			float pos = Mathf.Abs(_positions[i]) / DistanceStep * ScaleStep;
			float scale = (pos > 1 ? 0 : 1 - pos) * MaxScale;
			bool drawn = scale > 0f;
			// Round style multiplies the position by the scale, pulling far children toward the
			// center.
			float linPos = _positions[i] * (Style == ScrollStyle.Round ? scale : 1);
			// Depth starts at ChildsZMargin and grows by ChildsZOffset per step away from the
			// center.
			float z = ChildsZMargin + Mathf.Abs(_indexes[i] * ChildsZOffset);
			drawn = drawn && IsPositionInside(linPos);
			child.gameObject.SetActive(drawn);
			if (drawn) {
				child.transform.localPosition = (Orientation==ScrollOrientation.Vertical) ? 
					new Vector3(0,linPos,z) : 
					new Vector3(linPos,0,z);
				child.transform.localScale = new Vector3(scale,scale,child.transform.localScale.z);
				// Alpha reaches 0 at pos = 1 / ScaleToAlpha². With 3, a pos of 0.1 already gives
				// an alpha of 0.1.
				float alpha = 1 - (pos * Mathf.Pow(ScaleToAlpha,2f));
				child.Color = new Color(child.Color.r,child.Color.g,child.Color.b,alpha);
			}
		}
	}

	/// <summary>
	/// Determines whether this position is inside the collider rect
	/// </summary>
	/// <returns><c>true</c> if this instance is position inside the specified pos; otherwise, <c>false</c>.</returns>
	/// <param name="pos">Position.</param>
	protected bool IsPositionInside(float pos) {
		if (Orientation == ScrollOrientation.Vertical) {
			// A child counts as inside while its position plus half a step lies within half the
			// collider. For example, a width of 1024 with a step of 100 shows children while |pos|
			// < 562.
			return Mathf.Abs(pos) * 2 - DistanceStep < ColliderSize.y;
		} else {
			return Mathf.Abs(pos) * 2 - DistanceStep < ColliderSize.x;
		}
		
	}

	protected void Scroll(float delta) {
		for(int i = 0; i < _positions.Count; i++)
			_positions[i] += delta;
		// Sort and update
		Sort();
		UpdateChilds();
	}
	#endregion

	#region Coroutines
	IEnumerator Momentum(float impulse) {
		// A zero release velocity snaps straight away, since neither loop runs.
		if (impulse == 0f) _snaping = StartCoroutine(Snap(_selectedIndex,SnapPerSecond));

		if (impulse > 0) {
			while(impulse > 0f) {
				// Each frame the impulse shrinks by the distance moved times MomentumForce. For
				// example, an impulse of 1000 at 0.02 s per frame moves 20 and leaves 920. Once a
				// frame moves less than DeadZone, control passes to Snap on the current selection.
				float delta = CorrectDelta(impulse * Time.deltaTime);

				impulse -= delta * MomentumForce;
				Scroll(delta);

				yield return new WaitForEndOfFrame();
				if (delta < DeadZone) {
					_snaping = StartCoroutine(Snap(_selectedIndex,SnapPerSecond));
					impulse = 0;
				}
			}
		} else {
			while(impulse < 0f) {
				float delta = CorrectDelta(impulse * Time.deltaTime);
				impulse -= delta * MomentumForce;
				Scroll(delta);
				
				yield return new WaitForEndOfFrame();
				if (delta > -DeadZone) {
					_snaping = StartCoroutine(Snap(_selectedIndex,SnapPerSecond));
					impulse = 0;
				}
			}
		}
		_momentum = null;
	}

	/// <summary>
	/// Snap movement to a specific element on the carrousel
	/// </summary>
	/// <returns><c>true</c>, if the element was found and is possible to switch, <c>false</c> otherwise.</returns>
	/// <param name="element">Element.</param>
	/// <param name="time">Animation time.</param>
	/// <param name="callback">Callback when animation is finished.</param>
	public bool SnapTo(KGUI element, float time, Action callback = null) {
		for(int i=0;i<_childs.Count;i++) 
			if (_childs[i] == element) {
				SnapTo(i,time,callback);
				return true;
			} 
		return false;
	}

	public void SnapTo(int i, float time, Action callback = null) {
		if (_momentum != null) StopCoroutine(_momentum);
		if (_snaping != null) StopCoroutine(_snaping);
		// The speed is distance over time, so the target arrives in about `time` seconds. For
		// example, 300 units in 0.5 s gives 600 per second.
		_snaping = StartCoroutine(Snap(i,Mathf.Abs(_positions[i])/time,callback));
	}

	/// <summary>
	/// Jumps to a specific element, this works between games stages switch, ex. Go to Selected game, does not animate the current element
	/// </summary>
	/// <param name="i">Child selected</param>
	public void JumpTo(int i) {
		SetSelection(i);
		// Clearing the flag makes Start run again, re-laying out the children and resetting the
		// pan axis.
		_isLoaded = false;
		Start();
	}

	IEnumerator Snap(int toElement,float speed,Action callback = null) {
		if (_positions[toElement] > 0) {
			while(_positions[toElement] > 0f) {
				// It moves at a fixed speed until within DeadZone, then scrolls by the exact
				// remainder so the target lands on 0 and the loop ends.
				if (_positions[toElement] > DeadZone) {
					Scroll(-speed * Time.deltaTime);
				} else {
					Scroll(-_positions[toElement]);
				}
				yield return null;
			}
		} else {
			while(_positions[toElement] < 0f) {
				if (_positions[toElement] < -DeadZone) {
					Scroll(speed * Time.deltaTime);
				} else {
					Scroll(-_positions[toElement]);
				}
				yield return null;
			}
		}
		_snaping = null;
		if (callback != null) callback();
	}
	#endregion

	public override Vector2 Size { get {return _colliderSize;} }
}
