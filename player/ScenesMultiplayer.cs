using QuizMaker.Auth;
using QuizMaker.InGame;
using QuizMaker.MenuScene;
using QuizMaker.ProfileInit;
using QuizMaker.Sound;
using UnityEngine;
using UnityEngine.UI;
using static QuizMaker.Player.Builder;

namespace QuizMaker.Player
{
	public static partial class Scenes
	{
		/// <summary>
		/// Both forms side by side under the forms' animator (IsVisiable shows them, ToRight
		/// slides to sign-up); each form's own animator plays the "Error" shake.
		/// </summary>
		private static void auth()
		{
			Transform canvas = Canvas("Canvas");
			GameObject ui = Node("Auth", canvas);
			GameObject forms = Node("Forms", ui.transform);
			GameObject signIn = Node("SignIn", forms.transform);
			GameObject signUp = Node("SignUp", forms.transform);
			AuthUI view = Add<AuthUI>(ui, "cnvGroup", Add<CanvasGroup>(ui), "formsAnimator", Add<Animator>(forms),
				"signIn_username", Input("Username", signIn.transform), "signIn_password", Input("Password", signIn.transform), "signInError", Add<Animator>(signIn),
				"signUp_username", Input("Username", signUp.transform), "signUp_password", Input("Password", signUp.transform), "signUpError", Add<Animator>(signUp));
			Button("SignIn", signIn.transform, "Sign in", view.OnClickSignIn);
			Button("ToSignUp", signIn.transform, "Sign up", view.OnClickToSignUpPanel);
			Button("SignUp", signUp.transform, "Sign up", view.OnClickSignUp);
			Button("ToSignIn", signUp.transform, "Back", view.OnClickToSignInPanel);
			Button("Facebook", ui.transform, "Facebook", view.OnClickFacebookConnect);
			Set(view, "trobber", Trobber(ui.transform, false));
			Add<AuthState>(Node("AuthState", null));
		}

		/// <summary>
		/// The topic grid, whose items turn green when chosen, and Apply.
		/// </summary>
		private static void initializeProfile()
		{
			Transform canvas = Canvas("Canvas");
			ProfileInitState state = Add<ProfileInitState>(Node("ProfileInitState", null));
			GameObject panel = Node("ProfileInit", canvas);
			Text title = Label("Title", panel.transform);
			GameObject topics = Node("Topics", panel.transform);
			Add<GridLayoutGroup>(topics);
			Add<GridSizeSetter>(topics, "spacingValue", 50f, "colsNumber", 3f);
			GameObject item = Node("TopicItem", topics.transform, false);
			Add<Image>(item);
			Add<Button>(item);
			Add<OnClickSound>(item);
			TopicListItemProfileInit template = Add<TopicListItemProfileInit>(item, "title", Label("Title", item.transform), "image", Picture("Image", item.transform),
				"activeColor", Color.green, "unactiveColor", Color.white);
			ProfileInitUI view = Add<ProfileInitUI>(panel, "mainGroup", Add<CanvasGroup>(panel), "controller", state, "title", title);
			Set(view, "applyButton", Button("Apply", panel.transform, "Apply", view.OnClickApply));
			Set(state, "view", view);
			Set(state, "list", Add<TopicsListInitializer>(topics, "template", template));
		}

		private static void menuMultiplayerMode()
		{
			Transform canvas = Canvas("Canvas");
			MenuUI view = menu(canvas, out Transform popups, out Transform menuPanel);
			GameObject user = Node("UserPanel", menuPanel);
			UserPanelController userPanel = Add<UserPanelController>(user, "username", Label("Username", user.transform), "pic", Picture("Avatar", user.transform),
				"level", Label("Level", user.transform), "score", Label("Score", user.transform));
			Add<MenuState>(Node("MenuState", null), "userPanel", userPanel, "view", view);
			topicList(menuPanel, topicPopupMultiplayer(popups));
			FindGamePopup findGame = Popup<FindGamePopup>("FindGamePopup", popups, 2);
			Label("Text", findGame.transform, "Looking for an opponent");
			Set(findGame, "trobber", Trobber(findGame.transform, false));
			Button("Stop", findGame.transform, "Stop", findGame.onClickStop);
			settingsPopup(popups, true);
		}

