/*
 * Pins down the rules that the job tests depend on, driving the same commands as the player but
 * also reaching past them: Shoot places a shot from a chosen owner, Kill and TakeDamage skip whole
 * fights, and MovePlayer sets up sightings or zone exits. Frame counts after each press mark exact
 * points in a weapon's cycle.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary> The rules that the jobs rest on: weapons, shots, alerts, objectives and the zone. </summary>
public class RuleTests : GameTest
{
    /// <summary>
    /// The player's fixed-mount gun; First throws if the ship has none.
    /// </summary>
    private static Hardpoint Gun => Player.Hardpoints.First(h => h.m_IsFixedMount);

    [Fact]
    public void ReleasingFireDuringTheWindupCancelsTheCharge()
    {
        StartLevel();
        // Releasing 6 frames into the press, inside the windup, must fire nothing, return the bar
        // to ready and remove the glow.
        Run("mouse 1800 540", "wait 30", "press <Mouse>/leftButton", "wait 6", "release <Mouse>/leftButton", "wait 60");
        Assert.Empty(FindAll<Projectile>());
        Assert.Equal("ready", ChargeBar(Gun));
        Assert.DoesNotContain(Gun.GetComponentsInChildren<Transform>(), t => t.name == "ChargeGlow(Clone)");
    }

    [Fact]
    public void ACancelledChargeDropsTheTurretsLockedTarget()
    {
        StartLevel("Flagship");
        MovePlayer(0f, 20f);
        // After the turret trigger is held for 10 frames and released, one friendly reticle still
        // marks a locked target; once every AI ship is killed it must be gone within 10 frames.
        Run("mouse 960 1000", "wait 30", "press <Mouse>/rightButton", "wait 10", "release <Mouse>/rightButton");
        Assert.Equal(1, Count("ReticleFriendly"));
        foreach (Ship ship in Session.AIShips)
        {
            ship.Kill();
        }
        Run("wait 10");
        Assert.Equal(0, Count("ReticleFriendly"));
    }

    [Fact]
    public void ReleasingFireDuringTheClipLetsTheClipAndReloadFinish()
    {
        StartLevel();
        // Releasing 14 frames in still lets the whole clip of 3 shots go and the reload finish,
        // and no second clip starts.
        Run("mouse 1800 540", "wait 30", "press <Mouse>/leftButton", "wait 14", "release <Mouse>/leftButton", "wait 30");
        Assert.Equal(3, FindAll<Projectile>().Length);
        Assert.Equal("reload-cold", ChargeBar(Gun));
        Run("wait 60");
        Assert.Equal("ready", ChargeBar(Gun));
        Assert.Equal(3, FindAll<Projectile>().Length);
    }

    [Fact]
    public void AITurretsAcquireNothingUntilAlerted()
    {
        StartLevel("Flagship");
        Ship flagship = ShipNamed("Flagship");
        Hardpoint turret = flagship.Hardpoints.First(h => !h.m_IsFixedMount);
        MovePlayer(0f, 33f);
        // Before any alert, the turret barrel stays within 10 degrees of its mount's forward on
        // every frame, with the player placed at z 33.
        Frames(60, () => Assert.InRange(Vector3.Angle(Barrel(turret).forward, turret.transform.forward), 0f, 10f));
        // A single point of damage is enough to alert the flagship, after which its turret turns
        // to within 25 degrees of the player.
        flagship.TakeDamage(1f);
        Run("wait 300");
        Vector3 toPlayer = Player.m_Transform.position - turret.transform.position;
        Assert.InRange(Vector3.Angle(Barrel(turret).forward, toPlayer), 0f, 25f);
    }

    [Fact]
    public void ShotsSpareTheirOwnerAndItsAllies()
    {
        StartLevel("Flagship");
        Ship escort = ShipNamed("Escort A");
        Vector3 from = escort.m_Transform.position - new Vector3(4f, 0f, 0f);
        Shoot(escort, from, new Vector3(40f, 0f, 0f));
        // Shots from the escort itself and from the flagship pass it without harm, while the same
        // shot from the player damages it.
        Shoot(ShipNamed("Flagship"), from, new Vector3(40f, 0f, 0f));
        Run("wait 10");
        Assert.Equal(escort.m_MaxHealth, escort.Health);
        Shoot(Player, escort.m_Transform.position - new Vector3(4f, 0f, 0f), new Vector3(40f, 0f, 0f));
        Run("wait 10");
        Assert.True(escort.Health < escort.m_MaxHealth);
    }

    [Fact]
    public void DamageScalesWithRelativeSpeedAndSpentShotsSlowDownOrVanish()
    {
        StartLevel();
        Destructible a = Asteroid("A");
        Destructible b = Asteroid("B");
        Projectile full = Shoot(Player, a.m_Transform.position - new Vector3(6f, 0f, 0f), new Vector3(40f, 0f, 0f));
        Shoot(Player, b.m_Transform.position - new Vector3(6f, 0f, 0f), new Vector3(20f, 0f, 0f));
        Run("wait 30");
        // Shots fired from 6 units away: the one at speed 40 leaves A at 12 and the one at speed
        // 20 leaves B at 16, and the faster shot is gone afterwards.
        Assert.Equal(12f, a.Health, 2);
        Assert.Equal(16f, b.Health, 2);
        Assert.True(full == null);

        b.TakeDamage(12f);
        Projectile fast = Shoot(Player, b.m_Transform.position - new Vector3(6f, 0f, 0f), new Vector3(60f, 0f, 0f));
        Run("wait 20");
        Assert.True(b.IsDead);
        // After B takes 12 more damage, a shot at speed 60 kills it and keeps flying at 35 to 45
        // instead of being removed.
        Assert.InRange(fast.GetComponent<Rigidbody>().linearVelocity.magnitude, 35f, 45f);
    }

    [Fact]
    public void OneSightingAlertsEveryAIShipEachAfterItsOwnDelay()
    {
        StartLevel();
        var alertedAt = new Dictionary<Ship, float>();
        // From here at least one AI ship sees the player, and the first-alert times of all three
        // must differ and fall within 4.5 seconds.
        MovePlayer(12f, 18f);
        Frames(300, () =>
        {
            foreach (Ship ship in Session.AIShips.Where(s => ((ShipBrainAI)s.Brain).IsAlert && !alertedAt.ContainsKey(s)))
            {
                alertedAt[ship] = Time.time;
            }
        });
        Assert.Equal(3, alertedAt.Count);
        Assert.Equal(3, alertedAt.Values.Distinct().Count());
        Assert.All(alertedAt.Values, time => Assert.InRange(time, 0f, 4.5f));
    }

    [Fact]
    public void DamageAlertsTheAIShips()
    {
        StartLevel();
        Ship raider = ShipNamed("Raider C");
        // A single player shot placed 4 units to Raider C's -x side.
        Shoot(Player, raider.m_Transform.position - new Vector3(4f, 0f, 0f), new Vector3(40f, 0f, 0f));
        Run("wait 300");
        Assert.True(raider.Health < raider.m_MaxHealth);
        Assert.All(Session.AIShips, ship => Assert.True(((ShipBrainAI)ship.Brain).IsAlert));
    }

    [Fact]
    public void OnlyTheObjectivesKilledWithThePlayerAliveAllowLeaving()
    {
        StartLevel("Flagship");
        SessionZoneManager zone = Find<SessionZoneManager>();
        ShipNamed("Escort A").Kill();
        // Killing an escort does not complete the objective and plays no kill sound.
        Assert.False(zone.m_PanelObjectiveComplete.activeSelf);
        Assert.Null(Sound("critical kill"));
        Player.Kill();
        ShipNamed("Flagship").Kill();
        Assert.NotNull(Sound("critical kill"));
        // With the player already dead, killing the flagship still plays the kill sound but allows
        // no leaving.
        Assert.False(zone.m_PanelObjectiveComplete.activeSelf || zone.m_TextLeaveOK.activeSelf);
    }

    [Fact]
    public void LeavingBeforeItIsAllowedKillsThePlayerAndShowsTheLosePanelTwoSecondsLater()
    {
        StartLevel();
        SessionZoneManager zone = Find<SessionZoneManager>();
        // Leaving at z -150 before the objective is done kills the player within two frames.
        MovePlayer(0f, -150f);
        Run("wait 2");
        Assert.True(Player.IsDead);
        Transform rig = Find<FollowCamera>().transform;
        Assert.False(rig.GetComponent<FollowCamera>().enabled);
        Vector3 camera = rig.position;
        Run("wait 110");
        // The follow camera is disabled and its rig holds still while the player is dead.
        Assert.Equal(camera, rig.position);
        Assert.False(zone.m_PanelGameOver.activeSelf);
        Run("wait 15");
        // The lose panel is still hidden after 112 frames and shows by 127, so the two-second
        // delay ends between those counts.
        Assert.True(zone.m_PanelGameOver.activeSelf && zone.m_TextGameOverLose.activeSelf && !zone.m_TextGameOverWin.activeSelf);
    }
}
