/*
 * Holds app-wide settings in a ScriptableObject asset that is loaded from Resources on first use
 * and cached in a static field, so every caller of Instance shares one object. The setters change
 * that in-memory asset, while the count of games since the last ad lives in PlayerPrefs and so
 * survives restarts.
 */
using System;
using UnityEngine;

namespace QuizMaker
{
    [CreateAssetMenu(fileName="ApplicationCfg", menuName="Settings/Application config")]
    public class AppConfig : ScriptableObject
    {
        [Header("Game settings")]
        public GameMode gameMode;

        [Header("Server settings")]
        public string serverIP;
        public string serverPort;

        [Header("Advertising settings")]
        public bool showAdAfterGame;
        public string androidGameId;
        public string iOSGameId;

        [Header("Single mode settings")]
        public int questionsInAGame;

        private static AppConfig _instance = null;
        public static AppConfig Instance
        {
            get
            {
                // If no asset exists at this path, Load returns null, nothing is cached, and the
                // next access tries again.
                if (_instance == null)
                {
                    _instance = Resources.Load<AppConfig>("Settings/ApplicationCfg");
                }

                return _instance;
            }
        }

        public string serverUrl
        {
            get
            {
                return "http://" + serverIP + ":" + serverPort + "/";
            }
        }

        public void SetServerIP(string ip)
        {
            serverIP = ip;
        }

        public void SetServerPort(string port)
        {
            serverPort = port;
        }

        public void SetQuestionsNumberInAGame(int number)
        {
            questionsInAGame = number;
        }

        public int showAdEachNGames = 3;

        public int gamesAfterLastAd
        {
            get
            {
                // Returns 0 until the key is first written.
                return PlayerPrefs.GetInt("GamesAfterLastAd", 0);
            }
            set
            {
                PlayerPrefs.SetInt("GamesAfterLastAd", value);
            }
        }
    }
}