		/// <summary>
		/// The topic popup with the topic's numbers and Follow above, and the leaderboard below;
		/// contentAnimator moves between them.
		/// </summary>
		private static TopicPopup_MM topicPopupMultiplayer(Transform parent)
		{
			TopicPopup_MM popup = topicPopup<TopicPopup_MM>(parent);
			GameObject content = Node("Content", popup.transform);
			Set(popup, "contentAnimator", Add<Animator>(content));
			Set(popup, "followersCount", Label("Followers", content.transform));
			Set(popup, "questionsCount", Label("Questions", content.transform));
			Set(popup, "yourPlace", Label("Place", content.transform));
			Set(popup, "followButtonTitle", Label("Text", Button("Follow", content.transform, null, popup.OnClickFollow).transform));
			Button("Leaderboard", content.transform, "Leaderboard", popup.OnClickLeaderboard);
			GameObject board = Node("Board", content.transform);
			Button("Back", board.transform, "Back", popup.OnClickGoBackToDefault);
			LeaderboardItem[] rows = new LeaderboardItem[5];
			for (int i = 0; i < rows.Length; i++)
			{
				GameObject row = Node("Row" + (i + 1), board.transform);
				rows[i] = Add<LeaderboardItem>(row, "place", Label("Place", row.transform), "username", Label("Username", row.transform), "score", Label("Score", row.transform));
			}
			Set(popup, "leaderboardItems", rows);
			Set(popup, "emptyLeaderboardMessage", Add<Text>(Node("Empty", board.transform, false), "text", "Nobody has scored yet").gameObject);
			return popup;
		}

		private static void connectionFailed()
		{
			Transform canvas = Canvas("Canvas");
			GameObject panel = Node("ConnectionFailed", canvas);
			Label("Message", panel.transform, "Could not connect to the server");
			Button("Retry", panel.transform, "Retry", Add<FailedToConnectState>(Node("FailedToConnectState", null)).OnClickRetry);
		}

		private static void inGameMultiplayerMode()
		{
			Transform canvas = Canvas("Canvas");
			GameObject ui = Node("InGameUI", canvas);
			GameObject intro = Node("Intro", ui.transform);
			Animator animator = Add<Animator>(intro);
			animator.AddClip("Show", true, 2f, "Event_onIntroFinished");
			animator.AddClip("Hide", true, 0.3f, "Event_onHided");
			Panel_Intro_MM introPanel = Add<Panel_Intro_MM>(intro, "player1Name", Label("Player1Name", intro.transform), "player2Name", Label("Player2Name", intro.transform),
				"topicName", Label("Topic", intro.transform), "topicImage", Picture("TopicImage", intro.transform), "trobber", Trobber(intro.transform, false));

			GameObject process = Node("GameProcess", ui.transform);
			Panel_GameProcess_MM processPanel = Add<Panel_GameProcess_MM>(process, "player1Name", Label("Player1Name", process.transform), "player1Score", Label("Player1Score", process.transform),
				"player2Name", Label("Player2Name", process.transform), "player2Score", Label("Player2Score", process.transform));
			QuestionManager_MM question = question<QuestionManager_MM>(process.transform);
			Set(question, "starObject1", Add<CanvasGroup>(Picture("Star1", question.transform, false).gameObject));
			Set(question, "starObject2", Add<CanvasGroup>(Picture("Star2", question.transform, false).gameObject));
			Set(question, "starTarget1", process.transform.FindChild("Player1Score"));
			Set(question, "starTarget2", process.transform.FindChild("Player2Score"));
			Set(processPanel, "questionTemplate", question);

			GameObject result = Node("Result", ui.transform);
			Panel_GameResult_MM resultPanel = Add<Panel_GameResult_MM>(result,
				"player1Name", Label("Player1Name", result.transform), "player1Score", Label("Player1Score", result.transform), "player1Level", Label("Player1Level", result.transform),
				"player2Name", Label("Player2Name", result.transform), "player2Score", Label("Player2Score", result.transform), "player2Level", Label("Player2Level", result.transform),
				"GameStatusWin", Label("Win", result.transform, "You win").gameObject, "GameStatusLose", Label("Lose", result.transform, "You lose").gameObject,
				"GameStatusDraw", Label("Draw", result.transform, "Draw").gameObject);
			Button("Continue", result.transform, "Continue", resultPanel.OnClickContinue);

			Add<InGameUI_MM>(ui, "gameResultPanel", resultPanel, "gameProcessPanel", processPanel, "introPanel", introPanel);
			Add<InGameState_MM>(Node("InGameState", null));
		}
	}
}
