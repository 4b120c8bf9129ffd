using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Engine time, saved preferences and Core are shared, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from a first start: an empty scene, no saved preferences, fresh ads.</summary>
public abstract class Game
{
    protected Game()
    {
        Engine.Reset();
        MobileAds.Reset();
        UnityEngine.Random.InitState(7);
    }

    protected static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

    protected static GameObject[] Tagged(string tag) => GameObject.FindGameObjectsWithTag(tag);

    protected static string[] Played(AudioSource source) => source.played.Select(c => c.name).ToArray();
}
