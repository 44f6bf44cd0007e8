using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the example does, from the main menu, and drives it with the example's commands.
/// Every step fails on an error or exception logged during its frames.
/// </summary>
public abstract class GameTest
{
    protected GameTest()
    {
        StandIn.Reset();
        SessionManager.SelectedPlayer = null;
        SessionManager.SelectedLevel = string.Empty;
        Scenes.Start();
    }

    protected static void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            Program.Execute(command, TextWriter.Null);
        }
        Assert.Empty(StandIn.Errors);
    }

    /// <summary> Runs frames one at a time, calling each after every frame. </summary>
    protected static void Frames(int count, Action each)
    {
        for (int i = 0; i < count; i++)
        {
            StandIn.RunFrame();
            each();
        }
        Assert.Empty(StandIn.Errors);
    }

    protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindAnyObjectByType<T>();

    protected static T[] FindAll<T>() where T : UnityEngine.Object =>
        UnityEngine.Object.FindObjectsByType<T>(FindObjectsInactive.Exclude, FindObjectsSortMode.None);

    protected static SessionManager Session => Find<SessionManager>();
    protected static Ship Player => Session.PlayerShip;
    protected static Ship ShipNamed(string name) => Session.AllShips.First(ship => ship.name == name);
    protected static Destructible Asteroid(string letter) => FindAll<Destructible>().First(d => d.name == "Asteroid " + letter);
    protected static int Count(string prefab) => FindAll<Transform>().Count(t => t.name == prefab + "(Clone)");
    protected static AudioSource Sound(string clip) => FindAll<AudioSource>().FirstOrDefault(s => s.isPlaying && s.clip.name == clip);

    protected static Transform Barrel(Hardpoint hardpoint) =>
        hardpoint.GetComponentsInChildren<Transform>().First(t => t.name == "Barrel(Clone)");

    protected static void StartLevel(string level = "Outpost", string ship = "Gunship") =>
        Run("click Play", "click " + level, "click " + ship, "wait 1");

    protected static void MovePlayer(float x, float z) => Player.m_Transform.position = new Vector3(x, 0f, z);

    /// <summary> The charge bar's front colour, named as the screen names it. </summary>
    protected static string ChargeBar(Hardpoint hardpoint)
    {
        var block = new MaterialPropertyBlock();
        hardpoint.m_ChargeBar.GetPropertyBlock(block);
        return Program.ColorName(block.GetColor("_ColorPositive"));
    }

    /// <summary> A shot as a hardpoint fires it, from the owner's first weapon. </summary>
    protected static Projectile Shoot(Ship owner, Vector3 from, Vector3 velocity)
    {
        WeaponDefinition weapon = owner.Hardpoints[0].m_DefaultWeapon;
        GameObject shot = UnityEngine.Object.Instantiate(weapon.m_ProjectilePrefab, from, Quaternion.LookRotation(velocity));
        Rigidbody body = shot.AddComponent<Rigidbody>();
        body.useGravity = false;
        body.linearVelocity = velocity;
        Projectile projectile = shot.AddComponent<Projectile>();
        projectile.Owner = owner;
        projectile.Source = weapon;
        return projectile;
    }
}
