/*
 * Shows a row of dots that hop up and fall back one after another in a repeating wave, as a
 * waiting indicator. Awake loads the dot image and rebuilds it with a centered pivot. Start makes
 * the dots as child objects, centers the row and gives each dot an endless action whose start is a
 * little later than the one before. Color, sorting order and layer are stored and, once the dots
 * exist, pushed to each of them.
 */
using UnityEngine;

using Alpha;

public class UIWaitingIndicator : ActionObject
{
	public int DotsCount = 3;

	private Sprite _dotSprite;
	private SpriteRenderer[] _dots;
	private int _sortingOrder = 0;

	public static UIWaitingIndicator Create (GameObject owner)
	{
		// With no owner given, a new object is made to hold the indicator.
		if (owner == null)
			owner = new GameObject ("WaitingIndicator");

		return owner.AddComponent<UIWaitingIndicator> ();
	}

	protected void Awake ()
	{
		_dotSprite = Resources.Load<Sprite> ("dot");
		if (_dotSprite == null) {
			Debug.LogError ("Can't load dot sprite");
			return;
		}

		// The pivot is centered and there is 1 pixel per unit, so one pixel of the image equals
		// one local unit.
		_dotSprite = Sprite.Create (_dotSprite.texture, _dotSprite.textureRect, new Vector2 (0.5f, 0.5f), 1f, 0, SpriteMeshType.FullRect);
	}

	protected void Start ()
	{
		// A count of zero or less falls back to 3 dots.
		if (DotsCount <= 0) {
			DotsCount = 3;
		}

		_dots = new SpriteRenderer[DotsCount];

		float horizontalSpace = 22;
		float chopSize = 15;
		float chopTime = 0.5f;

		float delay = 0.1f;
		float delayBetweenDots = 0.1f;

		// The row is centered on the object. With 3 dots and a spacing of 22, the dots sit at -22,
		// 0 and 22.
		Vector3 posDot = new Vector3 (-horizontalSpace * (DotsCount - 1) / 2f, 0, 0);

		for (int i = 0; i < _dots.Length; i++) {
			SpriteRenderer dot = new GameObject ("dot").AddComponent<SpriteRenderer> ();
			dot.sprite = _dotSprite;
			dot.color = _color;
			dot.sortingOrder = _sortingOrder;
			dot.gameObject.layer = this.gameObject.layer;

			dot.transform.parent = this.transform;
			dot.transform.localScale = new Vector3 (1, 1, 1);
			dot.transform.localPosition = posDot;

			_dots [i] = dot;

			posDot.x += horizontalSpace; 

			// In each cycle a dot waits, rises 15 over 0.3 s, falls back over 0.5 s, then waits 1
			// - delay. So each cycle lasts 1.8 s, and each dot stays 0.1 s behind the one before
			// it.
			_dots [i].RunAction (
				new ActionRepeatForever (
					new ActionSequence (new ActionFiniteTime[] {
						new ActionDelay (delay),
						new ActionEaseBackOut (
								new ActionPositionBy (0, chopSize, 0, chopTime * 0.6f), 1.70158f
							),
						new ActionEaseBounceOut (
								new ActionPositionBy (0, -chopSize, 0, chopTime)
							),
						new ActionDelay (1.0f - delay)
					})
				)
			);
			
			delay += delayBetweenDots;
		}
	}

	protected override void OnDestroy ()
	{
		if (_dots != null) {
			for (int i = 0; i < _dots.Length; i++) {
				// Each dot's repeating action is stopped before the base teardown runs.
				_dots [i].StopAllActions ();
			}
		}

		base.OnDestroy ();
	}

	#region Property

	public override Color Color {
		get { 
			return _color;
		}
		set { 
			_color = value; 
			if (_dots != null) {
				for (int i = 0; i < _dots.Length; i++) {
					_dots [i].color = _color;
				}
			}
		}
	}
	
	public int SortingOrder {
		get { 
			return _sortingOrder; 
		}
		set { 
			_sortingOrder = value; 
			if (_dots != null) {
				for (int i = 0; i < _dots.Length; i++) {
					_dots [i].sortingOrder = _sortingOrder;
				}
			}
		}
	}
	
	public int LayerId {
		get { 
			return this.gameObject.layer; 
		}
		set { 
			this.gameObject.layer = value;

			if (_dots != null) {
				for (int i = 0; i < _dots.Length; i++) {
					_dots [i].gameObject.layer = value;
				}
			}
		}
	}

	#endregion
}
