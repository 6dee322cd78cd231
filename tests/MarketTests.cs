using System.Linq;
using AndroidPlugins;
using Facebook.Unity;
using ralnoBex.Ads;
using ralnoBex.GameCenter;
using ralnoBex.InAppPurchases;
using UnityEngine;
using Xunit;
using static Alpha.Player;
using static Tests.Launch;

namespace Tests
{
    // The black market, purchases and ads, the end of a reign, achievements and the leaderboard.
    public class MarketTests
    {
        // A reign past the main tutorial, at its first audience.
        static void StartReign(string dataPath)
        {
            Start(dataPath);
            // Skipping the tutorial before the Campaign tap makes the reign open at a plain
            // audience rather than a tutorial step.
            RealPlayer.SkipTutorial();
            Tap("Campaign");
            // Three seconds give the first audience time to come up after the tap.
            Wait(3);
        }

        static void OpenMarket(string dataPath)
        {
            StartReign(dataPath);
            // The coin icon is the star counter; tapping it is the only way these tests open the
            // market.
            Tap("Coins/Icon");
            Wait(2);
        }

        static void TapOffer(string path, int index)
        {
            // Offer buttons are found by path plus "#" and a one-based position, so index 0
            // becomes "#1" and TapOffer("TokensOffer/Buy", 2) taps "TokensOffer/Buy#3". The
            // four-second wait covers the purchase round trip and its dialog.
            Tap(path + "#" + (index + 1));
            Wait(4);
        }

        [Fact]
        public void StarCounterOpensMarket()
        {
            Run(dataPath =>
            {
                OpenMarket(dataPath);
                string screen = Screen();
                // Screen() returns a text dump of the scene, so the checks match fragments such as
                // Quantity "100" instead of reading components.
                Assert.Contains("Caption \"Market\"", screen);
                foreach (string quantity in new[] { "100", "250", "700", "3500" })
                    Assert.Contains("Quantity \"" + quantity + "\"", screen);
                Assert.Contains("Label2 \"No ads\"", screen);
                Assert.Contains("Rewarded Video", screen);
                Assert.Contains("Label \"" + GooglePlayBillingPlugin.Price + "\"", screen);
                NoErrors();
            });
        }

        [Fact]
        public void CoinBundlePaysOnlyWhenApproved()
        {
            var dir = NewDataPath();
            // The first launch leaves one bought bundle on disk, and the second launch checks that
            // the 200 coins were saved.
            Run(BuyBundleTwice, dir);
            Run(dataPath =>
            {
                Start(dataPath);
                Assert.Equal(200, RealPlayer.StarCoins);
            }, dir);
        }

        static void BuyBundleTwice(string dataPath)
        {
            OpenMarket(dataPath);
            TapOffer("TokensOffer/Buy", 0);
            // The purchase was not approved, so it is cancelled and the starting 100 coins stay as
            // they are.
            Assert.Contains("\"Purchase cancelled.\"", Screen());
            Assert.Equal(100, RealPlayer.StarCoins);
            // This closes the cancel dialog so that the next offer button can take the tap.
            Tap("splash/Button");
            Wait(2);
            // An approval covers only the next purchase of this one product, which is why the
            // third attempt below is cancelled again.
            GooglePlayBillingPlugin.ApproveNextPurchase(uxAssembly.Instance.IAP_StarCoins1.Id);
            TapOffer("TokensOffer/Buy", 0);
            // The first bundle adds 100 to the starting 100.
            Assert.Equal(200, RealPlayer.StarCoins);
            Assert.DoesNotContain("splash", Screen());
            // The approval was used up by the previous purchase, so this attempt is cancelled and
            // the coins stay at 200.
            TapOffer("TokensOffer/Buy", 0);
            Assert.Contains("\"Purchase cancelled.\"", Screen());
            Assert.Equal(200, RealPlayer.StarCoins);
            NoErrors();
        }

        [Fact]
        public void SaleBundleEndsWhenBought()
        {
            Run(dataPath =>
            {
                OpenMarket(dataPath);
                string screen = Screen();
                Assert.Contains("[StorePanelRed]", screen);
                // A fresh player sees the sale panel with its countdown running, and its first
                // field reads 47.
                Assert.Contains("Timer \"Time left: 47:", screen);
                Assert.Contains("[tokensBundle3Sale]", screen);
                GooglePlayBillingPlugin.ApproveNextPurchase(uxAssembly.Instance.IAP_StarCoins3_Sale.Id);
                // The sale bundle is the third offer (index 2); the starting 100 coins plus its
                // 700 give the 800 asserted next.
                TapOffer("TokensOffer/Buy", 2);
                Assert.Equal(800, RealPlayer.StarCoins);
                // Buying the sale bundle clears its remaining time to zero, and the panel goes
                // back to the regular "Popular" bundle.
                Assert.Equal(0, GameSession.Current.GetCoinsBundleSaleTime());
                screen = Screen();
                Assert.DoesNotContain("Time left", screen);
                Assert.Contains("Text \"Popular\"", screen);
                NoErrors();
            });
        }

