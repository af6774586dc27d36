// Stand-in for the AWS SDK for Unity's core (Amazon, Amazon.Runtime, Amazon.CognitoIdentity, Amazon.Util.Internal; the SDK cannot be had here): regions, credentials whose Cognito identity id is made locally and kept in PlayerPrefs, and the local files and main-thread callbacks the DynamoDB and Cognito Sync stand-ins use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using Amazon.Runtime;
using Amazon.Util.Internal;
using UnityEngine;

namespace Amazon
{
    /// <summary>
    /// An empty component in this stub, unlike the SDK's UnityInitializer, which sets up the SDK's
    /// main-thread handling.
    /// </summary>
    public class UnityInitializer : MonoBehaviour
    {
        public static void AttachToGameObject(GameObject gameObject)
        {
            if (gameObject.GetComponent<UnityInitializer>() == null) gameObject.AddComponent<UnityInitializer>();
        }
    }

    public sealed class RegionEndpoint
    {
        static readonly Dictionary<string, RegionEndpoint> _regions = new Dictionary<string, RegionEndpoint>();

        public static readonly RegionEndpoint USEast1 = GetBySystemName("us-east-1");

        RegionEndpoint(string systemName) { SystemName = systemName; }

        public string SystemName { get; private set; }

        public static RegionEndpoint GetBySystemName(string systemName)
        {
            RegionEndpoint region;
            if (!_regions.TryGetValue(systemName, out region)) _regions[systemName] = region = new RegionEndpoint(systemName);
            return region;
        }
    }
}

namespace Amazon.Runtime
{
    /// <summary>
    /// Has no members here, unlike the SDK's AWSCredentials, whose GetCredentials gives the access
    /// keys.
    /// </summary>
    public abstract class AWSCredentials { }
}

namespace Amazon.CognitoIdentity
{
    public class CognitoAWSCredentials : AWSCredentials
    {
        readonly RegionEndpoint _region;
        readonly string _cacheKey;

        public CognitoAWSCredentials(string identityPoolId, RegionEndpoint region)
        {
            _region = region;
            _cacheKey = "CognitoIdentity:IdentityId:" + identityPoolId;
        }

        public string GetCachedIdentityId() { return PlayerPrefs.HasKey(_cacheKey) ? PlayerPrefs.GetString(_cacheKey) : null; }

        public void CacheIdentityId(string identityId)
        {
            if (string.IsNullOrEmpty(identityId)) PlayerPrefs.DeleteKey(_cacheKey);
            else PlayerPrefs.SetString(_cacheKey, identityId);
        }

        // The cached id, or a new one made here ("<region>:<guid>", the form Cognito gives) and cached.
        public string GetIdentityId()
        {
            var id = GetCachedIdentityId();
            if (id == null)
            {
                id = _region.SystemName + ":" + Guid.NewGuid().ToString("D");
                CacheIdentityId(id);
            }
            return id;
        }
    }
}

namespace Amazon.Util.Internal
{
    // JSON files under Application.persistentDataPath/<folder>/<name>.json.
    static class AwsLocalFiles
    {
        static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            WriteIndented = true,
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
        };

        internal static string PathOf(string folder, string name)
        {
            var safe = new string(name.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c).ToArray());
            return Path.Combine(Application.persistentDataPath, folder, safe + ".json");
        }

        internal static T Read<T>(string file) where T : new()
        {
            return File.Exists(file) ? JsonSerializer.Deserialize<T>(File.ReadAllText(file), Options) : new T();
        }

        internal static void Write<T>(string file, T value)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, JsonSerializer.Serialize(value, Options));
        }
    }

    // Runs the SDK's callbacks on the main thread when the current frame ends (before the next frame's Update).
    static class AwsCallbacks
    {
        static readonly Queue<Action> _queue = new Queue<Action>();
        static bool _hooked;

        internal static void Post(Action action)
        {
            if (!_hooked)
            {
                EngineLoop.FrameEnded += Run;
                _hooked = true;
            }
            _queue.Enqueue(action);
        }

        static void Run()
        {
            for (var n = _queue.Count; n > 0 && _queue.Count > 0; n--)
            {
                var action = _queue.Dequeue();
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
