using System.Collections;
using UnityEngine;
using Xunit;

public class EngineTests : World
{
    class Probe : MonoBehaviour
    {
        public Probe Other;
        public GameObject Child;
        public int Updates;
        public bool Resumed;
        void Update() { Updates++; }
        public IEnumerator WaitTwoSeconds() { yield return new WaitForSeconds(2f); Resumed = true; }
    }

    [Fact]
    public void DestroyedObjectReadsAsNullAtTheEndOfTheFrame()
    {
        Probe probe = new GameObject("probe").AddComponent<Probe>();
        Object.Destroy(probe.gameObject);
        Assert.True(probe != null);
        Engine.Step();
        Assert.True(probe == null);
        Assert.False(probe);
    }

    [Fact]
    public void InstantiateRepointsReferencesInsideTheClone()
    {
        GameObject root = new GameObject("root");
        Probe a = root.AddComponent<Probe>();
        GameObject child = new GameObject("child");
        child.transform.parent = root.transform;
        a.Child = child;
        a.Other = child.AddComponent<Probe>();
        Probe copy = ((GameObject)Object.Instantiate(root)).GetComponent<Probe>();
        Assert.NotSame(a.Other, copy.Other);
        Assert.Same(copy.transform.GetChild(0).gameObject, copy.Child);
        Assert.Same(copy.Child.GetComponent<Probe>(), copy.Other);
    }

    [Fact]
    public void CoroutineWaitsTheGivenGameTimeAndStopsWithItsObject()
    {
        Probe probe = new GameObject("probe").AddComponent<Probe>();
        probe.StartCoroutine(probe.WaitTwoSeconds());
        Engine.Run(1.9f, 0.1f);
        Assert.False(probe.Resumed);
        Engine.Run(0.2f, 0.1f);
        Assert.True(probe.Resumed);

        probe.Resumed = false;
        probe.StartCoroutine(probe.WaitTwoSeconds());
        probe.gameObject.SetActive(false);
        Engine.Run(3f, 0.1f);
        Assert.False(probe.Resumed);
        Assert.Equal(21, probe.Updates);
    }

    [Fact]
    public void PlayerPrefsSurviveARestart()
    {
        PlayerPrefs.SetInt("coins", 7);
        PlayerPrefs.SetString("name", "x");
        World.ForgetLoadedPrefs();
        Assert.Equal(7, PlayerPrefs.GetInt("coins"));
        Assert.Equal("x", PlayerPrefs.GetString("name"));
        Assert.Equal(0, PlayerPrefs.GetInt("name"));
    }
}
