/*
 * Tests the game's service code (permissions, ads, analytics, Facebook, screenshots and video,
 * selfie, AR and cloud save) by driving it through the test engine host. Each test builds
 * components inactive, fills their private serialized fields by reflection, then activates them so
 * Awake and OnEnable see a complete object. It then taps buttons, steps frames with EngineHost and
 * checks what the fakes recorded: analytics events, shares, opened URLs, invites, coins. The tests
 * share singletons such as Profile, MessageBoardManager and the PermissionChecker sets, so most of
 * them save the settings they touch and put them back in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using WelmeTix;
using Xunit;
using Assert = Xunit.Assert;
using UAnalytics = UnityEngine.Analytics.Analytics;

namespace Game.Tests
{
	/// <summary>
	/// Selfie, screenshot, video and share; AR; ads; analytics; Facebook; permissions; cloud save.
	/// </summary>
	public class ServiceTests
	{
		/// <summary>
		/// xUnit makes a new instance for every test, so the game world is booted again before each
		/// one.
		/// </summary>
		public ServiceTests()
		{
			GameWorld.Boot();
		}

		/// <summary>
		/// Field lookup goes through UiTests, so both test classes find private fields the same
		/// way.
		/// </summary>
		static FieldInfo FieldOf(Type type, string name) => UiTests.FieldOf(type, name);

		/// <summary>
		/// Looks the field up on the runtime type of target, so it works on values held as object
		/// or Component.
		/// </summary>
		static object Get(object target, string field) => FieldOf(target.GetType(), field).GetValue(target);

		static void Set(object target, string field, object value) => FieldOf(target.GetType(), field).SetValue(target, value);

		/// <summary>
		/// Takes the first instance method, public or not, whose name and parameter count match;
		/// overloads with the same count are not told apart, and optional parameters must be passed
		/// explicitly.
		/// </summary>
		static object Call(object target, string method, params object[] args) =>
			target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.First(m => m.Name == method && m.GetParameters().Length == args.Length).Invoke(target, args);

		/// <summary>
		/// Invokes the button's onClick listeners directly and synchronously, without going through
		/// input or raycasts.
		/// </summary>
		static void Tap(object view, string buttonField) => ((Button)Get(view, buttonField)).onClick.Invoke();

		/// <summary>A component on a new object, built inactive so the test can set its serialized fields first.</summary>
		static T Inactive<T>() where T : Component
		{
			// Unity does not run Awake or OnEnable on a component added to an inactive object, so
			// callers can set fields and then call SetActive(true).
			var go = new GameObject(typeof(T).Name);
			go.SetActive(false);
			return go.AddComponent<T>();
		}

		static GameObject Child(string name = "Child") => new GameObject(name);

		static T UI<T>(string name = null) where T : Component => GameWorld.Build<T>(name);

		/// <summary>The board on screen: presses one of its buttons, as the player does.</summary>
		static void PressBoard(string button = "m_okButton")
		{
			// m_activeView is the board currently on screen; if it is null the test fails here
			// instead of on a null cast below.
			var go = (GameObject)Get(MessageBoardManager.Instance, "m_activeView");
			Assert.NotNull(go);
			// Plain boards carry MessageBoardView and check-mark boards carry
			// MessageBoardCheckView; the cast to Component lets ?? choose between the two types.
			Component view = (Component)go.GetComponent<MessageBoardView>() ?? go.GetComponent<MessageBoardCheckView>();
			Tap(view, button);
		}

		/// <summary>
		/// Unlike PressBoard, this does not assert that a board is showing, so it must only be
		/// called while one is.
		/// </summary>
		static string BoardText()
		{
			var go = (GameObject)Get(MessageBoardManager.Instance, "m_activeView");
			Component view = (Component)go.GetComponent<MessageBoardView>() ?? go.GetComponent<MessageBoardCheckView>();
			return ((Text)Get(view, "m_messageText")).text;
		}

		// ---------------------------------------------------------------- Permissions

		[Fact]
		public void PermissionChecksExplainAskShowTheRefusalAndRememberTheAnswer()
		{
			TutorialSettings tutorial = Profile.Instance.TutorialSettings;
			// The four tutorial flags are saved as a tuple and written back by a tuple assignment
			// in the finally block.
			var saved = (tutorial.IsAudioPermissionAsked, tutorial.IsPhotoPermissionAsked, tutorial.IsCameraPermissionAsked, tutorial.IsNeedShowPhotoPermissionDenial);
			// Clearing the asked flags makes each check start with its explanation board instead
			// of going straight to the refusal.
			tutorial.IsAudioPermissionAsked = tutorial.IsPhotoPermissionAsked = tutorial.IsCameraPermissionAsked = false;
			tutorial.IsNeedShowPhotoPermissionDenial = true;
			// The fake checker refuses every permission whose name is in Denied.
			PermissionChecker.Denied.UnionWith(new[] { "Micro", "Photo" });
			MessageBoardManager.Instance.TryCloseMessage(); // a board left by another test (the pet's age change)
			// Collects every callback answer so the final assertion checks both how many answers
			// there were and their order.
			var answers = new List<string>();
			try
			{
				// Microphone: explanation, the OS asks, the refusal board offers the settings.
				PermissionManager.Instance.CheckAudio(granted => answers.Add("audio " + granted));
				Assert.Equal(MessageBoardType.AcceptPermissionAudio, MessageBoardManager.Instance.CurrentMsgType);
				PressBoard();
				// The permission request resolves over a frame, so the refusal board only appears
				// after this step.
				EngineHost.Frame();
				Assert.Equal(MessageBoardType.PermissionAudioDenied, MessageBoardManager.Instance.CurrentMsgType);
				// On the refusal board the cancel button opens the system settings, which the fake
				// counts.
				int settings = PermissionChecker.GoToSettingsCount;
				PressBoard("m_cancelButton");
				Assert.Equal(settings + 1, PermissionChecker.GoToSettingsCount);
				Assert.True(tutorial.IsAudioPermissionAsked);
				// Asked before: the next check skips the explanation and answers no from the refusal board.
				PermissionManager.Instance.CheckAudio(granted => answers.Add("audio " + granted));
				Assert.Equal(MessageBoardType.PermissionAudioDenied, MessageBoardManager.Instance.CurrentMsgType);
				PressBoard();

				// Photo: the refusal board's "don't show again" is remembered.
				PermissionManager.Instance.CheckPhoto(granted => answers.Add("photo " + granted));
				// Photo starts with an explanation board because its asked flag was cleared above.
				Assert.Equal(MessageBoardType.AcceptPermissionPhoto, MessageBoardManager.Instance.CurrentMsgType);
				PressBoard();
				EngineHost.Frame();
				Assert.Equal(MessageBoardType.PermissionPhotoDenied, MessageBoardManager.Instance.CurrentMsgType);
				// The refusal board for photos is a check view; ticking its mark before Ok records
				// "don't show again".
				var check = ((GameObject)Get(MessageBoardManager.Instance, "m_activeView")).GetComponent<MessageBoardCheckView>();
				check.IsCheckMarkChecked = true;
				PressBoard();
				// With the mark remembered, this check shows no board yet still answers; the
				// expected list holds two "photo False" entries.
				PermissionManager.Instance.CheckPhoto(granted => answers.Add("photo " + granted));
				Assert.False(MessageBoardManager.Instance.IsShowing);

				// Location settings off: Retry checks again and its board stays up until Ok answers no.
				PermissionChecker.Denied.Add("LocationSettings");
				// Denying "LocationSettings" leads straight to the settings board, with no
				// explanation board first.
				PermissionManager.Instance.CheckLocation(granted => answers.Add("location " + granted));
				Assert.Equal(MessageBoardType.LocationSettingsDenied, MessageBoardManager.Instance.CurrentMsgType);
				// The cancel button acts as Retry: it checks again and, since the settings are
				// still refused, the board stays up.
				PressBoard("m_cancelButton");
				Assert.True(MessageBoardManager.Instance.IsShowing);
				PressBoard();

				// Camera refusals answer no without a board; a granted permission answers yes at once.
				PermissionChecker.Denied.Add("Camera");
				// Camera still shows its explanation board, but the refusal that follows answers
				// no without a board, as the IsShowing check below confirms.
				PermissionManager.Instance.CheckCamera(granted => answers.Add("camera " + granted));
				Assert.Equal(MessageBoardType.AcceptPermissionCamera, MessageBoardManager.Instance.CurrentMsgType);
				PressBoard();
				EngineHost.Frame();
				// With nothing denied, the notification check answers yes at once, without a
				// frame.
				PermissionChecker.Denied.Clear();
				PermissionManager.Instance.CheckNotification(granted => answers.Add("notification " + granted));
				// One answer per permission flow, in call order; the second audio check adds none
				// of its own beyond this single "audio False".
				Assert.Equal(new[] { "audio False", "photo False", "photo False", "location False", "camera False", "notification True" }, answers);
				Assert.False(MessageBoardManager.Instance.IsShowing);
				// Any exception raised during the frames is collected by EngineHost and fails the
				// test here.
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				// Leaves no denial, open board or changed tutorial flag behind for later tests.
				PermissionChecker.Denied.Clear();
				MessageBoardManager.Instance.TryCloseMessage();
				(tutorial.IsAudioPermissionAsked, tutorial.IsPhotoPermissionAsked, tutorial.IsCameraPermissionAsked, tutorial.IsNeedShowPhotoPermissionDenial) = saved;
			}
		}

		// ---------------------------------------------------------------- Ads

		[Fact]
		public void RewardedVideoPaysOnlyAFinishedAdAndReportsEveryResult()
		{
			// Clearing the event log means only this test's ads_showed events are counted below.
			UAnalytics.Events.Clear();
			var results = new List<string>();
			try
			{
				// The fake ad finishes by default, so this call pays the reward; true means the ad
				// was shown.
				Assert.True(UnityAdsController.ShowRewardedAd(() => results.Add("reward"), () => results.Add("no reward")));
				// Makes the next shown ad report Skipped instead of Finished.
				Advertisement.NextResult = ShowResult.Skipped;
				Assert.True(UnityAdsController.ShowRewardedAd(() => results.Add("reward"), () => results.Add("no reward")));
			}
			finally
			{
				// Put back in finally so later tests see finished ads even if an assertion above
				// fails.
				Advertisement.NextResult = ShowResult.Finished;
			}
			// A finished ad calls the reward callback and a skipped one calls the other; each
			// result is also logged under "result".
			Assert.Equal(new[] { "reward", "no reward" }, results);
			Assert.Equal(new[] { "Finished", "Skipped" }, UAnalytics.Events.Where(e => e.Key == "ads_showed").Select(e => (string)e.Value["result"]));
		}

		// ---------------------------------------------------------------- Analytics

		[Fact]
		public void AnalyticsReachEveryRegisteredService()
		{
			// All four analytics sinks start empty so the exact event sequences below can be
			// compared.
			UAnalytics.Events.Clear();
			GoogleAnalyticsV4.Hits.Clear();
			FB.AppEvents.Clear();
			AppsFlyer.Events.Clear();
			AnalyticsSettings settings = Profile.Instance.AnalyticsSettings;
			float spent = settings.SpendMoney;
			// Total spending starts at zero so the purchase below is followed by the
			// "total_sum_more1usd" event in the expected list.
			settings.SpendMoney = 0;

			settings.FirstLaunch = true;
			// With the flag set, CheckFirstLaunch sends first_launch and clears the flag.
			Call(MainManager.Instance, "CheckFirstLaunch");
			Assert.False(settings.FirstLaunch);

			SceneNames main = LoadManager.MainSceneName;
			// Marking BlockPuzzle false lets its loads send log_minigame; the four loads produce
			// log_minigame, log_scene, log_minigame in the expected list.
			settings[SceneNames.BlockPuzzle] = false;
			LoadManager.Load(SceneNames.BlockPuzzle);
			LoadManager.Load(main);
			LoadManager.Load(SceneNames.BlockPuzzle);
			LoadManager.Load(main);
			// One frame lets the queued scene loads finish and report before the purchase events.
			EngineHost.Frame();

			// Product and PurchaseEventArgs have non-public constructors, so they are built with
			// Activator and NonPublic binding.
			var product = (UnityEngine.Purchasing.Product)Activator.CreateInstance(typeof(UnityEngine.Purchasing.Product), BindingFlags.Instance | BindingFlags.NonPublic, null,
				new object[] { new UnityEngine.Purchasing.ProductDefinition("coins_100", UnityEngine.Purchasing.ProductType.Consumable) }, null);
			var purchase = (UnityEngine.Purchasing.PurchaseEventArgs)Activator.CreateInstance(typeof(UnityEngine.Purchasing.PurchaseEventArgs), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { product }, null);
			AnalyticsManager.Instance.SendPurchase(purchase);
			AnalyticsManager.Instance.Transaction("t1", "100coins", 4.99f, "USD", "receipt", "");
			AnalyticsManager.Instance.SendLevelUp(10);
			MainManager.Instance.AccountInfo.AddCoins(3, CoinSourceType.DailyReward);
			// OnApplicationQuit is private on Launcher; calling it ends the Google Analytics
			// session, whose "session stop" must be the last hit.
			Call(UnityEngine.Object.FindObjectOfType<Launcher>(), "OnApplicationQuit");

			// purchase_N uses PurchaseNum read after SendPurchase, so it matches the number that
			// call used.
			string[] expected = { "first_launch", "log_minigame", "log_scene", "log_minigame", "purchase_" + (settings.PurchaseNum), "total_sum_more1usd", "level_progress", "add_coins" };
			Assert.Equal(expected, UAnalytics.Events.Select(e => e.Key));
			// Facebook gets the same events as Unity Analytics, plus fb_mobile_purchase, which is
			// filtered out here and checked separately.
			Assert.Equal(expected, FB.AppEvents.Select(e => e.Key).Where(e => e != "fb_mobile_purchase"));
			Assert.Contains(FB.AppEvents, e => e.Key == "fb_mobile_purchase" && (float)e.Value["price"] == 4.99f);
			// Event hits have the form "event key/..."; Substring(6, IndexOf('/') - 6) keeps the
			// key, so "event level_progress/10" gives "level_progress". Scene changes go as screen
			// hits, not events.
			Assert.Equal(expected.Where(e => e != "log_scene"), GoogleAnalyticsV4.Hits.Where(h => h.StartsWith("event ")).Select(h => h.Substring(6, h.IndexOf('/') - 6)));
			Assert.Contains("screen BlockPuzzle", GoogleAnalyticsV4.Hits);
			// The prefix "4.98" fits 4.99f, whose stored value is about 4.9899998, written out at
			// more digits than a float round-trips.
			Assert.Contains(GoogleAnalyticsV4.Hits, h => h.StartsWith("transaction t1 100coins 4.98"));
			Assert.Equal("session stop", GoogleAnalyticsV4.Hits.Last());
			// AppsFlyer receives only the purchase, its af_purchase and the level event, named
			// after the level sent (10).
			Assert.Equal(new[] { "purchase_" + settings.PurchaseNum, "af_purchase", "level_10" }, AppsFlyer.Events.Select(e => e.Key));
			settings.SpendMoney = spent;
			Assert.Empty(EngineHost.Exceptions);
		}

		// ---------------------------------------------------------------- Facebook

		static FacebookNotification BuildFacebookNotification()
		{
			// Fields are set while the object is inactive; activation at the end starts it with
			// every reference in place.
			var notification = Inactive<FacebookNotification>();
			Set(notification, "m_root", Child("Root"));
			Set(notification, "m_button", UI<Button>());
			Set(notification, "m_animator", UI<Animator>());
			Set(notification, "m_facebookImage", UI<Image>());
			Set(notification, "m_coinImage", UI<Image>());
			Set(notification, "m_text", UI<Text>());
			notification.gameObject.SetActive(true);
			return notification;
		}

		[Fact]
		public void FacebookButtonLogsInStartedSdkThenOpensTheCommunityPageOncePaid()
		{
			AccountSettings account = Profile.Instance.AccountSettings;
			int state = account.FacebookNotifyState;
			FacebookController facebook = MainManager.Instance.FacebookController;
			// State 1 is the login stage: tapping the button offers the login board.
			account.FacebookNotifyState = 1;
			var notification = BuildFacebookNotification();
			// Coins are compared later to show the community reward is paid exactly once (+10).
			int coins = MainManager.Instance.AccountInfo.TamabuksCount;
			try
			{
				// Login cancelled: nothing paid, the button still asks to log in.
				Tap(notification, "m_button");
				Assert.Equal(MessageBoardType.FacebookLogin, MessageBoardManager.Instance.CurrentMsgType);
				// The Facebook board is reached through the manager's m_mbFacebook field and its
				// Ok button is tapped directly.
				Tap(Get(MessageBoardManager.Instance, "m_mbFacebook"), "m_okButton");
				EngineHost.Frame();
				Assert.False(facebook.IsLoggedIn);
				// With no test user id the fake login is cancelled; the state moves to 2 and
				// nothing is paid.
				Assert.Equal(2, account.FacebookNotifyState);

				// A test user id makes the fake SDK's next login succeed with that id.
				FB.TestUserId = "1001";
				Tap(notification, "m_button");
				Tap(Get(MessageBoardManager.Instance, "m_mbFacebook"), "m_okButton");
				EngineHost.Frame();
				Assert.True(facebook.IsLoggedIn);
				Assert.Equal("1001", facebook.FacebookId);
				// After a successful login the state moves to 3, the community stage.
				Assert.Equal(3, account.FacebookNotifyState);

				Tap(notification, "m_button");
				// At stage 3 the first tap asks to join the community; Ok on that board opens the
				// page.
				Assert.Equal(MessageBoardType.FacebookJoinComunity, MessageBoardManager.Instance.CurrentMsgType);
				Tap(Get(MessageBoardManager.Instance, "m_mbFacebook"), "m_okButton");
				// The later tap opens the page again without a board, so two URLs are recorded but
				// the coins rise only once.
				Tap(notification, "m_button");
				Assert.Equal(new[] { "https://facebook.com/ExamplePetCommunity", "https://facebook.com/ExamplePetCommunity" }, Application.OpenedUrls.TakeLast(2));
				Assert.Equal(coins + 10, MainManager.Instance.AccountInfo.TamabuksCount);
				Assert.False(MessageBoardManager.Instance.IsShowing);
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				FB.TestUserId = null;
				// Logging out and restoring the state keep later Facebook tests at a known
				// starting point.
				facebook.Logout();
				account.FacebookNotifyState = state;
				UnityEngine.Object.Destroy(notification.gameObject);
			}
		}

		[Fact]
		public void TheFacebookPromptShowsAtTheLoginStageOnceTheLevelUnlocksIt()
		{
			AccountSettings account = Profile.Instance.AccountSettings;
			AnimalInfo info = MainManager.Instance.AnimalInfo;
			var saved = (account.FacebookNotifyState, info.AnimalLevel, info.AnimalExperience);
			(account.FacebookNotifyState, info.AnimalLevel) = (0, BalanceManager.Instance.StartShowFacebookLevel - 1);
			var notification = BuildFacebookNotification();
			var root = (GameObject)Get(notification, "m_root");
			try
			{
				Assert.False(root.activeSelf);
				ExperienceManager.Instance.OpenCompleteCurrentLevel();
				// Completing the level reaches StartShowFacebookLevel, moves the state to 1 and
				// shows the notification root.
				Assert.Equal((1, true), (account.FacebookNotifyState, root.activeSelf));
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				(account.FacebookNotifyState, info.AnimalLevel, info.AnimalExperience) = saved;
				// Reset after the level change so later tests start with the flag cleared.
				ExperienceManager.Instance.LevelChangedFlag = false;
				UnityEngine.Object.Destroy(notification.gameObject);
			}
		}

		[Fact]
		public void SharingPuppiesSendsAFacebookInvite()
		{
			var screen = Inactive<SharePuppiesScreen>();
			Set(screen, "m_keepButton", UI<Button>());
			Set(screen, "m_shareButton", UI<Button>());
			screen.gameObject.SetActive(true);
			int shared = 0;
			// Counts EventSharePuppies raises; the share button must raise it once and send
			// exactly one invite.
			screen.EventSharePuppies += () => shared++;
			FB.Invites.Clear();
			Tap(screen, "m_shareButton");
			Assert.Equal(1, shared);
			Assert.Single(FB.Invites);
			UnityEngine.Object.Destroy(screen.gameObject);
		}

		// ---------------------------------------------------------------- Screenshot, video and share

		[Fact]
		public void ScreenshotButtonTakesAndSharesAShotButNotWhileRecording()
		{
			var shooter = Inactive<ScreenShooter>();
			// The shooter shares through a UniShare on its own object.
			Set(shooter, "m_uniShare", shooter.gameObject.AddComponent<UniShare>());
			Set(shooter, "m_button", UI<Button>());
			var sound = Inactive<SoundObject>();
			// A one-sample, one-channel clip is enough for the shot sound to play without errors.
			Set(sound, "m_AudioClips", new[] { AudioClip.Create("Screenshot", 1, 1, 1, false) });
			Set(shooter, "m_soundObject", sound);
			shooter.gameObject.SetActive(true);
			UniShare.Shares.Clear();

			// While Everyplay records, the button must not take a shot; only the tap after
			// StopRecording shares.
			Everyplay.StartRecording();
			Tap(shooter, "m_button");
			EngineHost.Frame();
			Everyplay.StopRecording();
			Tap(shooter, "m_button");
			EngineHost.Frame();

			Assert.Single(UniShare.Shares);
			// The shared path must point to a file the shot really wrote.
			Assert.True(System.IO.File.Exists(UniShare.Shares[0]));
			Assert.Empty(EngineHost.Exceptions);
			UnityEngine.Object.Destroy(shooter.gameObject);
		}

		static T Part<T>(GameObject parent, string name) where T : Component
		{
			T part = GameWorld.Build<T>(name);
			// worldPositionStays is false, so the part keeps its local position and size under the
			// parent.
			part.transform.SetParent(parent.transform, false);
			return part;
		}

		/// <summary>The selfie prototype the loader instantiates, kept under an inactive holder as a prefab is.</summary>
		static GameObject BuildSelfiePrototype()
		{
			// The holder is inactive, so the prototype's scripts do not run; the prototype itself
			// stays activeSelf, so a copy the loader instantiates elsewhere starts active.
			var holder = new GameObject("Prefabs");
			holder.SetActive(false);
			var proto = new GameObject("NatCamSelfie");
			proto.transform.SetParent(holder.transform, false);
			var selfie = proto.AddComponent<SelfieController>();
			Set(selfie, "Animal", new GameObject("Animal").transform);
			((Transform)Get(selfie, "Animal")).SetParent(proto.transform, false);
			Set(selfie, "m_natCamPreview", Part<NatCamU.Core.UI.NatCamPreview>(proto, "Preview"));
			var focus = Part<Image>(proto, "Focus");
			Set(selfie, "m_natCamFocuser", focus.gameObject.AddComponent<NatCamU.Core.UI.NatCamFocuser>());
			var dog = Part<Image>(proto, "Dog");
			dog.gameObject.AddComponent<UnityEngine.EventSystems.EventTrigger>();
			// The cross icon is shared: DogImageController's CrossIco and the selfie's m_CrossIcon
			// point to the same object.
			Set(dog.gameObject.AddComponent<DogImageController>(), "CrossIco", Part<Image>(proto, "Cross").gameObject);
			((RectTransform)dog.transform).sizeDelta = new Vector2(400, 400);
			Set(selfie, "m_DogTransform", dog.transform);
			Set(selfie, "m_DogMaskImage", Part<Image>(proto, "Mask"));
			Set(selfie, "m_CrossIcon", Get(dog.GetComponent<DogImageController>(), "CrossIco"));
			Set(selfie, "m_UniShare", proto.AddComponent<UniShare>());
			// The portrait orientation lists the shot button as its element and has its own
			// watermark object.
			var portrait = new Orientation();
			Set(portrait, "m_DeviceOrientation", DeviceOrientation.Portrait);
			Set(portrait, "m_Elements", new[] { Part<Button>(proto, "ShotButton").gameObject });
			Set(portrait, "m_Watermark", Part<Image>(proto, "Watermark").gameObject);
			Set(selfie, "m_Orientations", new[] { portrait });
			return proto;
		}

		static void Drag(UnityEngine.EventSystems.EventTrigger trigger, Vector2 from, Vector2 to)
		{
			// One PointerEventData is reused, so begin, drag and end see the same pointer; the dog
			// should move by to minus from.
			var data = new UnityEngine.EventSystems.PointerEventData(null) { position = from };
			trigger.OnBeginDrag(data);
			data.position = to;
			trigger.OnDrag(data);
			trigger.OnEndDrag(data);
		}

		/// <summary>
		/// Builds a fake touch; internal so other test classes can feed Input.TouchList the same
		/// way.
		/// </summary>
		internal static Touch Finger(int id, float x, float y, TouchPhase phase, float dx = 0, float dy = 0) =>
			new Touch { fingerId = id, position = new Vector2(x, y), deltaPosition = new Vector2(dx, dy), phase = phase };

		[Fact]
		public void SelfieStartsTheCameraMovesTurnsAndScalesThePetAndSharesAWatermarkedPhoto()
		{
			TutorialSettings tutorial = Profile.Instance.TutorialSettings;
			var selfieSteps = new[] { TutorialStateType.T_17_1, TutorialStateType.T_17_2, TutorialStateType.T_17_3 };
			// Saves each selfie tutorial step so the loop in finally can put every one back.
			bool[] steps = selfieSteps.Select(t => tutorial[t]).ToArray();
			bool asked = tutorial.IsCameraPermissionAsked;
			SceneNames main = LoadManager.MainSceneName;
			try
			{
				foreach (var step in selfieSteps) tutorial[step] = true;
				// All selfie steps count as done except the move step, whose tutorial then shows
				// its finger.
				tutorial[TutorialStateType.T_17_1] = false; // the move step's tutorial shows its finger
				tutorial.IsCameraPermissionAsked = false;
				// An undecided camera permission makes the loader ask through the explanation
				// board.
				PermissionChecker.Undecided.Add("Camera");
				// Opening the selfie scene from the game menu; one frame completes the load.
				Inactive<GameMenuUI>().OpenSelfieSceneClicked();
				EngineHost.Frame();
				Assert.Equal(SceneNames.Selfie.ToString(), UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);

				var loader = Inactive<NatCamLoader>();
				// The loader instantiates this prototype once the camera is allowed.
				Set(loader, "m_prototype", BuildSelfiePrototype());
				loader.gameObject.SetActive(true);
				EngineHost.Frame();
				Assert.Equal(MessageBoardType.AcceptPermissionCamera, MessageBoardManager.Instance.CurrentMsgType);
				PressBoard();
				// A few frames let the camera start and the SelfieController copy come up.
				EngineHost.RunFrames(3);
				var selfie = UnityEngine.Object.FindObjectOfType<SelfieController>();
				Assert.NotNull(selfie);
				// The preview shows NatCam's preview texture and the focuser is tracking, so the
				// camera session is running.
				Assert.Same(NatCamU.Core.NatCam.Preview, ((NatCamU.Core.UI.NatCamPreview)Get(selfie, "m_natCamPreview")).Texture);
				Assert.True(((NatCamU.Core.UI.NatCamFocuser)Get(selfie, "m_natCamFocuser")).IsTracking);

				var dog = (RectTransform)Get(selfie, "m_DogTransform");
				Assert.True(((RectTransform)Get(Get(UiTests.ShownTutorial, "m_FingerUI"), "m_Finger")).gameObject.activeSelf);
				var image = dog.GetComponent<DogImageController>();
				var changes = new List<string>();
				image.OnPositionChanged += () => changes.Add("moved");
				image.OnRotateChanged += () => changes.Add("turned");
				image.OnScaleChanged += () => changes.Add("scaled");
				Vector3 start = dog.localPosition;
				// Dragging from (500, 900) to (600, 700) moves the dog by (100, −200).
				Drag(dog.GetComponent<UnityEngine.EventSystems.EventTrigger>(), new Vector2(500, 900), new Vector2(600, 700));
				Assert.Equal(start + new Vector3(100, -200, 0), dog.localPosition);

				// Two fingers start 200 apart on a horizontal line, at x 400 and 600.
				Input.TouchList.AddRange(new[] { Finger(0, 400, 800, TouchPhase.Began), Finger(1, 600, 800, TouchPhase.Began) });
				EngineHost.Frame();
				Input.TouchList.Clear();
				// They end at (350, 700) and (650, 900): the vector between them goes from (200,
				// 0) to (300, 200), a turn of atan(200/300) ≈ 33.7° and a spread from 200 to about
				// 360.6, so the dog turns 30–40° and grows past 400.
				Input.TouchList.AddRange(new[] { Finger(0, 350, 700, TouchPhase.Moved, -50, -100), Finger(1, 650, 900, TouchPhase.Moved, 50, 100) });
				EngineHost.Frame();
				Input.TouchList.Clear();
				// An empty touch list ends the gesture before the events are checked.
				EngineHost.Frame();
				// "moved" comes from the drag above; the pinch adds "turned" then "scaled".
				Assert.Equal(new[] { "moved", "turned", "scaled" }, changes);
				Assert.InRange(dog.rotation.eulerAngles.z, 30f, 40f);
				Assert.True(dog.sizeDelta.x > 400);

				UniShare.Shares.Clear();
				UniShare.Watermarked.Clear();
				// A selfie shot is shared once and the watermark is on, as the single true entry
				// shows.
				selfie.GetComponent<UniShare>().TakeScreenshot();
				Assert.Single(UniShare.Shares);
				Assert.Equal(new[] { true }, UniShare.Watermarked);

				// Leaving the selfie scene releases the NatCam camera at once; the main scene then
				// loads within 30 frames.
				selfie.OpenMainScene();
				Assert.Null(NatCamU.Core.NatCam.Camera);
				GameWorld.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == main.ToString(), 30);
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				Input.TouchList.Clear();
				PermissionChecker.Undecided.Clear();
				tutorial.IsCameraPermissionAsked = asked;
				for (int i = 0; i < steps.Length; i++) tutorial[selfieSteps[i]] = steps[i];
				// Only reloads the main scene if the test stopped before getting back to it.
				if (LoadManager.CurrentScene != main)
				{
					LoadManager.Load(main);
					EngineHost.Frame();
				}
			}
		}

		internal static SharePanel BuildSharePanel()
		{
			var panel = Inactive<SharePanel>();
			// Plain objects stand in for the panel's sections; buttons are built separately so
			// taps reach real listeners.
			foreach (string field in new[] { "m_Watermark", "m_Panel", "m_FbObject", "m_TwObject", "m_RewardPanel" })
				Set(panel, field, Child(field));
			foreach (string field in new[] { "m_PreviewButton", "m_FbShareButton", "m_InsShareButton", "m_TwShareButton", "m_ShareButton", "m_Close" })
				Set(panel, field, UI<Button>(field));
			Set(panel, "m_Preview", UI<Image>());
			((GameObject)Get(panel, "m_Panel")).SetActive(false);
			panel.gameObject.SetActive(true);
			return panel;
		}

		[Fact]
		public void VideoIsRecordedPreviewedSavedAndSharedWithTheRewardOncePerTarget()
		{
			var camera = GameWorld.Build<Camera>();
			// Tagged MainCamera so the recorder can find it through Camera.main.
			camera.tag = "MainCamera";
			SharePanel share = BuildSharePanel();
			var maker = Inactive<VideoMaker>();
			Set(maker, "m_SharePanel", share);
			Set(maker, "m_ProcessingVideo", Child());
			Set(maker, "m_RecPanel", UI<CanvasGroup>());
			Set(maker, "m_TimePanel", Child());
			Set(maker, "m_TimeProgress", UI<Image>());
			Set(maker, "m_RecButton", UI<Button>());
			GameObject hud = Child("Hud");
			maker.HUDButtons = new GameObject[0];
			maker.ExceptionObjects = new GameObject[0];
			// The HUD object is in HideObjects, so it must be hidden while recording and shown
			// again after.
			maker.HideObjects = new[] { hud };
			maker.gameObject.SetActive(true);

			ApplicationSettings application = Profile.Instance.ApplicationSettings;
			TutorialSettings tutorial = Profile.Instance.TutorialSettings;
			var saved = (application[ShareTarget.Video], tutorial.IsPhotoPermissionAsked, tutorial.IsNeedShowPhotoPermissionDenial);
			// The video target has not paid its reward yet, so the reward panel shows and the
			// first share pays.
			application[ShareTarget.Video] = false;
			// The gallery copy climbs from persistentDataPath to Android's DCIM folder: refused here.
			(tutorial.IsPhotoPermissionAsked, tutorial.IsNeedShowPhotoPermissionDenial) = (true, false);
			PermissionChecker.Denied.Add("Photo");
			int coins = MainManager.Instance.AccountInfo.TamabuksCount;
			// Clearing the recorders lets the counts below cover only this recording.
			AndroidJavaObject.Calls.Clear();
			Handheld.PlayedMovies.Clear();
			UAnalytics.Events.Clear();
			try
			{
				EngineHost.Frame();
				// The first tap starts recording; three frames let it begin.
				Tap(maker, "m_RecButton");
				EngineHost.RunFrames(3);
				Assert.True(VideoMaker.IsRecording);
				Assert.False(hud.activeSelf);
				// The second tap stops recording and restores the HUD at once; the share panel
				// opens once the video is processed.
				Tap(maker, "m_RecButton");
				Assert.True(hud.activeSelf);
				GameWorld.RunUntil(share.IsOpenSharePanel, 2);
				string video = System.IO.Path.Combine(Application.persistentDataPath, "MyDalrerio.mp4");
				// The finished video is written under persistentDataPath.
				Assert.True(System.IO.File.Exists(video));
				Assert.True(((GameObject)Get(share, "m_RewardPanel")).activeSelf);

				Tap(share, "m_PreviewButton");
				// The preview button plays the saved file through Handheld.
				Assert.Equal(new[] { video }, Handheld.PlayedMovies);
				Tap(share, "m_ShareButton");
				// Sharing twice starts the Android share activity twice but pays 5 coins only
				// once, since the target is then marked as rewarded.
				Tap(share, "m_ShareButton");
				EngineHost.Frame();
				Assert.Equal(2, AndroidJavaObject.Calls.Count(c => c == "currentActivity.startActivity"));
				Assert.Equal(coins + 5, MainManager.Instance.AccountInfo.TamabuksCount);
				Assert.True(application[ShareTarget.Video]);
				// Each share sends its own make_sharing event.
				Assert.Equal(2, UAnalytics.Events.Count(e => e.Key == "make_sharing"));
				Tap(share, "m_Close");
				Assert.False(share.IsOpenSharePanel());
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				PermissionChecker.Denied.Clear();
				(application[ShareTarget.Video], tutorial.IsPhotoPermissionAsked, tutorial.IsNeedShowPhotoPermissionDenial) = saved;
				UnityEngine.Object.Destroy(maker.gameObject);
				UnityEngine.Object.Destroy(camera.gameObject);
			}
		}

		// ---------------------------------------------------------------- AR

		internal static KudanController BuildKudanPrototype()
		{
			var holder = new GameObject("Prefabs");
			holder.SetActive(false);
			var root = new GameObject("Kudan");
			root.transform.SetParent(holder.transform, false);
			var kudan = root.AddComponent<KudanController>();
			Set(kudan, "m_kudanRoot", Part<Transform>(root, "KudanRoot").gameObject);
			var tracker = Part<Kudan.AR.KudanTracker>(root, "Tracker");
			Set(kudan, "m_kudanTracker", tracker);
			// The tracker and the controller share one camera, set on the tracker's public field
			// and copied into m_kudanCamera.
			tracker._renderingCamera = Part<Camera>(root, "KudanCamera");
			Set(kudan, "m_kudanCamera", tracker._renderingCamera);
			var cameraController = Part<GameCameraController>(root, "CameraController");
			var area = Part<Image>(root, "RotateArea");
			// The rotate area covers a 1080×1920 screen centred at (540, 960), so a click at the
			// centre falls inside it.
			area.transform.position = new Vector3(540, 960, 0);
			((RectTransform)area.transform).sizeDelta = new Vector2(1080, 1920);
			Set(cameraController, "m_rotateRect", area.transform);
			Set(kudan, "m_cameraController", cameraController);
			Set(kudan, "m_markerRoot", Part<Transform>(root, "Marker"));
			Set(kudan, "m_markerlessRoot", Part<Transform>(root, "Markerless"));
			Set(kudan, "m_backRenderer", Part<Transform>(root, "BackRenderer").gameObject);
			return kudan;
		}

		[Fact]
		public void ArSessionStartsOnKudanAfterTheCameraIsAllowedAndPlacesTheDogWhenThePhoneLooksDown()
		{
			bool asked = Profile.Instance.TutorialSettings.IsCameraPermissionAsked;
			// An undecided camera permission makes the loader ask before it starts AR.
			Profile.Instance.TutorialSettings.IsCameraPermissionAsked = false;
			PermissionChecker.Undecided.Add("Camera");
			var loader = Inactive<ARControllerLoader>();
			Set(loader, "m_kudanController", BuildKudanPrototype());
			Set(loader, "m_intermediateCamera", GameWorld.Build<Camera>("Intermediate").gameObject);
			GameObject game = Child("GameObjects");
			// The loader hides these scene objects while AR starts and shows them again
			// afterwards.
			Set(loader, "m_sceneObjects", new[] { game });
			KudanController kudan = null;
			try
			{
				loader.gameObject.SetActive(true);
				// Activating the loader hides the game objects at once.
				Assert.False(game.activeSelf);
				EngineHost.Frame();
				Assert.Equal(MessageBoardType.AcceptPermissionCamera, MessageBoardManager.Instance.CurrentMsgType);
				PressBoard();
				// Once the camera is allowed, AR starts and the game objects come back within two
				// frames.
				GameWorld.RunUntil(() => game.activeSelf, 2);
				kudan = UnityEngine.Object.FindObjectOfType<KudanController>();
				Assert.Same(kudan, MainManager.Instance.ARController);
				EngineHost.Frame(); // the loader destroys itself at the end of a frame: gone in the next
				Assert.True(loader == null);
				// The AR session runs in portrait.
				Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);

				var cameraController = (GameCameraController)kudan.CameraController;
				EngineHost.Frame();
				// Before any tap there is no tracking and nothing placed, but screen taps are
				// accepted.
				Assert.False(kudan.IsTrackingNow || (bool)Get(cameraController, "m_isTrackingObjectPlaced"));
				Assert.True(cameraController.IsScreenClickEnabled);

				// Phone held upright: the tap does not place the dog; looking down, it does.
				var tracker = (Kudan.AR.KudanTracker)Get(kudan, "m_kudanTracker");
				// Gravity is still the upright default (0, −1, 0), so the tap does not start
				// ArbiTrack.
				Call(cameraController, "OnScreenClicked", new Vector2(540, 960));
				EngineHost.Frame();
				Assert.False(tracker.ArbiTrackIsTracking() || kudan.IsTrackingNow);
				// Gravity along −z means the phone looks down; the next tap starts tracking and
				// the dog is placed within a frame.
				Input.gyro.gravity = new Vector3(0, 0, -1);
				Call(cameraController, "OnScreenClicked", new Vector2(540, 960));
				Assert.True(tracker.ArbiTrackIsTracking());
				GameWorld.RunUntil(() => (bool)Get(cameraController, "m_isTrackingObjectPlaced"), 1);
				Assert.True(kudan.IsTrackingNow);
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				// Puts gravity back to upright so later AR tests start with the phone held up.
				Input.gyro.gravity = new Vector3(0, -1, 0);
				PermissionChecker.Undecided.Clear();
				Profile.Instance.TutorialSettings.IsCameraPermissionAsked = asked;
				MessageBoardManager.Instance.TryCloseMessage();
				if (kudan != null)
					UnityEngine.Object.Destroy(kudan.gameObject);
				// Destroy takes effect at the end of a frame, so this frame completes the cleanup.
				EngineHost.Frame();
			}
		}

		[Fact]
		public void SwitchingBetweenArAndTheVirtualRoomSavesTheModeAndReloads()
		{
			TutorialSettings tutorial = Profile.Instance.TutorialSettings;
			bool seen = tutorial[TutorialStateType.T_22];
			var menu = Inactive<GameMenuUI>();
			Func<string> scene = () => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
			try
			{
				// The tests run in the AR room, so the first switch tries to leave it.
				Assert.Equal(SceneNames.ARRoom, LoadManager.CurrentScene);
				Call(menu, "OnSwitchARClicked");
				// Without a gyroscope the switch shows GyroNotPresent and the AR room mode stays
				// on.
				Assert.Equal(MessageBoardType.GyroNotPresent, MessageBoardManager.Instance.CurrentMsgType);
				PressBoard();
				Assert.True(Profile.Instance.AccountSettings.IsARRoom);

				SystemInfo.supportsGyroscope = true;
				Call(menu, "OnSwitchARClicked");
				// With a gyroscope the mode is saved as virtual room, tutorial T_22 is marked, and
				// the main game scene loads.
				Assert.False(Profile.Instance.AccountSettings.IsARRoom);
				Assert.True(tutorial[TutorialStateType.T_22]);
				GameWorld.RunUntil(() => scene() == SceneNames.MainGame.ToString(), 30);

				// Switching again saves AR mode and reloads the AR room.
				Call(menu, "OnSwitchARClicked");
				Assert.True(Profile.Instance.AccountSettings.IsARRoom);
				GameWorld.RunUntil(() => scene() == SceneNames.ARRoom.ToString(), 30);
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				// Restores no gyroscope, the tutorial flag and AR mode, and reloads the AR room
				// only if the test left it.
				SystemInfo.supportsGyroscope = false;
				tutorial[TutorialStateType.T_22] = seen;
				Profile.Instance.AccountSettings.IsARRoom = true;
				if (scene() != SceneNames.ARRoom.ToString())
				{
					LoadManager.Load(SceneNames.ARRoom);
					EngineHost.Frame();
				}
			}
		}

		[Fact]
		public void FakeArControllerPlacesAtOnceAndShowsOrHidesItsRoom()
		{
			var fake = Inactive<FakeKudanController>();
			GameObject cameraRoot = Child("CameraRoot"), room = Child("Room");
			Set(fake, "m_cameraRoot", cameraRoot);
			Set(fake, "m_roomRoot", room);
			fake.gameObject.SetActive(true);
			int placed = 0;
			// Counts placements: the fake places the object as soon as tracking starts.
			fake.EventTrackingObjectPlaced += () => placed++;
			Assert.Same(fake, MainManager.Instance.ARController);
			fake.StartTracking();
			// Turning AR off stops tracking and hides both the camera root and the room.
			fake.IsAREnabled = false;
			Assert.Equal(1, placed);
			Assert.False(fake.IsTrackingNow || cameraRoot.activeSelf || room.activeSelf);
			UnityEngine.Object.Destroy(fake.gameObject);
			// The destroy completes at the end of the frame, after which the main manager no
			// longer holds the fake.
			EngineHost.Frame();
			Assert.Null(MainManager.Instance.ARController);
		}

		// ---------------------------------------------------------------- Cloud save

		static SettingsPanel BuildSyncPanel()
		{
			var panel = Inactive<SettingsPanel>();
			Set(panel, "m_waitView", Inactive<WaitView>());
			// Five plain panels stand in for the settings sections; SetSyncPanel then shows the
			// sync one.
			Set(panel, "m_panels", Enumerable.Range(0, 5).Select(i => Child("Panel" + i)).ToArray());
			Set(panel, "panelAnimator", UI<Animator>());
			Set(panel, "MapCanvas", UI<CanvasGroup>());
			panel.SetSyncPanel();
			return panel;
		}

		[Fact]
		public void ProfileBacksUpToTheCloudAndRestoresOnAnotherInstall()
		{
			AccountInfo account = MainManager.Instance.AccountInfo;
			int coins = account.TamabuksCount;
			string device = SystemInfo.deviceUniqueIdentifier;
			SceneNames main = LoadManager.MainSceneName;
			// The test Application exposes a settable persistentDataPath, so the data folder can
			// be swapped by reflection.
			var dataFolder = typeof(Application).GetProperty(nameof(Application.persistentDataPath));
			string data = Application.persistentDataPath, fresh = data + "-another-install";
			try
			{
				SettingsPanel panel = BuildSyncPanel();
				// Backing up asks for confirmation first; the wait view hides when the upload
				// ends.
				Call(panel, "OnSyncToCloudButtonClicked");
				Assert.Equal(MessageBoardType.CloudConfirmSyncTo, MessageBoardManager.Instance.CurrentMsgType);
				PressBoard();
				GameWorld.RunUntil(() => !((WaitView)Get(panel, "m_waitView")).gameObject.activeSelf, 1);

				// Another install: another device and data folder, other progress.
				SystemInfo.deviceUniqueIdentifier = "another-device";
				dataFolder.SetValue(null, fresh);
				account.AddCoins(40, CoinSourceType.DailyReward);
				panel = BuildSyncPanel();
				// Restoring asks for confirmation, downloads, then asks again with the save's date
				// before applying.
				Call(panel, "OnSyncFromCloudButtonClicked");
				Assert.Equal(MessageBoardType.CloudConfirmSyncFrom, MessageBoardManager.Instance.CurrentMsgType);
				PressBoard();
				GameWorld.RunUntil(() => MessageBoardManager.Instance.CurrentMsgType == MessageBoardType.CloudConfirmApply, 1);
				// The apply board names when the backup was saved, so its text ends with the
				// current year.
				Assert.Matches(@"^Restore the progress saved on .*" + DateTime.Now.Year, BoardText());
				PressBoard();
				// Applying reloads through the loader scene, and the coins are back to the
				// backed-up count, without the extra 40.
				GameWorld.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == SceneNames.SceneLoader.ToString(), 1);
				Assert.Equal(coins, account.TamabuksCount);
				GameWorld.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == main.ToString(), 30);
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				SystemInfo.deviceUniqueIdentifier = device;
				dataFolder.SetValue(null, data);
				// Directory.Exists returns false for null, so an unset variable is skipped.
				foreach (string folder in new[] { fresh, Environment.GetEnvironmentVariable("PLAY_GAMES_SAVED_GAMES") }) // the saved games' folder of this run
					if (System.IO.Directory.Exists(folder))
						System.IO.Directory.Delete(folder, true);
				MessageBoardManager.Instance.TryCloseMessage();
			}
		}
	}
}
