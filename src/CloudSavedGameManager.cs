/*
 * Syncs the player's unlocked products with a Google Play Games saved game named
 * "purchasecloudsync". Save checks sign-in and then calls WriteChanges. WriteChanges chains three
 * asynchronous steps: open the saved game, read its bytes, then merge and commit. The merge adds
 * the products read from the cloud into GM.instance.Settings.CloudUnlockedProducts, adds
 * Settings.PurchasedProducts on top, and writes the combined list back as UTF-8 JSON. The metadata
 * captured when the game is opened is reused for the commit, so nothing is written unless the open
 * succeeds.
 */
using System;
using System.Collections.Generic;
using System.Text;
using GooglePlayGames;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class CloudSavedGameManager
{
    private static bool declinedToCreateASavedGame = false;

    private static ISavedGameClient client
    {
        get
        {
            return PlayGamesPlatform.Instance.SavedGame;
        }
    }

    public static void Save()
    {
        // Without a signed-in local user, nothing is opened or written and the call does nothing.
        if (!Social.localUser.authenticated)
        {
            return;
        }

        WriteChanges();  // Write whatever you need to save in WriteChanges
    }

    public static void WriteChanges()
    {

        // The callbacks below capture this variable. readCallback stores the opened metadata here
        // before it starts the binary read, and readBinaryCallback later passes it to
        // WriteSavedGame, so it is always set by the time the commit runs.
        ISavedGameMetadata currentGame = null;
        Action<SavedGameRequestStatus, ISavedGameMetadata> writeCallback = (SavedGameRequestStatus status, ISavedGameMetadata game) =>
        {
            Debug.Log("Saved Game Write: " + status.ToString());
        };

        Action<SavedGameRequestStatus, byte[]> readBinaryCallback = (SavedGameRequestStatus status, byte[] data) =>
        {
            Debug.Log("Saved Game Binary Read: " + status.ToString());
            // A failed read ends the chain here: the status is logged and nothing is committed.
            if (status == SavedGameRequestStatus.Success)
            {
                var filedata = Encoding.UTF8.GetString(data);
                var save = JsonUtility.FromJson<CloudSave>(filedata);
                // The merge skips duplicates. For example, a cloud list [a], a local cloud list
                // [b] and purchases [c] give a local cloud list [b, a] and a saved list [b, a, c].
                if (save != null && save.unlockedProducts != null && save.unlockedProducts.Length > 0)
                {
                    foreach (var item in save.unlockedProducts)
                    {
                        if (!GM.instance.Settings.CloudUnlockedProducts.Contains(item))
                        {
                            GM.instance.Settings.CloudUnlockedProducts.Add(item);
                        }
                    }
                }
                else
                {
                    // If the save parses to nothing or lists no products, the local cloud list is
                    // cleared, so the saved list then holds only the purchased products.
                    GM.instance.Settings.CloudUnlockedProducts.Clear();
                }

                List<string> productsToSave = new List<string>();
                productsToSave.AddRange(GM.instance.Settings.CloudUnlockedProducts);

                foreach (var item in GM.instance.Settings.PurchasedProducts)
                {
                    if (!productsToSave.Contains(item))
                    {
                        productsToSave.Add(item);
                    }
                }

                CloudSave clouddata = new CloudSave()
                {
                    unlockedProducts = productsToSave.ToArray()
                };
                string json = JsonUtility.ToJson(clouddata);
                var newdata = Encoding.UTF8.GetBytes(json);
                WriteSavedGame(currentGame, newdata, writeCallback);
            }
        };

        Action<SavedGameRequestStatus, ISavedGameMetadata> readCallback = (SavedGameRequestStatus status, ISavedGameMetadata game) =>
        {
            Debug.Log("Saved Game Read: " + status.ToString());
            if (status == SavedGameRequestStatus.Success)
            {
                currentGame = game;
                PlayGamesPlatform.Instance.SavedGame.ReadBinaryData(game, readBinaryCallback);
            }
        };

        Debug.Log("Saved Game: Reading");
        ReadSavedGame("purchasecloudsync", readCallback);  // Read the status of your current saved game

    }

    public static void ReadSavedGame(string filename, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
    {
        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
        // Reads from the network only; when versions conflict, the one with the longest playtime
        // is kept.
        savedGameClient.OpenWithAutomaticConflictResolution(filename, GooglePlayGames.BasicApi.DataSource.ReadNetworkOnly, ConflictResolutionStrategy.UseLongestPlaytime, callback);
    }

    public static void WriteSavedGame(ISavedGameMetadata game, byte[] savedData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
    {
        SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder();
        // Playtime is raised by one whole minute over the value read. For example, 12.7 minutes
        // truncates to 12 and is written as 13, so each commit carries more playtime than the
        // version it replaced.
        builder = builder
                .WithUpdatedPlayedTime(TimeSpan.FromMinutes((int)game.TotalTimePlayed.TotalMinutes + 1))
                .WithUpdatedDescription("Saved at: " + System.DateTime.Now);

        SavedGameMetadataUpdate updatedMetadata = builder.Build();
        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
        savedGameClient.CommitUpdate(game, updatedMetadata, savedData, callback);
    }
}