        [Fact]
        public void NoAdsRemovesAdsOncePaid()
        {
            Run(dataPath =>
            {
                OpenMarket(dataPath);
                var ads = AndroidPlugin.Instance<AppodealPlugin>();
                // The banner is up while the market is open, so its absence later comes from the
                // purchase.
                Assert.True(ads.BannerShown);
                TapOffer("NoAdsOffer/Back", 0);
                // An unapproved No-Ads purchase is cancelled and leaves both the flag and the
                // banner as they were.
                Assert.Contains("\"Purchase cancelled.\"", Screen());
                Assert.False(RealPlayer.IsNoAdsPurchased);
                Assert.True(ads.BannerShown);
                Tap("splash/Button");
                Wait(2);
                GooglePlayBillingPlugin.ApproveNextPurchase(uxAssembly.Instance.IAP_NoAds.Id);
                TapOffer("NoAdsOffer/Back", 0);
                Wait(2);
                Assert.True(RealPlayer.IsNoAdsPurchased);
                // No-Ads also adds 50 star coins to the starting 100.
                Assert.Equal(150, RealPlayer.StarCoins);
                Assert.False(ads.BannerShown);
                Assert.Contains(uxAssembly.Instance.IAP_NoAds.Id, AndroidPlugin.Instance<GooglePlayBillingPlugin>().Owned);
                string screen = Screen();
                Assert.DoesNotContain("NoAdsOffer", screen);
                // With No-Ads bought, its offer leaves the screen, a Quantity "8000" entry
                // appears, and the rewarded-video button is gone.
                Assert.Contains("Quantity \"8000\"", screen);
                Assert.DoesNotContain("LaunchVungle", screen);
                NoErrors();
            });
        }

        // One audience: the given faction's petition answered Yes, any dialog on the way closed.
        static void PlayTurn(string faction, bool report = true)
        {
            // The petition is opened first and any dialog it raises is closed, so the Yes tap
            // reaches the answer button.
            Tap(faction);
            Wait(5);
            CloseDialogs();
            Tap("YesButton");
            Wait(4);
            CloseDialogs();
            // When report is false, the turn's report is left on screen and the ContinueButton is
            // not tapped.
            if (report)
            {
                Tap("ContinueButton");
                Wait(4);
            }
        }

        static void CloseDialogs()
        {
            // Dialogs can stack, so the loop keeps tapping OK until no OkButton is found.
            while (Shown("OkButton"))
            {
                Tap("OkButton");
                Wait(2);
            }
        }

        [Fact]
        public void RewardedVideoGivesMoney()
        {
            Run(dataPath =>
            {
                StartReign(dataPath);
                Assert.Contains("[LaunchVungle]", Screen());
                Tap("Vungle");
                Wait(3);
                // A rewarded video adds 100000 to the treasury; PlayAgainAfterNoAdsNag shows
                // 1500000 as a plain reign's start.
                Assert.Equal(1600000, GameSession.Current.Money);
                // Exactly one ad was shown, and it was the rewarded video.
                Assert.Equal(new[] { (int)AppodealAdType.RewardedVideo }, AndroidPlugin.Instance<AppodealPlugin>().ShownAds);
                Assert.DoesNotContain("[LaunchVungle]", Screen());
                // After the video, music is left unmuted.
                Assert.False(SoundManager.Instance.MuteMusic);
                NoErrors();
            });
        }

        [Fact]
        public void PassiveAdsDuringReign()
        {
            Run(dataPath =>
            {
                StartReign(dataPath);
                // Fixed draws: the petitions asked and the staged interstitial's period.
                SetRandom(new System.Random(1));
                // UnityEngine.Random is seeded as well as Help's generator, since the ads period
                // comes from that one.
                UnityEngine.Random.InitState(1);
                var ads = AndroidPlugin.Instance<AppodealPlugin>();
                Assert.True(ads.BannerShown);
                foreach (string faction in new[] { "Clergy", "Army", "People" })
                    PlayTurn(faction);
                PlayTurn("Sages", false);
                // After three full turns and a fourth that stops before its report, exactly one
                // interstitial has been shown and no other ad.
                Assert.Equal(new[] { (int)AppodealAdType.Interstitial }, ads.ShownAds);
                Assert.False(SoundManager.Instance.MuteMusic);
                NoErrors();
            });
        }

