// Stand-in for the AWS SDK for Unity's DynamoDB object persistence model (Amazon.DynamoDBv2 and its DataModel; the SDK cannot be had here): each table is a local JSON file, DynamoDB/<table name>.json under Application.persistentDataPath, holding the items saved to it by hash key; batch gets return them. The work and the callback happen when the current frame ends.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Amazon.DynamoDBv2.Model;
using Amazon.Runtime;
using Amazon.Util.Internal;

namespace Amazon.DynamoDBv2
{
    public delegate void AmazonDynamoDBCallback(AmazonDynamoDBResult result);

    public class AmazonDynamoDBResult
    {
        internal AmazonDynamoDBResult(Exception exception) { Exception = exception; }

        public Exception Exception { get; private set; }

        // The caller's state from the async options; none are given here.
        public object State { get { return null; } }
    }

    public class AmazonDynamoDBClient
    {
        /// <summary>
        /// Credentials and region are ignored; no service is reached, unlike the SDK's client.
        /// </summary>
        public AmazonDynamoDBClient(AWSCredentials credentials, RegionEndpoint region) { }
    }
}

namespace Amazon.DynamoDBv2.Model
{
    // An attribute as DynamoDB writes it: S for a string, N for a number (bools as 1/0).
    public class AttributeValue
    {
        /// <summary>
        /// Only S and N exist here; the SDK's AttributeValue also has members for sets, lists,
        /// maps, booleans, binary and null.
        /// </summary>
        public string S { get; set; }
        public string N { get; set; }
    }
}

namespace Amazon.DynamoDBv2.DataModel
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = true)]
    public sealed class DynamoDBTableAttribute : Attribute
    {
        public DynamoDBTableAttribute(string tableName) { TableName = tableName; }

        public string TableName { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class DynamoDBHashKeyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class DynamoDBPropertyAttribute : Attribute { }

    public class DynamoDBContext
    {
        /// <summary>
        /// The client is ignored.
        /// </summary>
        public DynamoDBContext(AmazonDynamoDBClient client) { }

        public BatchGet<T> CreateBatchGet<T>() { return new BatchGet<T>(); }

        // Stores the item under its hash key, replacing an item with the same key.
        public void SaveAsync<T>(T value, AmazonDynamoDBCallback callback = null)
        {
            AwsCallbacks.Post(() =>
            {
                Exception error = null;
                try
                {
                    LocalTable.Save(typeof(T), value);
                }
                catch (Exception e)
                {
                    error = e;
                }
                if (callback != null) callback(new AmazonDynamoDBResult(error));
            });
        }
    }

    public class BatchGet<T>
    {
        readonly List<object> _keys = new List<object>();

        internal BatchGet() { Results = new List<T>(); }

        // The items found for the keys, in the order the keys were added; filled before the callback runs.
        public List<T> Results { get; private set; }

        public void AddKey(object hashKey) { _keys.Add(hashKey); }

        public void ExecuteAsync(AmazonDynamoDBCallback callback = null)
        {
            var keys = _keys.ToList();
            AwsCallbacks.Post(() =>
            {
                Exception error = null;
                try
                {
                    Results = LocalTable.Get(typeof(T), keys).Cast<T>().ToList();
                }
                catch (Exception e)
                {
                    error = e;
                }
                if (callback != null) callback(new AmazonDynamoDBResult(error));
            });
        }
    }

    // An item is stored with all its public read/write properties (as the object persistence model does).
    static class LocalTable
    {
        internal static void Save(Type type, object item)
        {
            if (item == null) throw new ArgumentNullException("value");
            var file = FileOf(type);
            var table = AwsLocalFiles.Read<Dictionary<string, Dictionary<string, AttributeValue>>>(file);
            var key = ToAttribute(HashKey(type).GetValue(item));
            if (key == null) throw new InvalidOperationException("The hash key of " + type.Name + " must not be null.");
            var attributes = new Dictionary<string, AttributeValue>();
            foreach (var property in Stored(type))
            {
                var value = ToAttribute(property.GetValue(item));
                if (value != null) attributes[property.Name] = value;
            }
            table[key.S ?? key.N] = attributes;
            AwsLocalFiles.Write(file, table);
        }

        internal static List<object> Get(Type type, List<object> keys)
        {
            var table = AwsLocalFiles.Read<Dictionary<string, Dictionary<string, AttributeValue>>>(FileOf(type));
            var found = new List<object>();
            // Duplicate keys collapse into one result here, while DynamoDB's batch get rejects a
            // request with duplicate keys.
            foreach (var key in keys.Select(ToAttribute).Where(k => k != null).Select(k => k.S ?? k.N).Distinct())
            {
                Dictionary<string, AttributeValue> attributes;
                if (!table.TryGetValue(key, out attributes)) continue;
                var item = Activator.CreateInstance(type);
                foreach (var property in Stored(type))
                {
                    AttributeValue value;
                    if (attributes.TryGetValue(property.Name, out value)) property.SetValue(item, FromAttribute(value, property.PropertyType));
                }
                found.Add(item);
            }
            return found;
        }

        static string FileOf(Type type)
        {
            var table = type.GetCustomAttribute<DynamoDBTableAttribute>(true);
            return AwsLocalFiles.PathOf("DynamoDB", table != null ? table.TableName : type.Name);
        }

        static PropertyInfo HashKey(Type type)
        {
            var key = Stored(type).FirstOrDefault(p => p.IsDefined(typeof(DynamoDBHashKeyAttribute), true));
            if (key == null) throw new InvalidOperationException("No hash key (DynamoDBHashKey) on " + type.Name + ".");
            return key;
        }

        static IEnumerable<PropertyInfo> Stored(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0);
        }

        static AttributeValue ToAttribute(object value)
        {
            if (value == null) return null;
            if (value is string) return new AttributeValue { S = (string)value };
            if (value is bool) return new AttributeValue { N = (bool)value ? "1" : "0" };
            if (value is IConvertible && !(value is Enum)) return new AttributeValue { N = Convert.ToString(value, CultureInfo.InvariantCulture) };
            // Other types, such as lists, throw here, whereas the SDK's object persistence model
            // stores collections as sets or lists.
            throw new NotSupportedException("Type " + value.GetType().Name + " cannot be stored in DynamoDB here.");
        }

        static object FromAttribute(AttributeValue value, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(string)) return value.S ?? value.N;
            if (type == typeof(bool)) return value.N == "1";
            return Convert.ChangeType(value.N, type, CultureInfo.InvariantCulture);
        }
    }
}
