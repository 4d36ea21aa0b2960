// Stand-in for the Parse backend SDK together with its server: an in-process store. Not the real SDK.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Row = System.Collections.Generic.Dictionary<string, object>;
using Ids = System.Collections.Generic.HashSet<string>;
using Code = Parse.ParseException.ErrorCode;
using Filter = System.Func<string, System.Collections.Generic.Dictionary<string, object>, bool>;

namespace Parse;

public class ParseClassNameAttribute(string className) : Attribute
{
    public string ClassName { get; } = className;
}

public class ParseException(ParseException.ErrorCode code, string message) : Exception(message)
{
    public enum ErrorCode { ObjectNotFound = 101, ScriptFailed = 141 }
    public ErrorCode Code { get; } = code;
}

public class ParseObject
{
    static readonly Dictionary<string, Type> types = new() { ["_Installation"] = typeof(ParseInstallation) };
    internal readonly Row data = new();
    internal readonly Ids dirty = new();

    public ParseObject() { ClassName = NameOf(GetType()); }
    public string ObjectId { get; private set; }
    public string ClassName { get; private set; }
    public bool IsDirty => ObjectId == null || dirty.Count > 0;

    public object this[string key] { get => data[key]; set { data[key] = value; dirty.Add(key); } }
    public bool ContainsKey(string key) => data.ContainsKey(key);
    public T Get<T>(string key) => Conv<T>(data[key]);
    public ParseRelation<T> GetRelation<T>(string key) where T : ParseObject => new ParseRelation<T>(this, key);

    // Sends only the changed keys (all of them if the server has no copy); relation additions merge.
    public Task SaveAsync()
    {
        var table = ParseServer.Table(ClassName);
        // The object id is made here on the client when the object is first saved, whereas the
        // Parse server assigns the object id when it stores a new object.
        ObjectId ??= ParseServer.NewId();
        if (!table.TryGetValue(ObjectId, out var row)) { table[ObjectId] = row = new(); dirty.UnionWith(data.Keys); }
        foreach (var k in dirty)
            row[k] = data[k] is Ids r && row.GetValueOrDefault(k) is Ids s ? new Ids(s.Union(r)) : Copy(data[k]);
        dirty.Clear();
        // The save finishes before the method returns, so the task is already complete, unlike the
        // Parse SDK, whose save goes over the network.
        return Task.CompletedTask;
    }

    public static void RegisterSubclass<T>() where T : ParseObject, new() => types[NameOf(typeof(T))] = typeof(T);

    internal static string NameOf(Type t) => t.GetCustomAttribute<ParseClassNameAttribute>()?.ClassName ?? t.Name;
    static object Copy(object v) => v is Ids r ? new Ids(r) : v;
    internal static T Conv<T>(object v) => v is T t ? t : v == null ? default : (T)Convert.ChangeType(v, typeof(T));

    internal static ParseObject Load(string cls, string id, Row row, Type fallback)
    {
        var o = (ParseObject)Activator.CreateInstance(types.GetValueOrDefault(cls) ?? fallback);
        o.ObjectId = id;
        o.ClassName = cls;
        foreach (var kv in row) o.data[kv.Key] = Copy(kv.Value);
        return o;
    }
}

public class ParseRelation<T> where T : ParseObject
{
    readonly ParseObject owner;
    readonly string key;
    internal ParseRelation(ParseObject o, string k) { owner = o; key = k; }

    public void Add(T obj)
    {
        if (obj.ObjectId == null) throw new InvalidOperationException("Save the object first.");
        if (!(owner.data.GetValueOrDefault(key) is Ids ids)) owner.data[key] = ids = new();
        ids.Add(obj.ObjectId);
        owner.dirty.Add(key);
    }

    // Reads the relation as the server holds it when the query runs.
    public ParseQuery<T> Query => new ParseQuery<T>().Where((id, d) =>
        ParseServer.Table(owner.ClassName).GetValueOrDefault(owner.ObjectId ?? "")?.GetValueOrDefault(key) is Ids s && s.Contains(id));
}

public class ParseQuery<T> where T : ParseObject
{
    readonly string cls = ParseObject.NameOf(typeof(T));
    Filter[] filters = new Filter[0];
    string order;
    /// <summary>
    /// A limit of -1 means no cap, so a query without Limit returns every matching row, unlike
    /// Parse, whose server returns at most 100 rows by default.
    /// </summary>
    int limit = -1;

    ParseQuery<T> With(Action<ParseQuery<T>> change) { var q = (ParseQuery<T>)MemberwiseClone(); change(q); return q; }
    internal ParseQuery<T> Where(Filter f) => With(q => q.filters = filters.Append(f).ToArray());

    public ParseQuery<T> WhereContainedIn<TIn>(string key, IEnumerable<TIn> values)
    {
        var list = values.Cast<object>().ToList();
        return Where((id, d) => list.Contains(d.GetValueOrDefault(key)));
    }
    public ParseQuery<T> OrderBy(string key) => With(q => q.order = key);
    public ParseQuery<T> Limit(int count) => With(q => q.limit = count);