        // A reign whose treasury is empty, saved as the app goes to the background.
        static void Broke(string dataPath)
        {
            StartReign(dataPath);
            SaveBroke();
        }

        static void SaveBroke()
        {
            // The empty treasury must be set before the pause, because Pause(true) is what makes
            // the game save the reign.
            GameSession.Current.Money = 0;
            EngineHost.Pause(true);
        }

        // The reign comes back; the player declines to buy gold.
        static void Lose(string dataPath)
        {
            Start(dataPath);
            // On relaunch, the saved empty treasury raises the buy-gold prompt at once.
            Assert.Contains("Text \"The treasury is empty. Buy gold?\"", Screen());
            Tap("No gold/CloseButton");
            Wait(3);
        }

        static void LoseToResults(string dataPath)
        {
            Lose(dataPath);
            // Closing the game-over screen leads on to the results screen.
            Tap("GameOver/CloseButton");
            Wait(4);
        }

        /// <summary>
        /// Runs Broke in one launch and then the body in a second launch on the same folder, so the
        /// body always starts from the saved broke reign.
        /// </summary>
        static void RunBroke(System.Action<string> body)
        {
            var dir = NewDataPath();
            Run(Broke, dir);
            Run(body, dir);
        }

        [Fact]
        public void GameOverVerdict()
        {
            RunBroke(dataPath =>
            {
                Lose(dataPath);
                string screen = Screen();
                Assert.Contains("Title \"The end\"", screen);
                // Only the prefix of the art's sprite name is checked.
                Assert.Contains("Art [NoMoney0", screen);
                Assert.Contains("WhyButton", screen);
                // Losing this reign to an empty treasury sets the Anarchy counter to 1.
                Assert.Equal(1, RealPlayer.DataRoot.GetInt32("Achievement.Anarchy", 0));
                NoErrors();
            });
        }

        [Fact]
        public void WhyDidILose()
        {
            RunBroke(dataPath =>
            {
                Lose(dataPath);
                Tap("WhyButton");
                Wait(2);
                string screen = Screen();
                Assert.Contains("Title \"Why did I fall?\"", screen);
                // Reason 1 uses the video panel, while reasons 0, 2, 3 and 4 use the plain panel.
                Assert.Contains("Item1 [StorePanelVideo]", screen);
                foreach (string other in new[] { "Item0", "Item2", "Item3", "Item4" })
                    Assert.Contains(other + " [StorePanel]", screen);
                // Closing the reasons ends the game-over screen and moves the session into its
                // Result state.
                Tap("LostReason/Panel/OkButton");
                Wait(4);
                Assert.DoesNotContain("GameOver", Screen());
                Assert.Equal(GameSession.States.Result, GameSession.Current.State);
                NoErrors();
            });
        }

        [Fact]
        public void ResultsOfReign()
        {
            RunBroke(dataPath =>
            {
                LoseToResults(dataPath);
                string screen = Screen();
                Assert.Contains("Title \"Your reign is over\"", screen);
                Assert.Contains("Mark \"History forgot your name.\"", screen);
                Assert.Contains("AgainButton", screen);
                Assert.Equal(GameSession.States.Result, GameSession.Current.State);
                // The broke reign lasted one turn, so both the longest rule and the most turns in
                // one session are 1.
                Assert.Equal(1, RealPlayer.LongestRule);
                Assert.Equal(1, RealPlayer.MaxTurnsInOneSession);
                // No banner is shown on the results screen.
                Assert.False(AndroidPlugin.Instance<AppodealPlugin>().BannerShown);
                NoErrors();
            });
        }

        static void BrokeAfterTwoGames(string dataPath)
        {
            StartReign(dataPath);
            // Two games are already played when the reign is saved; with this lost reign, Again
            // brings the No-Ads nag, and GamesPlayed reaches 3.
            RealPlayer.GamesPlayed = 2;
            SaveBroke();
        }

        [Fact]
        public void PlayAgainAfterNoAdsNag()
        {
            var dir = NewDataPath();
            Run(BrokeAfterTwoGames, dir);
            Run(dataPath =>
            {
                LoseToResults(dataPath);
                Tap("AgainButton");
                Wait(2);
                Assert.Contains("Text \"Remove the ads and start each reign richer.\"", Screen());
                Tap("FullVersionDialog/OkButton");
                Wait(2);
                Assert.False(RealPlayer.IsNoAdsPurchased);
                // Closing the nag starts the new reign with the plain 1500000 treasury.
                Tap("FullVersionDialog/CloseButton");
                Wait(4);
                Assert.DoesNotContain("FullVersionDialog", Screen());
                Assert.Equal(GameSession.States.Audience, GameSession.Current.State);
                Assert.Equal(1500000, GameSession.Current.Money);
                Assert.Equal(3, RealPlayer.GamesPlayed);
                NoErrors();
            }, dir);
        }

