// Stand-in for Google Play Games saved games (GooglePlayGames.BasicApi.SavedGame): saved games kept by file name in
// the platform's small store file; every request calls back at once.
using System;

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus
    {
        Success,
        AuthenticationError
    }

    public enum ConflictResolutionStrategy
    {
        UseLongestPlaytime
    }

    /// <summary>
    /// In this stub the metadata exposes only TotalTimePlayed, while the library's metadata also
    /// has members such as Filename, Description and IsOpen.
    /// </summary>
    public interface ISavedGameMetadata
    {
        TimeSpan TotalTimePlayed { get; }
    }

    public class SavedGameMetadataUpdate
    {
        public TimeSpan? UpdatedPlayedTime { get; private set; }

        public class Builder
        {
            readonly SavedGameMetadataUpdate _update = new SavedGameMetadataUpdate();

            public Builder WithUpdatedPlayedTime(TimeSpan playedTime)
            {
                _update.UpdatedPlayedTime = playedTime;
                return this;
            }

            // Nothing reads a saved game's description back, so it is not kept.
            public Builder WithUpdatedDescription(string description)
            {
                return this;
            }

            public SavedGameMetadataUpdate Build()
            {
                return _update;
            }
        }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
    }

    // One saved game as the store keeps it (also its metadata).
    internal class StoredGame : ISavedGameMetadata
    {
        public string Filename { get; set; }
        public double PlayedMinutes { get; set; }
        public byte[] Data { get; set; } = new byte[0];

        TimeSpan ISavedGameMetadata.TotalTimePlayed
        {
            get { return TimeSpan.FromMinutes(PlayedMinutes); }
        }
    }

    // Opening a file that does not exist yet creates it empty, as the service does; a signed-out player gets
    // AuthenticationError.
    class SavedGameClient : ISavedGameClient
    {
        readonly PlayGamesPlatform _platform;

        internal SavedGameClient(PlayGamesPlatform platform)
        {
            _platform = platform;
        }

        /// <summary>
        /// The source and resolutionStrategy arguments are ignored here, because there is only one
        /// local copy and so nothing to choose between; the service uses them to decide where to
        /// read from and which conflicting copy to keep.
        /// </summary>
        public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            if (!_platform.localUser.authenticated)
            {
                callback(SavedGameRequestStatus.AuthenticationError, null);
                return;
            }
            var games = _platform.Store.Games;
            if (!games.TryGetValue(filename, out StoredGame game))
            {
                games[filename] = game = new StoredGame { Filename = filename };
                _platform.SaveStore();
            }
            callback(SavedGameRequestStatus.Success, game);
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            if (!_platform.localUser.authenticated)
            {
                completedCallback(SavedGameRequestStatus.AuthenticationError, null);
                return;
            }
            completedCallback(SavedGameRequestStatus.Success, (byte[])((StoredGame)metadata).Data.Clone());
        }

        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            if (!_platform.localUser.authenticated)
            {
                callback(SavedGameRequestStatus.AuthenticationError, null);
                return;
            }
            var game = (StoredGame)metadata;
            game.Data = (byte[])updatedBinaryData.Clone();
            if (updateForMetadata.UpdatedPlayedTime.HasValue)
            {
                game.PlayedMinutes = updateForMetadata.UpdatedPlayedTime.Value.TotalMinutes;
            }
            _platform.Store.Games[game.Filename] = game;
            _platform.SaveStore();
            callback(SavedGameRequestStatus.Success, game);
        }
    }
}
