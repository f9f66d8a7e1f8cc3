// Stands in for the Play Games plug-in's platform: it becomes Social.Active, signing in always
// succeeds, and reported scores are kept per board in ReportedScores.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        public static readonly Dictionary<string, List<long>> ReportedScores = new Dictionary<string, List<long>>();

        private static PlayGamesPlatform instance;

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PlayGamesPlatform();
                }
                return instance;
            }
        }

        private readonly LocalUser local_user = new LocalUser();
        private readonly ISavedGameClient saved_game = new SavedGameFiles();

        // A new instance starts signed out.
        public static void InitializeInstance(PlayGamesClientConfiguration config)
        {
            // The configuration is ignored here, while the plug-in builds its client from it.
            instance = new PlayGamesPlatform();
        }

        public static void Activate()
        {
            Social.Active = Instance;
        }

        public ISavedGameClient SavedGame
        {
            get { return saved_game; }
        }

        public ILocalUser localUser
        {
            get { return local_user; }
        }

        public void Authenticate(ILocalUser user, Action<bool> callback)
        {
            user.Authenticate(callback);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!ReportedScores.ContainsKey(board))
            {
                ReportedScores[board] = new List<long>();
            }
            ReportedScores[board].Add(score);
            Debug.Log("Play Games: score " + score + " reported to " + board);
            callback(true);
        }
    }

    internal class LocalUser : ILocalUser
    {
        public bool authenticated { get; private set; }

        /// <summary>
        /// The name and id are fixed here for every player, while the plug-in's local user gives
        /// the signed-in player's own.
        /// </summary>
        public string userName
        {
            get { return "Player"; }
        }

        public string id
        {
            get { return "0"; }
        }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            callback(true);
        }
    }
}