        [Fact]
        public void HomeFromResults()
        {
            RunBroke(dataPath =>
            {
                LoseToResults(dataPath);
                Tap("HomeButton");
                Wait(3);
                string screen = Screen();
                Assert.DoesNotContain("FullVersionDialog", screen);
                Assert.Contains("Campaign", screen);
                // Going home switches the music back to the main-menu track, and GamesPlayed stays
                // 1.
                Assert.Equal("Audio/BGM/MyMajesty_Main_v5", SoundManager.Instance.CurrentMusic);
                Assert.Equal(1, RealPlayer.GamesPlayed);
                NoErrors();
            });
        }

        [Fact]
        public void FriendsRowWhenLoggedOut()
        {
            RunBroke(dataPath =>
            {
                LoseToResults(dataPath);
                var friends = Host.Game.FindAll("Friends")[0].transform;
                // Logged out, the row holds four entries: the first has the FriendLeader sprite, a
                // crown sits on entry "0", and the fourth reads 1 turn.
                Assert.Equal(4, friends.childCount);
                Assert.Equal("FriendLeader", friends.GetChild(0).GetComponent<tk2dBaseSprite>().SpriteName);
                Assert.Single(Host.Game.FindAll("Friends/0/Crown"));
                Assert.Equal("1", friends.GetChild(3).Find("Turns").GetComponent<TextLabel>().Text);
                NoErrors();
            });
        }

        // After a reign played logged out: a log-in from home, and the next reign's results show the friends row.
        [Fact]
        public void FriendsRowAfterLogInFromHome()
        {
            RunBroke(dataPath =>
            {
                LoseToResults(dataPath);
                Tap("HomeButton");
                Wait(3);
                // An account is made and then logged out, so the Fb tap that follows signs in
                // instead of being cancelled.
                FB.SignInForTests("1001", "token");
                FB.LogOut();
                Tap("Fb");
                Wait(3);
                Tap("Campaign");
                Wait(3);
                Tap("MenuButton");
                Wait(1);
                // The menu dialog's NoButton ends the running reign and shows its results, where
                // the friends row is checked.
                Tap("NoButton");
                Wait(4);
                Assert.Equal(4, Host.Game.FindAll("Friends").Single().transform.childCount);
                NoErrors();
            });
        }

        [Fact]
        public void ShareTheResult()
        {
            RunBroke(dataPath =>
            {
                LoseToResults(dataPath);
                Tap("Share");
                Wait(2);
                // The share plugin recorded exactly one share; its text carries this reign's one
                // turn, and its image is not empty.
                var shared = AndroidPlugin.Instance<SharePlugin>().Shared.Single();
                Assert.StartsWith("I ruled for 1 turn in My Majesty!", shared.Text);
                Assert.NotEmpty(shared.Image);
                NoErrors();
            });
        }

        [Fact]
        public void AchievementPopupGivesStars()
        {
            Run(dataPath =>
            {
                StartReign(dataPath);
                // Progress toward Thinker is set to 499, so the audience opened next brings the
                // achievement.
                AchievementProgress.IncreaseBy(Achievements.Thinker, 499);
                Wait(6);
                Tap("Clergy");
                Wait(8);
                string screen = Screen();
                Assert.Contains("Title \"New achievement!\"", screen);
                Assert.Contains("Caption \"Thinker\"", screen);
                // The achievement adds 30 stars to the starting 100.
                Assert.Equal(130, RealPlayer.StarCoins);
                Tap("NewAchievement/ShareButton");
                Wait(2);
                Assert.StartsWith("I earned \"Thinker\" in My Majesty!", AndroidPlugin.Instance<SharePlugin>().Shared.Single().Text);
                NoErrors();
            });
        }

        static void BrokeAtTurn50(string dataPath)
        {
            StartReign(dataPath);
            // The turn count is set to 50 before saving, so the reign ends as a 50-turn rule.
            GameSession.Current.Turns = 50;
            SaveBroke();
        }