    internal List<KeyValuePair<string, Row>> Rows()
    {
        var r = ParseServer.Table(cls).Where(kv => filters.All(f => f(kv.Key, kv.Value)));
        if (order != null) r = r.OrderBy(kv => kv.Value.GetValueOrDefault(order), Comparer<object>.Default);
        return (limit < 0 ? r : r.Take(limit)).ToList();
    }
    T Load(KeyValuePair<string, Row> kv) => (T)ParseObject.Load(cls, kv.Key, kv.Value, typeof(T));

    /// <summary>
    /// The rows are read and loaded before FindAsync returns, so the task is already complete and
    /// it reflects the store at the time of the call.
    /// </summary>
    public Task<IEnumerable<T>> FindAsync() => Task.FromResult<IEnumerable<T>>(Rows().Select(Load).ToList());

    public Task<T> GetAsync(string objectId)
    {
        var kv = Rows().FirstOrDefault(r => r.Key == objectId);
        return kv.Key == null ? Task.FromException<T>(new ParseException(Code.ObjectNotFound, "Not found: " + objectId)) : Task.FromResult(Load(kv));
    }
}

[ParseClassName("_Installation")]
public class ParseInstallation : ParseObject
{
    internal static ParseInstallation current;
    public static ParseInstallation CurrentInstallation => current ??= new ParseInstallation { DeviceToken = Guid.NewGuid().ToString("N") };
    public static ParseQuery<ParseInstallation> Query => new ParseQuery<ParseInstallation>();
    public string DeviceToken { get => ContainsKey("deviceToken") ? Get<string>("deviceToken") : null; set => this["deviceToken"] = value; }
}

public class ParsePushNotificationEventArgs : EventArgs
{
    public IDictionary<string, object> Payload { get; internal set; }
}

public class ParsePush
{
    public static event EventHandler<ParsePushNotificationEventArgs> ParsePushNotificationReceived;
    public ParseQuery<ParseInstallation> Query { get; set; }
    public IDictionary<string, object> Data { get; set; }

    public Task SendAsync()
    {
        var payload = new Row(Data ?? new Row());
        foreach (var kv in (Query ?? ParseInstallation.Query).Rows())
        {
            ParseServer.Deliveries.Add((kv.Key, payload));
            if (kv.Key == ParseInstallation.current?.ObjectId)
                ParsePushNotificationReceived?.Invoke(null, new ParsePushNotificationEventArgs { Payload = payload });
        }
        return Task.CompletedTask;
    }
}

public static class ParseCloud
{
    public static Task<T> CallFunctionAsync<T>(string name, IDictionary<string, object> parameters)
    {
        try { return Task.FromResult((T)ParseServer.Run(name, new Row(parameters ?? new Row()), typeof(T))); }
        catch (Exception e) { return Task.FromException<T>(e); }
    }
}

public class ParseConfig
{
    internal static ParseConfig cached;
    readonly Row values;
    ParseConfig(IDictionary<string, object> v) { values = new(v ?? new Row()); }

    public static ParseConfig CurrentConfig => cached ??= new ParseConfig(null);
    public static Task<ParseConfig> GetAsync() => Task.FromResult(cached = new ParseConfig(ParseServer.Config));

    public bool TryGetValue<T>(string key, out T value)
    {
        value = default;
        try { if (values.TryGetValue(key, out var v)) { value = ParseObject.Conv<T>(v); return true; } }
        catch { }
        return false;
    }
}

public static class ParseServer
{
    public static Dictionary<string, object> Config { get; set; } = new();
    public static readonly List<(string InstallationId, IDictionary<string, object> Data)> Deliveries = new();
    static readonly Dictionary<string, Dictionary<string, Row>> store = new();

    public static void Reset()
    {
        store.Clear();
        Deliveries.Clear();
        Config = new();
        ParseConfig.cached = null;
        ParseInstallation.current = null;
    }

    internal static string NewId() => Guid.NewGuid().ToString("N").Substring(0, 10);
    internal static Dictionary<string, Row> Table(string cls)
    {
        if (!store.TryGetValue(cls, out var t)) store[cls] = t = new();
        return t;
    }

    // The game's cloud code.
    internal static object Run(string name, Row p, Type result)
    {
        if (name == "logInWithFacebook")
        {
            var fb = p.GetValueOrDefault("facebookID") as string;
            if (string.IsNullOrEmpty(fb)) throw new ParseException(Code.ScriptFailed, "facebookID is required");
            var cls = ParseObject.NameOf(result);
            var users = Table(cls);
            var id = users.FirstOrDefault(kv => Equals(kv.Value.GetValueOrDefault("facebookID"), fb)).Key;
            if (id == null) users[id = NewId()] = new Row { ["facebookID"] = fb, ["score"] = 0 };
            return ParseObject.Load(cls, id, users[id], result);
        }
        if (name == "removeInstallation")
        {
            var key = p.GetValueOrDefault("installID") as string;
            var inst = Table("_Installation");
            var id = inst.FirstOrDefault(kv => key != null && (kv.Key == key || Equals(kv.Value.GetValueOrDefault("deviceToken"), key))).Key;
            if (id == null) throw new ParseException(Code.ObjectNotFound, "Not found: " + key);
            inst.Remove(id);
            return id;
        }
        throw new ParseException(Code.ScriptFailed, "Invalid function: " + name);
    }
}
