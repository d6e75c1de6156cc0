// Stand-in for the Firebase Realtime Database: one JSON tree in memory (read at first use from the
// file named by FIREBASE_DATABASE_JSON, where set). Writes apply at once; ValueChanged listeners get
// the data when they subscribe and after every write at, above or under their path, on the caller's thread.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Firebase.Database
{
    public sealed class FirebaseDatabase
    {
        /// <summary>
        /// Every instance, whatever its URL, reads and writes the one static tree below, whereas
        /// Firebase keeps separate data per database URL.
        /// </summary>
        private static readonly Dictionary<string, FirebaseDatabase> instances = new Dictionary<string, FirebaseDatabase>();
        private static readonly List<KeyValuePair<Query, EventHandler<ValueChangedEventArgs>>> listeners =
            new List<KeyValuePair<Query, EventHandler<ValueChangedEventArgs>>>();
        private static JToken root; // null: the database is empty
        private static bool loaded;

        private FirebaseDatabase() { }

        public DatabaseReference RootReference { get { return new DatabaseReference(new string[0]); } }

        public static FirebaseDatabase GetInstance(string url)
        {
            if (!loaded)
            {
                loaded = true;
                string file = Environment.GetEnvironmentVariable("FIREBASE_DATABASE_JSON");
                root = string.IsNullOrEmpty(file) ? null : Normalize(Parse(File.ReadAllText(file)));
            }
            FirebaseDatabase database;
            if (!instances.TryGetValue(url, out database))
            {
                instances[url] = database = new FirebaseDatabase();
            }
            return database;
        }

        internal static void ResetAll()
        {
            instances.Clear();
            listeners.Clear();
            root = null;
            loaded = false;
        }

        internal static JToken Parse(string json)
        {
            using (JsonTextReader reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
            {
                return JToken.ReadFrom(reader);
            }
        }

        // As Firebase stores data: arrays become objects keyed "0", "1"...; nulls and empty objects are absent.
        private static JToken Normalize(JToken token)
        {
            if (token is JArray array)
            {
                token = new JObject(array.Select((item, i) => new JProperty(i.ToString(CultureInfo.InvariantCulture), item)));
            }
            if (token is JObject obj)
            {
                JObject result = new JObject();
                foreach (JProperty property in obj.Properties())
                {
                    JToken value = Normalize(property.Value);
                    if (value != null)
                    {
                        result[property.Name] = value;
                    }
                }
                return result.HasValues ? result : null;
            }
            return token == null || token.Type == JTokenType.Null ? null : token;
        }

        internal static JToken Read(string[] path)
        {
            JToken node = root;
            foreach (string segment in path)
            {
                node = node is JObject obj ? obj[segment] : null;
            }
            return node;
        }

        internal static void Write(string[] path, JToken value)
        {
            root = With(root, path, 0, Normalize(value));
            foreach (var listener in listeners.ToArray())
            {
                string[] other = listener.Key.path;
                int common = Math.Min(other.Length, path.Length);
                if (listeners.Contains(listener) && other.Take(common).SequenceEqual(path.Take(common)))
                {
                    listener.Value(listener.Key, new ValueChangedEventArgs(listener.Key.Snapshot()));
                }
            }
        }

        private static JToken With(JToken node, string[] path, int i, JToken value)
        {
            if (i == path.Length)
            {
                return value;
            }
            JObject obj = node as JObject ?? new JObject();
            JToken child = With(obj[path[i]], path, i + 1, value);
            if (child == null)
            {
                obj.Remove(path[i]);
            }
            else if (child != obj[path[i]])
            {
                obj[path[i]] = child;
            }
            return obj.HasValues ? obj : null;
        }

        internal static void Listen(Query query, EventHandler<ValueChangedEventArgs> handler)
        {
            listeners.Add(new KeyValuePair<Query, EventHandler<ValueChangedEventArgs>>(query, handler));
            // The handler runs before += returns, whereas Firebase delivers the first event later
            // rather than during the subscription call.
            handler(query, new ValueChangedEventArgs(query.Snapshot()));
        }

        internal static void Unlisten(Query query, EventHandler<ValueChangedEventArgs> handler)
        {
            int i = listeners.FindIndex(l => l.Key.Spec == query.Spec && l.Value == handler);
            if (i >= 0)
            {
                listeners.RemoveAt(i);
            }
        }

        // Firebase's key order: keys that are 32-bit integers first, by value, then the others as strings.
        internal static int CompareKeys(string a, string b)
        {
            int x, y;
            bool aInt = int.TryParse(a, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out x);
            bool bInt = int.TryParse(b, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out y);
            if (aInt && bInt)
            {
                return x.CompareTo(y);
            }
            return aInt != bInt ? (aInt ? -1 : 1) : string.CompareOrdinal(a, b);
        }

        // A copy of the data with every object's children in key order.
        internal static JToken Sorted(JToken token)
        {
            if (token is JObject obj)
            {
                return new JObject(obj.Properties().OrderBy(p => p.Name, Comparer<string>.Create(CompareKeys))
                    .Select(p => new JProperty(p.Name, Sorted(p.Value))));
            }
            return token == null ? null : token.DeepClone();
        }

        internal static JToken At(JToken node, string path)
        {
            foreach (string segment in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                node = node is JObject obj ? obj[segment] : null;
            }
            return node;
        }
    }

    public class Query
    {
        internal readonly string[] path;
        private readonly string orderByChild;
        private readonly int limitToLast; // 0: no limit

        internal Query(string[] path, string orderByChild = null, int limitToLast = 0)
        {
            this.path = path;
            this.orderByChild = orderByChild;
            this.limitToLast = limitToLast;
        }

        internal string Spec { get { return string.Join("/", path) + "|" + orderByChild + "|" + limitToLast; } }

        public event EventHandler<ValueChangedEventArgs> ValueChanged
        {
            add { FirebaseDatabase.Listen(this, value); }
            remove { FirebaseDatabase.Unlisten(this, value); }
        }

        public Query OrderByChild(string path)
        {
            return new Query(this.path, path, limitToLast);
        }

        public Query LimitToLast(int limit)
        {
            return new Query(path, orderByChild, limit);
        }

        internal DataSnapshot Snapshot()
        {
            string key = path.Length > 0 ? path[path.Length - 1] : null;
            JToken value = FirebaseDatabase.Sorted(FirebaseDatabase.Read(path));
            if (value is JObject obj && orderByChild != null)
            {
                value = new JObject(obj.Properties().OrderBy(p => p, Comparer<JProperty>.Create(CompareByChild)).ToList());
            }
            if (value is JObject limited && limitToLast > 0)
            {
                value = new JObject(limited.Properties().Skip(Math.Max(0, limited.Count - limitToLast)).ToList());
            }
            return new DataSnapshot(key, value);
        }

        // Firebase's order by a child's value: missing, false, true, numbers, strings, objects; ties by key.
        private int CompareByChild(JProperty a, JProperty b)
        {
            JToken x = FirebaseDatabase.At(a.Value, orderByChild), y = FirebaseDatabase.At(b.Value, orderByChild);
            int rank = Rank(x), result = rank.CompareTo(Rank(y));
            if (result == 0 && rank == 3)
            {
                result = x.Value<double>().CompareTo(y.Value<double>());
            }
            else if (result == 0 && rank == 4)
            {
                result = string.CompareOrdinal((string)x, (string)y);
            }
            return result != 0 ? result : FirebaseDatabase.CompareKeys(a.Name, b.Name);
        }

        private static int Rank(JToken t)
        {
            switch (t == null ? JTokenType.Null : t.Type)
            {
                case JTokenType.Null: return 0;
                case JTokenType.Boolean: return (bool)t ? 2 : 1;
                case JTokenType.Integer:
                case JTokenType.Float: return 3;
                case JTokenType.String: return 4;
                default: return 5;
            }
        }
    }

    public class DatabaseReference : Query
    {
        private const string PushChars = "-0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ_abcdefghijklmnopqrstuvwxyz";
        private static readonly Random random = new Random();
        private static readonly int[] lastRandom = new int[12];
        private static long lastPushTime;

        internal DatabaseReference(string[] path) : base(path) { }

        public string Key { get { return path.Length > 0 ? path[path.Length - 1] : null; } }

        public DatabaseReference Child(string pathString)
        {
            return new DatabaseReference(path.Concat(pathString.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)).ToArray());
        }

        // A push id as Firebase makes it: 8 characters of milliseconds, 12 random ones, in an
        // alphabet that sorts in ASCII order; within one millisecond the random part counts up.
        public DatabaseReference Push()
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            if (now == lastPushTime)
            {
                int i = 11;
                while (lastRandom[i] == 63)
                {
                    lastRandom[i--] = 0;
                }
                lastRandom[i]++;
            }
            else
            {
                lastPushTime = now;
                for (int i = 0; i < 12; i++)
                {
                    lastRandom[i] = random.Next(64);
                }
            }
            char[] id = new char[20];
            for (int i = 7; i >= 0; i--, now /= 64)
            {
                id[i] = PushChars[(int)(now % 64)];
            }
            for (int i = 0; i < 12; i++)
            {
                id[8 + i] = PushChars[lastRandom[i]];
            }
            return Child(new string(id));
        }

        public Task SetRawJsonValueAsync(string jsonValue)
        {
            FirebaseDatabase.Write(path, FirebaseDatabase.Parse(jsonValue));
            // The returned task is already complete, whereas Firebase's completes only once the
            // server has accepted the write and faults if it refuses it.
            return Task.CompletedTask;
        }
    }

    public class ValueChangedEventArgs : EventArgs
    {
        internal ValueChangedEventArgs(DataSnapshot snapshot)
        {
            Snapshot = snapshot;
        }

        public DataSnapshot Snapshot { get; private set; }
        public DatabaseError DatabaseError { get; private set; } // the in-memory tree never fails
    }

    public class DatabaseError
    {
        public string Message { get; private set; }
    }

    public class DataSnapshot
    {
        private readonly JToken value;

        internal DataSnapshot(string key, JToken value)
        {
            Key = key;
            this.value = value;
        }

        public string Key { get; private set; }
        public bool Exists { get { return value != null; } }
        public bool HasChildren { get { return value is JObject; } }

        public IEnumerable<DataSnapshot> Children
        {
            get
            {
                JObject obj = value as JObject;
                return obj == null ? Enumerable.Empty<DataSnapshot>() : obj.Properties().Select(p => new DataSnapshot(p.Name, p.Value)).ToList();
            }
        }

        public bool HasChild(string path)
        {
            return FirebaseDatabase.At(value, path) != null;
        }

        public DataSnapshot Child(string path)
        {
            return new DataSnapshot(path.Split('/').Last(), FirebaseDatabase.At(value, path));
        }

        // Booleans, whole numbers as long, other numbers as double, strings; objects as dictionaries.
        public object GetValue(bool useExportFormat)
        {
            // useExportFormat changes nothing here, whereas Firebase with it set returns the data
            // in export form with priority information.
            if (value is JObject obj)
            {
                return obj.Properties().ToDictionary(p => p.Name, p => new DataSnapshot(p.Name, p.Value).GetValue(useExportFormat));
            }
            if (value == null)
            {
                return null;
            }
            if (value.Type == JTokenType.Float && Math.Floor((double)value) == (double)value)
            {
                return (long)(double)value;
            }
            return ((JValue)value).Value;
        }
    }
}