        [Fact]
        public void LongestRuleLeaderboard()
        {
            var dir = NewDataPath();
            Run(BrokeAtTurn50, dir);
            Run(dataPath =>
            {
                Start(dataPath);
                var games = AndroidPlugin.Instance<GooglePlayGamesPlugin>();
                string board = uxAssembly.Instance.LeaderboardID_Turns;
                games.Saved[board] = 40;
                Wait(6);
                Assert.Equal(40, RealPlayer.LongestRule);
                Tap("No gold/CloseButton");
                Wait(3);
                Tap("GameOver/CloseButton");
                Wait(4);
                // Ending the 50-turn reign raises both the local record and the saved leaderboard
                // score to 50.
                Assert.Equal(50, RealPlayer.LongestRule);
                Assert.Equal(50, games.Saved[board]);
                NoErrors();
            }, dir);
        }

        // Rule: the sale ends on its timeout, turning into the regular bundle.
        [Fact]
        public void SaleEndsOnTimeout()
        {
            Run(dataPath =>
            {
                StartReign(dataPath);
                // The offer timestamp is compared in local time on the game's clock; two seconds
                // ahead keeps the sale open for the first check.
                RealPlayer.CoinsBundleOfferTimeStamp = RealPlayer.SafeUtcNow.ToLocalTime().AddSeconds(2);
                Tap("Coins/Icon");
                Wait(0.5f);
                Assert.Contains("[tokensBundle3Sale]", Screen());
                RealPlayer.CoinsBundleOfferTimeStamp = RealPlayer.SafeUtcNow.ToLocalTime(); // the sale's end, on the game's clock
                // Waiting three seconds lets the countdown notice that the sale has ended and swap
                // in the regular bundle.
                Wait(3);
                string screen = Screen();
                Assert.DoesNotContain("Sale]", screen);
                Assert.Contains("Text \"Popular\"", screen);
                NoErrors();
            });
        }

        // Rule of the billing answers: a purchase is answered once; answers replayed or sent to no pending request are dropped.
        [Fact]
        public void BillingAnswersCountOnce()
        {
            Run(dataPath =>
            {
                Start(dataPath);
                var results = new System.Collections.Generic.List<IapResultCodes>();
                var product = uxAssembly.Instance.IAP_StarCoins2;
                // The unapproved purchase is answered within a tenth of a second, and that answer
                // is the single result.
                uxIapManager.Instance.PurchaseProduct(product, (sender, args) => results.Add(args.ResultCode));
                Wait(0.1f);
                Assert.Single(results);
                var bridge = GameObject.Find("uxIapManager");
                // Fifty answers naming the same product, with request ids 0 to 49, are sent
                // through the bridge object; none of them adds a result.
                for (int requestId = 0; requestId < 50; requestId++)
                    bridge.SendMessage("OnPurchaseFinished", "{\"rId\":" + requestId + ",\"rc\":0,\"data\":[{\"oId\":\"" + product.Id + "\"}]}");
                Assert.Single(results);
                NoErrors();
            });
        }

        // Rules of No-Ads: no interstitial however often one is due, no banner, no video button, a richer start;
        // at the next launch the ad types it removes are not even loaded.
        [Fact]
        public void NoAdsTurnsOffPassiveAds()
        {
            var dir = NewDataPath();
            Run(NoAdsReign, dir);
            Run(dataPath =>
            {
                Start(dataPath);
                int loaded = AndroidPlugin.Instance<AppodealPlugin>().LoadedTypes;
                // LoadedTypes is a bit mask: the banner, interstitial and skippable-video bits are
                // clear, and the rewarded-video bit is set.
                Assert.Equal(0, loaded & (int)(AppodealAdType.Banner | AppodealAdType.Interstitial | AppodealAdType.SkippableVideo));
                Assert.Equal((int)AppodealAdType.RewardedVideo, loaded & (int)AppodealAdType.RewardedVideo);
            }, dir);
        }

        static void NoAdsReign(string dataPath)
        {
            Start(dataPath);
            // The flag is set before the Campaign tap, so the reign starts with 2000000 instead of
            // 1500000.
            RealPlayer.IsNoAdsPurchased = true;
            RealPlayer.SkipTutorial();
            Tap("Campaign");
            Wait(3);
            var ads = AndroidPlugin.Instance<AppodealPlugin>();
            // Twelve staged interstitials and one direct one are requested, and none of them is
            // shown.
            for (int i = 0; i < 12; i++)
                AdHelper.ShowStagedInterstitial();
            AdHelper.ShowInterstitial();
            Assert.Empty(ads.ShownAds);
            Assert.False(ads.BannerShown);
            Assert.DoesNotContain("LaunchVungle", Screen());
            Assert.Equal(2000000, GameSession.Current.Money);
            // Nothing pauses the engine in this launch, so the profile is saved explicitly for the
            // next launch to read the flag.
            RealPlayer.SaveToFile();
        }
    }
}
