/*
 * Wraps Amazon Cognito identity and Cognito Sync for the game. The credentials and sync manager
 * are built lazily from the configured identity pool and region on first use. The identity ID is
 * cached in the credentials and also stored through CloudOnce's DataManager. Save data is one JSON
 * string kept under the json key of the saveGame dataset: writes put that string into the dataset,
 * and sync callbacks log results, accept remote records on conflict and refresh the string after a
 * successful sync.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Amazon;
using Amazon.Runtime;
using Amazon.CognitoIdentity;
using Amazon.CognitoSync.SyncManager;
using Amazon.Util.Internal;

namespace _WildCity
{
    public class AWSCloudSync : MonoBehaviour
    {
        public static AWSCloudSync Instance { get; private set; }

        public string identityPoolId = string.Empty;
        public string region = RegionEndpoint.USEast1.SystemName;
        /// <summary>
        /// Looked up from the region string on each access; the credentials and sync manager
        /// capture it only when first created.
        /// </summary>
        private RegionEndpoint _Region { get { return RegionEndpoint.GetBySystemName(region); } }

        private CognitoAWSCredentials _credentials;
        private CognitoAWSCredentials Credentials
        {
            get
            {
                if (this._credentials == null)
                {
                    this._credentials = new CognitoAWSCredentials(
                        identityPoolId, // Identity pool ID
                        this._Region // Region
                    );
                }
                return this._credentials;
            }
        }

        private CognitoSyncManager _syncManager;

        private CognitoSyncManager SyncManager
        {
            get
            {
                if (this._syncManager == null)
                {
                    this._syncManager = new CognitoSyncManager(this.Credentials, new Amazon.CognitoSync.AmazonCognitoSyncConfig
                    {
                        RegionEndpoint = this._Region
                    });
                }
                return this._syncManager;
            }
        }

        public string CognitoIdentityId
        {
            get
            {
                return Credentials.GetCachedIdentityId();
            }
        }

        Dataset saveGame;
        string saveGameJsonString;

        void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Debug.LogWarning("Multiple instances detected! Destroying additional instance...");
                // Destroy(this) removes only this component, leaving the GameObject in place.
                Destroy(this);
            }
        }

        public void SetCognitoId(string id)
        {
            // Caches the ID in the credentials so later requests use it, and keeps a copy under
            // CognitoIdentity in the local data store.
            Credentials.CacheIdentityId(id);
            CloudOnce.Internal.DataManager.SetString("CognitoIdentity", id);
            Debug.Log("Cognito ID set: " + id);
        }

        public void RetrieveCognitoIdentity()
        {
            // Asks the credentials for the identity ID, then caches and stores it through
            // SetCognitoId.
            string identityId = Credentials.GetIdentityId();
            SetCognitoId(identityId);
        }

        void Start()
        {
            // Attaches the AWS SDK's Unity initializer to this GameObject.
            UnityInitializer.AttachToGameObject(gameObject);
        }

        private void SaveOffline()
        {
            this.saveGame.Put("json", saveGameJsonString);
        }

        private void Synchronize()
        {
            // Unlike SaveOffline, this also starts an async sync of the dataset with the service.
            saveGame.Put("json", saveGameJsonString);
            this.saveGame.SynchronizeAsync();
        }

        private void WipeData()
        {
            SyncManager.WipeData();
        }

        private bool HandleDatasetDeleted(Dataset dataset)
        {
            Debug.Log(dataset.Metadata.DatasetName + " Dataset has been deleted");
            return true; // let the SDK delete the dataset locally
        }

        public bool HandleDatasetMerged(Dataset dataset, List<string> datasetNames)
        {
            Debug.Log(dataset + " Dataset needs merge");
            return true; // continue synchronization
        }

        bool HandleSyncConflict(Dataset dataset, List<SyncConflict> conflicts)
        {
            Debug.Log("OnSyncConflict");
            List<Record> resolvedRecords = new List<Record>();
            foreach (SyncConflict conflict in conflicts)
            {
                // Every conflict is settled with the remote record, so conflicting local changes
                // are dropped.
                resolvedRecords.Add(conflict.ResolveWithRemoteRecord());
            }

            dataset.Resolve(resolvedRecords);
            return true; //continue with synchronize callback
        }

        void HandleSyncSuccess(object sender, SyncSuccessEventArgs e)
        {
            Dataset dataset = sender as Dataset;
            if (dataset.Metadata != null)
            {
                Debug.Log("Successfully synced for dataset: " + dataset.Metadata);
            }
            else
            {
                Debug.Log("Successfully synced for dataset");
            }

            // Only the save game dataset refreshes the cached JSON, taking the synced value.
            if (dataset == saveGame)
            {
                saveGameJsonString = saveGame.Get("json");
            }
        }

        void HandleSyncFailure(object sender, SyncFailureEventArgs e)
        {
            Dataset dataset = sender as Dataset;
            Debug.Log("Sync failed for dataset : " + dataset.Metadata.DatasetName);
            Debug.LogException(e.Exception);
        }
    }
}
