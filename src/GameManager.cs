/*
 * Starts a matchmaking request for a topic and keeps the game when the server reports "ready". It
 * copies the loaded topic sprite onto that game, then passes the raw reply to the caller.
 */
using System;
using QuizMaker.Server;
using UnityEngine;

namespace QuizMaker
{
	public class GameManager : MonoBehaviour
	{
		public GameInfo currentGame{ get; private set;}
		private Action<bool, FindGameResponse> onFoundGameCallback;
	
        public void FindGame(Topic topic, Action<bool, FindGameResponse> callback)
		{
			// Only one callback is kept, so a second FindGame before the reply replaces the first.
			onFoundGameCallback = callback;
			ServerAPI.findGame(ProfileManager.authManager.Token, topic.id, findGameCallback);
		}
		
		private void findGameCallback(bool success, FindGameResponse res)
		{
			if(success && res.status == "ready")
			{
				currentGame = res.game;
				setTopicSprite();
				
			}
			if(onFoundGameCallback != null)
				onFoundGameCallback(success, res);
		}	
		
		private void setTopicSprite()
		{
			if(currentGame != null)
			{
				Topic t = DataManager.GetTopicByID(currentGame.topic.id);
				if(t != null)
					currentGame.topic.Sprite = t.Sprite;
			}
		}
	}
}
