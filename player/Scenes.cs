using QuizMaker.AppStateMachine;
using QuizMaker.Auth;
using QuizMaker.InGame;
using QuizMaker.MenuScene;
using QuizMaker.Server;
using QuizMaker.Sound;
using UnityEngine;
using UnityEngine.UI;
using static QuizMaker.Player.Builder;

namespace QuizMaker.Player
{
	/// <summary>
	/// Builds each scene named by State from the project's own components, wired as its scene
	/// file would be, with placeholder clips and blank art.
	/// </summary>
	public static partial class Scenes
	{
		public static void Build(string scene)
		{
			switch (scene)
			{
				case "_LoadGeneralData": loadGeneralData(); break;
				case "MenuSingleMode": menuSingleMode(); break;
				case "InGameSingleMode": inGameSingleMode(); break;
				case "Auth": auth(); break;
				case "InitializeProfile": initializeProfile(); break;
				case "MenuMultiplayerMode": menuMultiplayerMode(); break;
				case "InGameMultiplayerMode": inGameMultiplayerMode(); break;
				case "ConnectionFailed": connectionFailed(); break;
				default: Debug.LogError("no scene named " + scene); break;
			}
		}

		/// <summary>
		/// The kept managers; copies made when this scene loads again destroy themselves.
		/// </summary>
		private static void loadGeneralData()
		{
			Add<StateMachine>(Node("StateMachine", null));
			Add<ServerAPI>(Node("ServerAPI", null));
			GameObject profile = Node("ProfileManager", null);
			Add<AuthManager>(profile);
			Add<GameManager>(profile);
			Add<ProfileManager>(profile);
			GameObject data = Node("DataManager", null);
			Add<LocalDataLoader>(data);
			Add<RemoteDataLoader>(data);
			Add<DataManager>(data, "trobber", Trobber(data.transform, false));
			SoundSettings settings = ScriptableObject.CreateInstance<SoundSettings>();
			Set(settings, "clicks", new[] { clip("click1", 0.2f), clip("click2", 0.2f) });
			Set(settings, "fadeIn", clip("fadeIn", 0.3f));
			Set(settings, "fadeOut", clip("fadeOut", 0.3f));
			Set(settings, "scroll", clip("scroll", 0.1f));
			Add<SoundManager>(Node("SoundManager", null), "settings", settings);
			Add<AdManager>(Node("AdManager", null));
		}

		private static AudioClip clip(string name, float seconds)
		{
			return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
		}

		private static void menuSingleMode()
		{
			Transform canvas = Canvas("Canvas");
			MenuUI view = menu(canvas, out Transform popups, out Transform menuPanel);
			Add<MenuState_SingleMode>(Node("MenuState", null), "view", view);
			TopicPopup topicPopup = topicPopup<TopicPopup>(popups);
			topicList(menuPanel, topicPopup);
			settingsPopup(popups, false);
		}

		/// <summary>
		/// The menu's panel (faded in by MenuUI) with its links, and the overlay that popups sit
		/// beside.
		/// </summary>
		private static MenuUI menu(Transform canvas, out Transform popups, out Transform panel)
		{
			GameObject menuPanel = Node("Menu", canvas);
			MenuUI view = Add<MenuUI>(menuPanel, "mainGroup", Add<CanvasGroup>(menuPanel));
			Label("Title", menuPanel.transform, "Choose a topic");
			ShareAndRate links = Add<ShareAndRate>(menuPanel);
			Button("Share", menuPanel.transform, "Share", links.OnAndroidTextSharingClick);
			Button("RateUs", menuPanel.transform, "Rate us", links.RateUs);
			Button("Quit", menuPanel.transform, "Quit", Add<QuitApplication>(menuPanel).quit);
			Overlay(canvas);
			popups = canvas;
			panel = menuPanel.transform;
			return view;
		}

		private static void topicList(Transform parent, TopicPopup topicPopup)
		{
			GameObject topics = Anchor(Node("Topics", parent), 0f, 0.35f, 1f, 0.65f);
			GameObject content = Node("Content", topics.transform);
			Add<ScrollRect>(topics, "content", (RectTransform)content.transform, "vertical", false);
			Add<OnScrollSound>(topics);
			Add<HorizontalLayoutGroup>(content);
			Add<HorizontalLayoutSizeSetter>(content, "spacingValue", 30f);
			GameObject item = Node("TopicItem", content.transform, false);
			Add<Image>(item);
			Add<Button>(item);
			Add<OnClickSound>(item);
			Add<LayoutElement>(item);
			TopicListItemMain main = Add<TopicListItemMain>(item, "title", Label("Title", item.transform), "image", Picture("Image", item.transform), "topicPopup", topicPopup);
			Add<TopicsListInitializer>(content, "template", main);
		}

