/*
 * Builds a card showing a friend's avatar with a turn count beneath it, on the normal or leader
 * frame from the gameplay atlas. The parameterless Load is rejected, so the parameterized Load
 * must run first; it creates the avatar and text children and stores the leader flag that
 * AnimateIn reads later. AnimateIn flips the card into view and, for leaders only, then drops a
 * crown onto the avatar.
 */
using System;
using Alpha;
using TouchScript.Gestures;
using UnityEngine;
using Vector2 = UnityEngine.Vector2;

/// <summary>
/// Friend control - shows user's friends (avatars and turns)
/// </summary>
public class FriendControl : KSprite 
{
	#region FIELDS
	public int                  	Turns;
	
	
	private SpriteRenderer          _icon;
	private KText 					_turns;
	private bool					_leader;
	private KSprite					_crown;
	#endregion

	public FriendControl() {}
	
	#region LOAD
	/// <summary>
	/// Load FriendControl without parameters doesn't supported!
	/// </summary>
	public override void Load() {
		throw new NotSupportedException("Loading FriendControl without parameters doesn't supported!");
	}

	/// <summary>
	/// Load FriendControl with parameters
	/// </summary>
	public void Load (Texture2D avatar, int turns, bool player = false, bool leader = false) {

		// A missing avatar falls back to the DefaultAvatar texture from Resources.
		if (avatar == null) 
		{
			avatar = Resources.Load<Texture2D> ("DefaultAvatar");
		}

		// Zero or negative counts become 1; e.g. turns = -3 stores and displays 1.
		if (turns <= 0) 
		{
			turns = 1;
		}

		Turns = turns;
		_leader = leader;

		transform.Translate(0.0f, 0.0f, -0.2f);

		//Avatar
		_icon = new GameObject ("Avatar").AddComponent<SpriteRenderer>();
		_icon.transform.parent = transform;
		_icon.transform.localPosition = new Vector3 (3f, 13f, 0.1f);
		// The rect spans the whole texture, and pivot (0.5, 0.5) centres the sprite on its local
		// position.
		_icon.sprite = UnityEngine.Sprite.Create (avatar, new Rect (0.0f, 0.0f, avatar.width, avatar.height), new Vector2 (0.5f, 0.5f));

		//Create text object
		_turns = new GameObject("Turns").AddComponent<KText>();
		_turns.transform.parent = this.transform;
		_turns.transform.localPosition = new Vector3 (0f, -43f, -0.1f);
		_turns.FontPath = "Fonts/RALXB";
		_turns.FontSize = 36;
		_turns.Color = Color.black;
		_turns.Text = turns.ToString();
		_turns.Load();

		//Main
		if (leader) 
		{
			base.Load ("Atlases/Gameplay/Gameplay", "FriendLeader");
			// Leader cards show the count in red instead of black.
			_turns.Color = Palette.Red;
		}
		else
			base.Load ("Atlases/Gameplay/Gameplay", "Friend");
	}

	/// <summary>
	/// Animates to visible.
	/// </summary>
	public void AnimateIn(float delay) 
	{
		Animations.VerticalFlipIn(this, delay, delegate 
		{
			// Non-leaders get no crown, so _crown stays null for them.
			if (!_leader) return;

			//Show crown
			_crown = new GameObject("Crown").AddComponent<KSprite>();
			_crown.transform.parent = this.transform;
			_crown.Load ("Atlases/Gameplay/Gameplay", "LeadersCrown");
			_crown.GetComponent<Renderer>().enabled = false;
			_crown.ActionsLocalMode = true;

			// The crown stays hidden for 1 s, rises 70 units, shifts 5 units along negative z,
			// then bounces down 18, ending 52 units above the avatar.
			_crown.RunAction(new ActionSequence(new ActionDelay(1.0f), 
			                                    new ActionCallFunc((fu) => 	{ 
				_crown.GetComponent<Renderer>().enabled = true; 
				// The crown's world position is taken from the avatar at the moment it appears,
				// offset 0.1 in z.
				_crown.transform.position = _icon.transform.position + new Vector3(0f, 0f, 0.1f); 
			}),
			                                    new ActionEaseExponentialOut(new ActionPositionBy(new Vector3(0f, 70f, 0f), 0.3f)),
			                                    new ActionCallFunc((fu) => { _crown.transform.Translate(0f, 0f, -5f); }),
			                                    new ActionEaseBounceOut(new ActionPositionBy(new Vector3(0f, -18f, 0f), 0.3f))));

		}, 1.0f);
	}
	#endregion
}
