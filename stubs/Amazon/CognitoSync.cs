// Stand-in for the AWS SDK for Unity's Cognito Sync (Amazon.CognitoSync and its SyncManager; the SDK cannot be had here): datasets are kept locally, one JSON file each, CognitoSync/<dataset name>.json under Application.persistentDataPath; a synchronization finds no remote changes and succeeds when the current frame ends.
using System;
using System.Collections.Generic;
using System.IO;
using Amazon.CognitoIdentity;
using Amazon.Util.Internal;
using UnityEngine;

namespace Amazon.CognitoSync
{
    public class AmazonCognitoSyncConfig
    {
        public RegionEndpoint RegionEndpoint { get; set; }
    }
}

namespace Amazon.CognitoSync.SyncManager
{
    public class CognitoSyncManager
    {
        readonly CognitoAWSCredentials _credentials;

        public CognitoSyncManager(CognitoAWSCredentials credentials, AmazonCognitoSyncConfig config) { _credentials = credentials; }

        public Dataset OpenOrCreateDataset(string datasetName) { return new Dataset(datasetName); }

        // Deletes every local dataset and forgets the cached identity id.
        public void WipeData()
        {
            var folder = Path.GetDirectoryName(AwsLocalFiles.PathOf("CognitoSync", "x"));
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
            _credentials.CacheIdentityId(null);
            Debug.Log("[CognitoSync] Local data wiped.");
        }
    }

    public class Dataset
    {
        readonly string _file;
        readonly Dictionary<string, string> _records;

        internal Dataset(string name)
        {
            Metadata = new DatasetMetadata(name);
            _file = AwsLocalFiles.PathOf("CognitoSync", name);
            _records = AwsLocalFiles.Read<Dictionary<string, string>>(_file);
        }

        public event EventHandler<SyncSuccessEventArgs> OnSyncSuccess;

        public DatasetMetadata Metadata { get; private set; }

        public string Get(string key)
        {
            string value;
            return _records.TryGetValue(key, out value) ? value : null;
        }

        public void Put(string key, string value)
        {
            if (value == null) _records.Remove(key);
            else _records[key] = value;
            AwsLocalFiles.Write(_file, _records);
        }

        public void Resolve(List<Record> remoteRecords)
        {
            foreach (var record in remoteRecords) Put(record.Key, record.Value);
        }

        public void SynchronizeAsync()
        {
            AwsCallbacks.Post(() =>
            {
                var handler = OnSyncSuccess;
                if (handler != null) handler(this, new SyncSuccessEventArgs());
            });
        }
    }

    public class DatasetMetadata
    {
        internal DatasetMetadata(string datasetName) { DatasetName = datasetName; }

        public string DatasetName { get; private set; }

        public override string ToString() { return "DatasetName:[" + DatasetName + "]"; }
    }

    public class Record
    {
        internal Record(string key, string value)
        {
            Key = key;
            Value = value;
        }

        internal string Key { get; private set; }
        internal string Value { get; private set; }
    }

    // A local store has no remote side, so no conflicts arise here.
    public class SyncConflict
    {
        readonly Record _remote;

        internal SyncConflict(Record remote) { _remote = remote; }

        public Record ResolveWithRemoteRecord() { return _remote; }
    }

    public class SyncSuccessEventArgs : EventArgs
    {
        internal SyncSuccessEventArgs() { }
    }

    // A local synchronization does not fail, so these are never raised here.
    public class SyncFailureEventArgs : EventArgs
    {
        internal SyncFailureEventArgs(Exception exception) { Exception = exception; }

        public Exception Exception { get; private set; }
    }
}