		private static T topicPopup<T>(Transform parent) where T : TopicPopup
		{
			T popup = Popup<T>("TopicPopup", parent, 1);
			Set(popup, "title", Label("Title", popup.transform));
			Set(popup, "image", Picture("Image", popup.transform));
			Button("Play", popup.transform, "Play", popup.OnClickPlay);
			Button("Close", popup.transform, "Close", popup.HidePopup);
			return popup;
		}

		private static SettingsPopup settingsPopup(Transform parent, bool signOut)
		{
			SettingsPopup popup = Popup<SettingsPopup>("SettingsPopup", parent, 1);
			GameObject sound = Node("SoundOff", popup.transform);
			Label("Text", sound.transform, "Sound off");
			Set(popup, "soundToggle", Add<Toggle>(sound));
			if (signOut)
				Button("SignOut", popup.transform, "Sign out", popup.OnClickSignOut);
			Button("Close", popup.transform, "Close", popup.HidePopup);
			Button("Settings", parent.FindChild("Menu"), "Settings", popup.ShowPopup);
			return popup;
		}

		private static void inGameSingleMode()
		{
			Transform canvas = Canvas("Canvas");
			GameObject ui = Node("InGameUI", canvas);
			GameObject loading = Node("Loading", ui.transform);
			Label("Text", loading.transform, "Loading");
			Panel_Loading_SM loadingPanel = Add<Panel_Loading_SM>(loading, "trobber", Trobber(loading.transform, true));
			GameObject process = Node("GameProcess", ui.transform);
			Panel_GameProcess_SM processPanel = Add<Panel_GameProcess_SM>(process, "questionTemplate", question<QuestionManager_SM>(process.transform));
			GameObject result = Node("Result", ui.transform);
			Label("Title", result.transform, "Right answers");
			Panel_GameResult_SM resultPanel = Add<Panel_GameResult_SM>(result, "player1Score", Label("Score", result.transform));
			Button("Continue", result.transform, "Continue", resultPanel.OnClickContinue);
			Add<InGameUI_SM>(ui, "gameResultPanel", resultPanel, "gameProcessPanel", processPanel, "loadingPanel", loadingPanel);
			Add<InGameState_SM>(Node("InGameState", null));
		}

		/// <summary>
		/// The inactive question template: titles, image, timer and four answers; its clip hides
		/// it after the "hide" trigger.
		/// </summary>
		private static T question<T>(Transform parent) where T : GeneralQuestionManager
		{
			GameObject go = Node("Question", Node("Questions", parent).transform, false);
			Add<Animator>(go).AddClip("hide", true, 0.3f, "Event_onHided");
			Text bigTitle = Label("Text", Node("BigTitle", go.transform).transform);
			Text smallTitle = Label("Text", Node("SmallTitle", go.transform).transform);
			GameObject imageContainer = Node("ImageContainer", go.transform);
			Image questionImage = Picture("Image", imageContainer.transform);
			GameObject timer = Node("Timer", go.transform);
			Image bar = Picture("Bar", timer.transform);
			Gradient gradient = new Gradient { colorKeys = new[] { new GradientColorKey(Color.green, 0f), new GradientColorKey(Color.red, 1f) } };
			TimeProgress timeProgress = Add<TimeProgress>(timer, "mainTransform", (RectTransform)bar.transform, "mainImage", bar, "color", gradient);
			GameObject answersNode = Node("Answers", go.transform);
			AnswerManager[] answers = new AnswerManager[4];
			for (int i = 0; i < answers.Length; i++)
			{
				Button button = Button("Answer" + (i + 1), answersNode.transform, null);
				Add<CanvasGroup>(button.gameObject);
				answers[i] = Add<AnswerManager>(button.gameObject, "answerText", Label("Text", button.transform), "answerImage", Picture("Image", button.transform),
					"markerLeft", Picture("MarkerMe", button.transform), "markerRight", Picture("MarkerOpponent", button.transform));
			}
			T manager = Add<T>(go, "answers", answers, "smallTitle", smallTitle, "bigTitle", bigTitle, "questionImage", questionImage,
				"questionImageContainer", imageContainer, "timeProgress", timeProgress);
			if (manager is QuestionManager_SM)
				Set(manager, "stars", Add<ParticleSystem>(Node("Stars", go.transform)));
			return manager;
		}
	}
}
