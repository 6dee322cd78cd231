/*
 * Builds the achievements page of the main menu in Awake. It shows a localized header, a page icon
 * and a back button that returns to the general page. Two buttons open the uxGameCenter
 * achievements and leaderboards screens, and a vertical carousel lists one AchievementView for
 * each entry in uxGameCenter.Instance.Achievements. The two service buttons are placed from the
 * back button's position, so the back button is created and shifted first. The carousel spacing
 * comes from a view's height, so the views are built before the carousel is configured.
 */
using UnityEngine;

using Alpha;
using ralnoBex.GameCenter;

public class MMAchievementsPage : MMPage
{
	public MMAchievementsPage()
	{
	}

	void Awake()
	{
		CreateHeader(LangLibrary.GetText("Achievements.Title"));

		KSprite icon = new GameObject("PageIcon").AddComponent<KSprite>();
		icon.transform.parent = transform;
		icon.transform.localPosition = new Vector3(Help.ScreenCenter.x, _guiTopLevel);
		icon.Load("Atlases/MainMenu/MainMenu", "Achievements");

		CreateBackButton();
		// Moving the back button 100 to the right leaves room on its left for the two service
		// buttons, which are positioned from it below.
		BackButton.transform.Translate(100, 0, 0);
        BackButton.OnPressed += delegate(object sender, System.EventArgs e)
        {
			_mm.SwitchToPage(MainMenuPages.General);
        };

		KSpriteButton achievementsButton = new GameObject("achv").AddComponent<KSpriteButton>();
		achievementsButton.transform.parent = transform;
		// Placed left of the back button's left edge, at its x minus half its width minus 80. The
		// leaderboards button uses 200 instead, so it sits further left.
		achievementsButton.transform.localPosition = Help.Translate(BackButton.transform.localPosition, -BackButton.Size.x * 0.5f - 80, 0, 0);
		achievementsButton.CollectionPath = "Atlases/MainMenu/MainMenu";
		achievementsButton.NormalSpritePath = "btnAchievements";
		achievementsButton.NormalColor = Color.white;
		achievementsButton.Load();
        achievementsButton.OnPressed += delegate(object sender, System.EventArgs args)
        {
			uxGameCenter.Instance.ShowAchievements(null);
        };

		KSpriteButton leaderboardsButton = new GameObject("lb").AddComponent<KSpriteButton>();
		leaderboardsButton.transform.parent = transform;
		leaderboardsButton.transform.localPosition = Help.Translate(BackButton.transform.localPosition, -BackButton.Size.x * 0.5f - 200, 0, 0);
		leaderboardsButton.CollectionPath = "Atlases/MainMenu/MainMenu";
		leaderboardsButton.NormalSpritePath = "btnLeaderboards";
		leaderboardsButton.NormalColor = Color.white;
		leaderboardsButton.Load();
        leaderboardsButton.OnPressed += delegate(object sender, System.EventArgs args)
        {
			uxGameCenter.Instance.ShowLeaderboards(null);
        };

		// The carousel area starts 50 below the header and ends at a fixed y of 170.
		float carrouselTopLevel = _guiHeaderLevel - 50;
		float carrouselBottomLevel = 170;

		CarrouselListBox carrousel = new GameObject("Scroll").AddComponent<CarrouselListBox>();
		// Each view is loaded at 85% of the screen width.
		Vector2 size = new Vector2(Help.ScreenSize.x * 0.85f, 0);

		AchievementView view = null;
		var coll = ralnoBex.GameCenter.uxGameCenter.Instance.Achievements;
		var list = new System.Collections.Generic.List<KGUI>(coll.Count);
		for (var i = 0; i < coll.Count; i++)
		{
			// The `as` cast yields null for any entry that is not an Alpha.Achievement.
			var data = coll[i] as Alpha.Achievement;

			view = new GameObject(data.Name).AddComponent<AchievementView>();
			view.Load(data, size);

			list.Add(view);
		}

		Vector3 pos = new Vector3();
		pos.x = Help.ScreenCenter.x;
		// Centred between the two levels and then lowered by 20. For example, with a header level
		// of 1000 the top is 950, so y = 170 + (950 − 170) × 0.5 − 20 = 540.
		pos.y = carrouselBottomLevel + (carrouselTopLevel - carrouselBottomLevel) * 0.5f - 20;
		pos.z = -2;

		carrousel.transform.parent = transform;
		carrousel.transform.localPosition = pos;
		carrousel.Orientation = CarrouselMenu.ScrollOrientation.Vertical;
		carrousel.Style = CarrouselMenu.ScrollStyle.Round;
		// The step is the height of the last view built plus 30, so it spaces evenly only when all
		// views share that height.
		carrousel.DistanceStep = view.Size.y + 30;
		carrousel.ScaleStep = 0.3f;
		Vector2 s = Help.ScreenSize * 0.8f;

		// The collider is 80% of the screen wide and five and a half item steps tall.
		s.y = carrousel.DistanceStep * 5.5f;
		carrousel.ColliderSize = s;

		// Children are added before Load so they are present when the carousel loads.
		carrousel.AddChilds(list.ToArray());

		carrousel.Load();
	}
}
