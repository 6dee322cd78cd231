/*
 * Maps the session's turn count to a castle build level and shows it with tk2d sprites. LEVEL
 * rises one per 5 turns up to 32, then one per 10 turns, reaching LEVELS at MAX_TURNS. SetLevel
 * shows the first 32 parts, and levels 32 to 43 swap parts listed in GOLDS to gold sprites.
 */
using UnityEngine;

public class Castle : MonoBehaviour {
	public const int LEVELS = 44; 		// level = 44 means completed
	public const int GOLD_AFTER = 32;
	private const int NORMAL_STEP = 5;
	private const int GOLD_STEP = 10;
	
	public tk2dSprite[] Parts;
	public tk2dSprite Shadows;
	private readonly int[] GOLDS = new int[]{6,9,10,13,15,16,19,20,22,24,29,31}; //12 items
	private int _level = -1;

	private static int PRE_GOLD {
		get { return GameSession.Current.Turns / NORMAL_STEP; }
	}

	public static int STEP {
		get {return PRE_GOLD < GOLD_AFTER ? NORMAL_STEP : GOLD_STEP;}
	}

	public static int LEVEL {
		get {
			// Example: 200 turns gives PRE_GOLD 40, so the level is 32 + (200 - 160) / 10 = 36.
			return PRE_GOLD <= GOLD_AFTER ? 
				PRE_GOLD : 
				    GOLD_AFTER + (GameSession.Current.Turns - GOLD_AFTER * NORMAL_STEP) / GOLD_STEP;
		}
	}

	private static int _maxTurns = -1;

	public static int MAX_TURNS {
		get { 
			if (_maxTurns < 0) {
				_maxTurns = 280;
			}
			return _maxTurns;
		}
	}
	#region Set Level
	///<summary>This is really simple, activate parts up to lvl, deavtivate the rest</summary>
	public void SetLevel(int lvl, bool animateChanges = false) {
		// A repeat call with the same level returns at once, so no sound or puff replays.
		if (_level == lvl) return;
		_level = lvl;
		for(int i = 0; i < LEVELS; i++) {
			if (i < GOLD_AFTER){
				Parts[i].gameObject.SetActive(i < lvl);
			} else {
				int id = i - GOLD_AFTER;
				Parts[GOLDS[id]-1].SetSprite(string.Format("Castle{0}{1}",GOLDS[id],i < lvl ? "_gold" : string.Empty));
			}
		}
		if (lvl >= GOLD_AFTER)
			Shadows.gameObject.SetActive(true);
		else
			Shadows.gameObject.SetActive(false);

		if (animateChanges) {
			SoundManager.Instance.PlaySfx(_level >= LEVELS ? 
				"Audio/SFX/construction_finished" : "Audio/SFX/construction", true);
			// Picks the part for the newest level: lvl 34 uses GOLDS[1] = 9, so Parts[8]. This
			// needs lvl of at least 1.
			int part = lvl-1 < GOLD_AFTER ? lvl-1 : GOLDS[lvl-GOLD_AFTER-1]-1;
			ParticleSystem ps = Instantiate(Resources.Load<ParticleSystem>("Particles/CastlePuff"));
			ps.transform.parent = Parts[part].transform;
			Vector3 size = Parts[part].GetBounds().size;
			ps.transform.localPosition = new Vector3(0,size.y*0.5f,-1);
			ps.transform.localScale = new Vector3(size.x,1,size.y);

		}
	}
	#endregion
}
