// Stands in for the Play Games plug-in's saved games: each saved game is a file in
// Path.Combine(Application.persistentDataPath, "savedgames"), and every callback runs at once.
using System;
using System.IO;
using UnityEngine;

namespace GooglePlayGames.BasicApi.SavedGame
{
    // 0, the default, means no request has succeeded yet.
    public enum SavedGameRequestStatus
    {
        /// <summary>
        /// The plug-in also defines negative failure statuses, but none exists here, so each
        /// request reports Success.
        /// </summary>
        Success = 1
    }

    public enum SelectUIStatus
    {
        SavedGameSelected = 1
    }

    public enum ConflictResolutionStrategy
    {
        UseLongestPlaytime
    }

    public interface ISavedGameMetadata
    {
        string Filename { get; }
        string Description { get; }
        TimeSpan TotalTimePlayed { get; }
    }

    public class SavedGameMetadataUpdate
    {
        public string UpdatedDescription { get; private set; }

        public class Builder
        {
            private string description;

            // The stand-in keeps no played time: every saved game reports zero.
            public Builder WithUpdatedPlayedTime(TimeSpan played_time)
            {
                return this;
            }

            public Builder WithUpdatedDescription(string description)
            {
                this.description = description;
                return this;
            }

            public SavedGameMetadataUpdate Build()
            {
                return new SavedGameMetadataUpdate { UpdatedDescription = description };
            }
        }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void Delete(ISavedGameMetadata metadata);
        void ShowSelectSavedGameUI(string uiTitle, uint maxDisplayedSavedGames, bool showCreateSaveUI, bool showDeleteSaveUI, Action<SelectUIStatus, ISavedGameMetadata> callback);
    }

    internal class SavedGameFiles : ISavedGameClient
    {
        private class Metadata : ISavedGameMetadata
        {
            public string Filename { get; set; }
            public string Description { get; set; }
            public TimeSpan TotalTimePlayed { get; set; }
        }

        private static string PathOf(string filename)
        {
            return Path.Combine(Application.persistentDataPath, "savedgames", filename);
        }

        /// <summary>
        /// The data source and conflict strategy are ignored here, and the description always comes
        /// back empty, even after a commit has set one. The plug-in opens the stored game with its
        /// saved description.
        /// </summary>
        public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            string path = PathOf(filename);
            if (!File.Exists(path))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, new byte[0]);
            }
            callback(SavedGameRequestStatus.Success, new Metadata { Filename = filename, Description = "" });
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            completedCallback(SavedGameRequestStatus.Success, File.ReadAllBytes(PathOf(metadata.Filename)));
        }

        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            File.WriteAllBytes(PathOf(metadata.Filename), updatedBinaryData);
            callback(SavedGameRequestStatus.Success, new Metadata { Filename = metadata.Filename, Description = updateForMetadata.UpdatedDescription });
        }

        public void Delete(ISavedGameMetadata metadata)
        {
            File.Delete(PathOf(metadata.Filename));
        }

        // There is no screen to pick from: a new, unnamed slot is chosen.
        public void ShowSelectSavedGameUI(string uiTitle, uint maxDisplayedSavedGames, bool showCreateSaveUI, bool showDeleteSaveUI, Action<SelectUIStatus, ISavedGameMetadata> callback)
        {
            callback(SelectUIStatus.SavedGameSelected, new Metadata { Filename = "", Description = "" });
        }
    }
}
