// Stand-in for the Facebook SDK (sign-in and profile pictures only): in-process, no network. Not the real SDK.
using System.Collections.Generic;

namespace Facebook.Unity;

public enum HttpMethod { GET }
public delegate void FacebookDelegate<T>(T result) where T : IResult;
public interface IResult { string Error { get; } }
public interface IGraphResult : IResult { UnityEngine.Texture2D Texture { get; } }

public static class FB
{
    public static readonly HashSet<string> Users = new();
    public static string UserId { get; private set; }
    public static bool IsLoggedIn => UserId != null;

    public static void LogIn(string userId) { Users.Add(userId); UserId = userId; }
    public static void LogOut() { UserId = null; }

    // Answers "/{userId}/picture..." with a blank placeholder for a known user.
    public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
    {
        var parts = (query ?? "").Split('/', '?');
        bool known = parts.Length > 2 && parts[2] == "picture" && Users.Contains(parts[1]);
        callback?.Invoke(known ? new Result(new UnityEngine.Texture2D(1, 1), null) : new Result(null, "Unknown user or query: " + query));
    }

    record Result(UnityEngine.Texture2D Texture, string Error) : IGraphResult;
}
