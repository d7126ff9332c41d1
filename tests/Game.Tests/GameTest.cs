using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts on an empty stand-in host and fails if a game script threw.</summary>
public abstract class GameTest : IDisposable
{
    protected GameTest()
    {
        Host.Reset();
        SpaceObject.Energies.Clear();
        SpaceObject.Planets.Clear();
        SpaceObject.Enemies.Clear();
        SpaceObject.Suns.Clear();
        StarPieceCondition.Registered.Clear();
        ChargedPlanetCondition.Registered.Clear();
        PauseMenu.Paused = false;
        HelpMenu.Paused = false;
        EnergyGenerator.MyTurn = null;
    }

    public virtual void Dispose()
    {
        var errors = Host.Errors.ToArray();
        Host.Reset();
        Assert.Empty(errors);
    }

    /// <summary>A new object with the given components, as a scene holds it.</summary>
    protected static GameObject Make(string name, Vector3 position, params Type[] components)
    {
        var go = new GameObject(name);
        go.transform.position = position;
        foreach (var t in components) go.AddComponent(t);
        return go;
    }

    protected static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.05f)
    {
        Assert.True(Vector3.Distance(expected, actual) < tolerance, expected + " vs " + actual);
    }

    protected static void Key(KeyCode key, bool down) { Host.SetKey(key, down); }

    /// <summary>A key held for one frame, then the frame after its release.</summary>
    protected static void Press(KeyCode key)
    {
        Key(key, true);
        Host.Step();
        Key(key, false);
        Host.Step();
    }

    /// <summary>A left click at a screen point (y up from the bottom) for one frame.</summary>
    protected static void Click(float x, float y)
    {
        Host.SetMouse(new Vector3(x, y, 0), true);
        Host.Step();
        Host.SetMouse(new Vector3(x, y, 0), false);
    }
}
