// Stand-in for the Google Play Games plugin (namespaces GooglePlayGames, GooglePlayGames.BasicApi,
// GooglePlayGames.BasicApi.SavedGame). Sign-in, scores and achievements go through UnityEngine.Social,
// whose stand-in signs the local player in. Saved games are real files: each saved game is
// <Application.persistentDataPath>/SavedGames/<name>.bin, written by CommitUpdate and read back by
// ReadBinaryData. They need the signed-in player and a configuration with EnableSavedGames.
// Callbacks are answered at once.
using System;
using System.IO;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        static PlayGamesPlatform instance;
        static PlayGamesClientConfiguration configuration;

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get { return instance ?? (instance = new PlayGamesPlatform()); }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration config)
        {
            configuration = config;
        }

        /// <summary>Makes Play Games the social platform; here UnityEngine.Social already is it.</summary>
        public static PlayGamesPlatform Activate()
        {
            Log("PlayGamesPlatform activated");
            return Instance;
        }

        readonly SavedGameClient savedGame = new SavedGameClient();

        PlayGamesPlatform() { }

        public ISavedGameClient SavedGame { get { return savedGame; } }

        internal static bool SavedGamesEnabled { get { return configuration != null && configuration.SavedGamesEnabled; } }

        internal static void Log(string message)
        {
            if (DebugLogEnabled) UnityEngine.Debug.Log(message);
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        internal bool SavedGamesEnabled { get; }

        PlayGamesClientConfiguration(bool savedGamesEnabled) { SavedGamesEnabled = savedGamesEnabled; }

        public class Builder
        {
            bool savedGames;

            public Builder EnableSavedGames()
            {
                savedGames = true;
                return this;
            }

            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(savedGames); }
        }
    }

    public enum DataSource
    {
        ReadCacheOrNetwork
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum ConflictResolutionStrategy
    {
        UseOriginal
    }

    public enum SavedGameRequestStatus
    {
        Success,
        AuthenticationError,
        BadInputError
    }

    /// <summary>
    /// Exposes nothing here, whereas the plugin's interface gives Filename, Description,
    /// TotalTimePlayed and more, so callers cannot read those through it.
    /// </summary>
    public interface ISavedGameMetadata
    {
    }

    public class SavedGameMetadataUpdate
    {
        internal TimeSpan? PlayedTime { get; }
        internal string Description { get; }

        SavedGameMetadataUpdate(TimeSpan? playedTime, string description)
        {
            PlayedTime = playedTime;
            Description = description;
        }

        public class Builder
        {
            TimeSpan? playedTime;
            string description;

            public Builder WithUpdatedPlayedTime(TimeSpan newPlayedTime)
            {
                playedTime = newPlayedTime;
                return this;
            }

            public Builder WithUpdatedDescription(string newDescription)
            {
                description = newDescription;
                return this;
            }

            public SavedGameMetadataUpdate Build() { return new SavedGameMetadataUpdate(playedTime, description); }
        }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source,
            ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
    }

    /// <summary>One opened saved game: its file, and what its last commit said of it.</summary>
    class SavedGameMetadata : ISavedGameMetadata
    {
        internal string Filename { get; }
        internal string Path { get; }
        internal string Description { get; set; }
        internal TimeSpan TotalTimePlayed { get; set; }

        internal SavedGameMetadata(string filename, string path)
        {
            Filename = filename;
            Path = path;
        }
    }

    class SavedGameClient : ISavedGameClient
    {
        static string Folder
        {
            get { return System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, "SavedGames"); }
        }

        /// <summary>Why a request cannot be served, or null when it can.</summary>
        static SavedGameRequestStatus? Refusal()
        {
            if (!UnityEngine.Social.localUser.authenticated) return SavedGameRequestStatus.AuthenticationError;
            if (!PlayGamesPlatform.SavedGamesEnabled) return SavedGameRequestStatus.BadInputError;
            return null;
        }

        public void OpenWithAutomaticConflictResolution(string filename, DataSource source,
            ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            // Every outcome is handed to the callback before this method returns, whereas the Play
            // Games plugin delivers its callbacks later, on Unity's main thread.
            var refusal = Refusal();
            if (refusal == null && (string.IsNullOrEmpty(filename) || filename.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0))
                refusal = SavedGameRequestStatus.BadInputError;
            if (refusal != null)
            {
                callback(refusal.Value, null);
                return;
            }
            // One device writes here, so there is never a conflict to resolve.
            PlayGamesPlatform.Log("Saved game opened: " + filename);
            // Unlike the plugin, opening reads nothing back: each call returns fresh metadata with
            // no description and zero play time, even for a saved game that was committed before.
            callback(SavedGameRequestStatus.Success, new SavedGameMetadata(filename, System.IO.Path.Combine(Folder, filename + ".bin")));
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            var game = metadata as SavedGameMetadata;
            var refusal = Refusal() ?? (game == null ? SavedGameRequestStatus.BadInputError : (SavedGameRequestStatus?)null);
            if (refusal != null)
            {
                completedCallback(refusal.Value, null);
                return;
            }
            // A saved game never committed is new and empty.
            byte[] data = File.Exists(game.Path) ? File.ReadAllBytes(game.Path) : new byte[0];
            PlayGamesPlatform.Log("Saved game read: " + game.Filename + " (" + data.Length + " bytes)");
            completedCallback(SavedGameRequestStatus.Success, data);
        }

        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            var game = metadata as SavedGameMetadata;
            var refusal = Refusal() ?? (game == null || updateForMetadata == null || updatedBinaryData == null
                ? SavedGameRequestStatus.BadInputError : (SavedGameRequestStatus?)null);
            if (refusal != null)
            {
                callback(refusal.Value, null);
                return;
            }
            Directory.CreateDirectory(Folder);
            File.WriteAllBytes(game.Path, updatedBinaryData);
            var committed = new SavedGameMetadata(game.Filename, game.Path)
            {
                Description = updateForMetadata.Description ?? game.Description,
                TotalTimePlayed = updateForMetadata.PlayedTime ?? game.TotalTimePlayed,
            };
            PlayGamesPlatform.Log("Saved game written: " + game.Filename + " (" + updatedBinaryData.Length + " bytes)");
            callback(SavedGameRequestStatus.Success, committed);
        }
    }
}
