using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the program as the start does: a fresh run, typed commands, and a look inside.</summary>
static class Game
{
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>A fresh program: statics as at launch, the same random numbers each time; freeMove as the start's `free-move`.</summary>
    public static void Start(int seed = 1, bool freeMove = false)
    {
        typeof(GameSessionController).GetField("achievementsLoader", Any).SetValue(null, null);
        typeof(GetupScreenController).GetField("adsCounter", Any).SetValue(null, 3);
        Random.InitState(seed);
        Example.Program.Start(freeMove);
    }

    public static string Do(string command)
    {
        var screen = Example.Program.Run(command);
        Assert.DoesNotContain("Exception", screen);
        return screen;
    }
    public static void Play() { Do("down 240 300"); Do("up 240 300"); }
    public static void Kick() { Do("down 240 400"); Do("up 240 300"); }

    /// <summary>Plays a run to the given score, dies and gives up at the death screen: the results show.</summary>
    public static string Finish(int score)
    {
        Play();
        Engine.Do(() => GameSessionController.Instance.Score = score);
        Die();
        Do("wait 0.6");
        return Do("back");
    }

    public static void Reload()
    {
        Engine.Do(() => GameController.Instance.ReplaceTopScene("Game"));
        Engine.Run(0.04f);
    }

    public static PlayerController Player { get { return PlayerController.Instance; } }
    public static GameSession Session { get { return GameSessionController.Instance.Session; } }
    public static List<T> All<T>() { return Engine.Live.Where(c => c.gameObject.activeInHierarchy).OfType<T>().ToList(); }
    public static T One<T>() { return All<T>().First(); }

    public static T Get<T>(object target, string field)
    {
        for (var t = target.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, Any | BindingFlags.DeclaredOnly);
            if (f != null) return (T)f.GetValue(target);
        }
        throw new System.MissingFieldException(field);
    }

    /// <summary>Puts a copy of a prefab into the scene, as the game's code does.</summary>
    public static GameObject Spawn(string prefab, Vector3 position)
    {
        GameObject made = null;
        Engine.Do(() => made = (GameObject)Object.Instantiate(Example.Scenes.prefabs[prefab], position, Quaternion.identity));
        return made;
    }

    /// <summary>Steps frames until the condition holds; false if it never does within the time.</summary>
    public static bool Until(System.Func<bool> condition, float seconds = 30f)
    {
        for (float t = 0; t < seconds; t += Engine.FrameTime)
        {
            if (condition()) return true;
            Engine.Step();
        }
        return condition();
    }

    /// <summary>An enemy walks into the player.</summary>
    public static void Die()
    {
        Spawn("Enemy", Player.transform.position);
        Engine.Step();
    }
}
