/*
 * Drives the game end to end through text commands (click, hover, leave, mouse, press, release,
 * stick, wait) and then reads component fields, clone counts and playing sounds to check each
 * feature a player meets. The base constructor brings up the main menu before every test, so menu
 * tests act on it directly while level tests go through StartLevel or load a scene themselves. Run
 * and Frames already fail on any logged error, so the assertions here check only outcomes. Where a
 * state holds only briefly, Frames samples it after every frame instead of checking once at the
 * end.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary> One test a job of the game, each from the main menu as a player goes. </summary>
public class JobTests : GameTest
{
    [Fact]
    public void MenuPagesBackClickSoundAndQuit()
    {
        MainMenuController menu = Find<MainMenuController>();
        Run("click How To Play");
        Assert.True(menu.m_MenuHowToPlay.activeSelf);
        Assert.False(menu.m_MenuMain.activeSelf);
        // Sound only matches a source that is still playing, so the click must still be audible
        // right after the Run that pressed the button.
        Assert.NotNull(Sound("click"));
        Run("click Back");
        Assert.True(menu.m_MenuMain.activeSelf);
        Assert.False(menu.m_MenuHowToPlay.activeSelf);
        Run("click Quit");
        // Quitting is seen through the QuitRequested flag rather than the process ending.
        Assert.True(StandIn.QuitRequested);
    }

    [Fact]
    public void LevelSelectShowsDetailsOnHoverAndPicksTheLevel()
    {
        MainMenuController menu = Find<MainMenuController>();
        Run("click Play");
        // The texts come from every TMP_Text under the button root in hierarchy order, so an extra
        // label there, or a reordering, breaks this match.
        Assert.Equal(new[] { "Outpost", "Flagship" }, menu.m_LevelButtonRoot.GetComponentsInChildren<TMP_Text>().Select(t => t.text));
        Run("hover Flagship");
        Assert.True(menu.m_LevelDetailPage.activeSelf);
        Assert.Equal("Flagship", menu.m_LevelTitleText.text);
        // Flagship is index 1 in m_Levels, the same place it holds in the button order checked
        // above.
        Assert.Equal(menu.m_Levels[1].m_Description, menu.m_LevelDescText.text);
        Assert.Same(menu.m_Levels[1].m_PreviewImage, menu.m_LevelImage.sprite);
        Assert.True(menu.m_LevelImage.gameObject.activeSelf);
        Run("leave");
        Assert.False(menu.m_LevelDetailPage.activeSelf);
        Run("click Outpost");
        // The stored level is the scene name, the button text with an L_ prefix.
        Assert.Equal("L_Outpost", SessionManager.SelectedLevel);
        Assert.True(menu.m_MenuShipSelect.activeSelf);
        Assert.False(menu.m_MenuLevelSelect.activeSelf);
    }

    [Fact]
    public void ShipSelectSpinsAPreviewAndStartsTheLevelWithTheShip()
    {
        MainMenuController menu = Find<MainMenuController>();
        Run("click Play", "click Flagship", "hover Interceptor");
        // Only the hovered button holds a spawned preview ship, so Single finds it and throws if
        // hovering left more than one.
        Transform preview = FindAll<ShipButtonController>().Single(b => b.m_ShipInstance != null).m_ShipInstance;
        Assert.Same(menu.m_ShipPreviewRoot, preview.parent);
        Assert.Equal("Interceptor", menu.m_ShipTitleText.text);
        Assert.Equal(menu.m_Ships[0].m_Description, menu.m_ShipDescText.text);
        float yaw = preview.eulerAngles.y;
        Run("wait 30");
        // Thirty frames must turn the preview about 20 degrees; Mathf.Repeat maps the difference
        // into 0 to 360 so a turn that wraps past 360, say from 350 to 10, still reads as 20.
        Assert.InRange(Mathf.Repeat(preview.eulerAngles.y - yaw, 360f), 19.5f, 20.5f);
        Run("leave", "wait 1");
        // Unity's overloaded == reports a destroyed object as null, which a plain null check would
        // miss, so this proves leaving destroyed the preview.
        Assert.True(preview == null);
        Assert.False(menu.m_ShipDetailPage.activeSelf);
        Run("click Gunship", "wait 1");
        // The level picked on one page and the ship picked on the next both reach the loaded
        // scene.
        Assert.Equal("L_Flagship", SceneManager.GetActiveScene().name);
        Assert.Equal("Gunship(Clone)", Player.name);
    }

    [Fact]
    public void MenuBackgroundRaidersFlyTheirPatrolLoopInDemoMode()
    {
        // The menu scene runs its own session, in demo mode, behind the menu pages.
        Assert.True(Session.m_DemoMode);
        ShipBrainAI raider = FindAll<ShipBrainAI>().First(ai => ai.name == "Raider A");
        PatrolPathNode node = raider.m_FirstPatrolNode;
        var reached = new bool[3];
        Frames(900, () =>
        {
            for (int i = 0; i < 3; i++)
            {
                // A flag is set only once the one before it is set, so all three being true proves
                // the raider reached its next two nodes in patrol order; node 0 counts at once and
                // the others need the raider within 3 units.
                reached[i] |= i == 0 || reached[i - 1] && Vector3.Distance(raider.transform.position, Next(node, i).transform.position) < 3f;
            }
        });
        Assert.All(reached, Assert.True);
        // Demo raiders fly without becoming alert, and no StarTile clones exist in the menu.
        Assert.False(raider.IsAlert);
        Assert.Equal(0, Count("StarTile"));
    }

    /// <summary>
    /// Follows m_NextNode the given number of steps; zero steps returns the node itself.
    /// </summary>
    private static PatrolPathNode Next(PatrolPathNode node, int steps) => steps == 0 ? node : Next(node.m_NextNode, steps - 1);

    [Fact]
    public void LevelStartSpawnsTheDefaultShipWithCameraReticleTilesAndMusic()
    {
        // Loading the scene directly skips ship selection, and the constructor has cleared
        // SelectedPlayer, so the level spawns its default ship, checked below as the Interceptor.
        SceneManager.LoadScene("L_Outpost");
        // The reticle is then expected on the y = 0 plane straight below the camera, so this mouse
        // position must be the centre of the view.
        Run("wait 1", "mouse 960 540", "wait 1");
        Assert.Equal("Interceptor(Clone)", Player.name);
        // Four ships in all: the player plus three AI ships.
        Assert.Equal(4, Session.AllShips.Count);
        Assert.Equal(3, Session.AIShips.Count);
        Assert.Equal(Player.m_Transform.position, Find<FollowCamera>().transform.position);
        Vector3 camera = Camera.main.transform.position;
        Assert.InRange(Vector3.Distance(Find<MouseReticle>().TargetPosition, new Vector3(camera.x, 0f, camera.z)), 0f, 0.01f);
        Assert.Equal(25, Count("StarTile"));
        Assert.Equal(25, Count("DustTile"));
        Assert.NotNull(Sound("music explore"));
    }

    [Fact]
    public void TheSessionListsShipsWhoseBrainsWakeAfterIt()
    {
        StartLevel();
        // The root stays inactive until both the new session and the copied raider are attached,
        // so they activate together, with the session added first.
        var scene = new GameObject("Later Scene");
        scene.SetActive(false);
        var node = new GameObject("Session");
        node.transform.SetParent(scene.transform, false);
        SessionManager session = node.AddComponent<SessionManager>();
        Ship raider = Object.Instantiate(ShipNamed("Raider C").gameObject, scene.transform).GetComponent<Ship>();
        scene.SetActive(true);
        Assert.Contains(raider, session.AIShips);
        Assert.DoesNotContain(null, session.AIShips);
        // Checked here because no Run follows the activation to do it.
        Assert.Empty(StandIn.Errors);
    }

    [Fact]
    public void FlightMovesSprintsTurnsAndPansTheCamera()
    {
        StartLevel();
        // A mouse far right of centre turns the ship to face about 90 degrees, and the camera
        // leads the player toward +x.
        Run("mouse 1800 540", "wait 60");
        Assert.InRange(Player.m_Transform.eulerAngles.y, 85f, 95f);
        Assert.True(Find<FollowCamera>().transform.position.x > Player.m_Transform.position.x + 1f);
        Run("press <Keyboard>/w", "wait 30");
        // W pushes the ship along world +z even though it now faces +x, so thrust follows world
        // axes, not the heading.
        Assert.True(Player.m_Rigidbody.linearVelocity.z > 3f);
        Transform camera = Camera.main.transform;
        Vector3 rest = camera.localPosition;
        Run("press <Keyboard>/leftShift", "wait 2");
        // Starting the boost moves the camera away from its rest position; 120 frames later it
        // must be back exactly.
        Assert.NotEqual(rest, camera.localPosition);
        Run("wait 120");
        Assert.Equal(rest, camera.localPosition);
        Assert.True(Sound("engine boost").volume > 0.4f);
        Assert.True(Player.GetComponentInChildren<EngineFlares>().m_BoostFlare[0].GetFloat("Throttle") > 0.9f);
        // Speed must pass 13 yet stay within half a unit of m_MaxLinearVelocity, so the cap holds
        // while boosting.
        Assert.InRange(Player.m_Rigidbody.linearVelocity.magnitude, 13f, Player.m_MaxLinearVelocity + 0.5f);
        // With the keys released, the right stick takes over turning; -1 on x swings the ship
        // round to about 270 degrees within 60 frames.
        Run("release <Keyboard>/w", "release <Keyboard>/leftShift", "stick <Gamepad>/rightStick -1 0", "wait 10");
        Assert.InRange(Player.m_Rigidbody.angularVelocity.magnitude, 0.1f, 7f);
        Run("wait 50");
        Assert.InRange(Player.m_Transform.eulerAngles.y, 265f, 275f);
    }

    [Fact]
    public void WeaponsChargeFireReloadAndTurretsFollowTheMouse()
    {
        StartLevel();
        Hardpoint gun = Player.Hardpoints.First(h => h.m_IsFixedMount);
        Hardpoint turret = Player.Hardpoints.First(h => !h.m_IsFixedMount);
        Run("stick <Gamepad>/rightStick 0 -1", "mouse 1800 540", "wait 30", "press <Mouse>/leftButton", "press <Mouse>/rightButton", "wait 6");
        // The fixed gun's cycle, counted in frames after the press: winding up at 6, firing by 16,
        // reloading by 46, with one glow spawned for the windup.
        Assert.Equal("charge-cold", ChargeBar(gun));
        Assert.Equal(1, gun.GetComponentsInChildren<Transform>().Count(t => t.name == "ChargeGlow(Clone)"));
        Run("wait 10");
        Assert.Equal("firing", ChargeBar(gun));
        Run("wait 30");
        Assert.Equal("reload-cold", ChargeBar(gun));
        Projectile[] shots = FindAll<Projectile>();
        Assert.True(shots.Length >= 3);
        // Every live shot, from either hardpoint, must travel at 40 or more.
        Assert.All(shots, shot => Assert.True(shot.GetComponent<Rigidbody>().linearVelocity.magnitude >= 40f));
        Assert.True(Player.m_Rigidbody.linearVelocity.z > 0.2f);
        Run("wait 60");
        Assert.True(Count("Reloaded") >= 1);
        Vector3 aim = (Find<MouseReticle>().TargetPosition - turret.transform.position).normalized;
        // The turret barrel must point within 10 degrees of the reticle's world target.
        Assert.InRange(Vector3.Angle(Barrel(turret).forward, aim), 0f, 10f);
    }

    [Fact]
    public void ProjectileHitDamagesPushesAndLeavesAnImpact()
    {
        StartLevel();
        Destructible rock = Asteroid("B");
        // Screen y grows upward in Unity, so a point near the top of the screen aims the ship's
        // gun forward along +z, the way asteroid B is pushed.
        Run("mouse 960 1000", "press <Mouse>/leftButton", "wait 30");
        Assert.InRange(rock.Health, 11f, 13f);
        Assert.True(rock.m_Rigidbody.linearVelocity.z > 0f);
        Assert.Equal(1, Count("Impact"));
        Assert.Equal(2, FindAll<Projectile>().Length);
    }

    [Fact]
    public void DestructionExplodesWithDebrisUnlessInvulnerable()
    {
        StartLevel();
        Destructible rock = Asteroid("B");
        Destructible invulnerable = Asteroid("C");
        Run("mouse 960 1000", "press <Mouse>/leftButton", "wait 60", "release <Mouse>/leftButton", "wait 1");
        Assert.True(rock.IsDead);
        Assert.False(rock.gameObject.activeSelf);
        Assert.Equal(1, Count("Explosion"));
        Assert.Equal(1, Count("Debris"));
        Assert.NotNull(Sound("explosion"));
        // Debris chunks are children of the Debris clone; the first one must have moved after 30
        // frames.
        Transform chunk = FindAll<Transform>().First(t => t.name == "Debris(Clone)").GetChild(0);
        Vector3 start = chunk.position;
        Run("wait 30");
        Assert.NotEqual(start, chunk.position);
        Assert.Equal(1, Count("Smoke"));
        Run("wait 180");
        // Within 210 frames of the kill, both the debris and the explosion clones have been
        // removed.
        Assert.Equal(0, Count("Debris") + Count("Explosion"));

        // The gamepad stick aims up and left, toward the invulnerable asteroid C, and the right
        // trigger fires.
        Run("stick <Gamepad>/rightStick -0.78 0.62", "wait 30", "press <Gamepad>/rightTrigger");
        int impacts = 0;
        // Impact clones are short-lived, so the count is sampled every frame and the running
        // maximum is kept, proving at least one hit landed while C kept full health.
        Frames(150, () => impacts = Mathf.RoundToInt(Mathf.Max(impacts, Count("Impact"))));
        Assert.True(impacts >= 1);
        Assert.Equal(invulnerable.m_MaxHealth, invulnerable.Health);
    }

    [Fact]
    public void AIDetectsThePlayerAlertsAllAndFightsToCombatMusic()
    {
        StartLevel("Flagship");
        Ship flagship = ShipNamed("Flagship");
        var indicator = flagship.GetComponentInChildren<PixelPlay.OffScreenIndicator.IndicatorTarget>();
        // The flagship's off-screen box indicator is already active when the level starts.
        Assert.True(indicator.enabled && indicator.NeedBoxIndicator);
        MovePlayer(0f, 42f);
        bool warned = false;
        // The flag latches only in a frame where a ReticleHostile clone exists and every AI ship
        // is alert, so both must hold at the same time.
        Frames(300, () => warned |= Count("ReticleHostile") > 0 && Session.AIShips.Any(s => !((ShipBrainAI)s.Brain).IsAlert) == false);
        Assert.All(Session.AIShips, ship => Assert.True(((ShipBrainAI)ship.Brain).IsAlert));
        Assert.True(warned);
        Assert.Contains(FindAll<Projectile>(), shot => shot.Owner != Player);
        Assert.True(Sound("music combat").volume > 0.07f);
        // Combat music replaces explore music rather than playing alongside it.
        Assert.Null(Sound("music explore"));
        Assert.True(Player.Health < Player.m_MaxHealth);
    }

    [Fact]
    public void PlayerHealthRegeneratesAfterACleanTimeAndDrivesTheVignette()
    {
        StartLevel();
        // TryGet reads the URP Vignette override from the scene volume's profile.
        Find<UnityEngine.Rendering.Volume>().profile.TryGet(out Vignette vignette);
        Player.TakeDamage(150f);
        Run("wait 2");
        // The vignette intensity is compared rounded to two decimals.
        Assert.Equal(0.3f, vignette.intensity.value, 2);
        Run("wait 170");
        // Health is still exactly 150 after 172 frames, so regeneration waits out a damage-free
        // delay before starting.
        Assert.Equal(150f, Player.Health);
        Run("wait 60");
        // The next 60 frames must add between 3 and 15 health.
        Assert.InRange(Player.Health, 153f, 165f);
        Run("wait 1200");
        Assert.Equal(Player.m_MaxHealth, Player.Health);
        Assert.Equal(0f, vignette.intensity.value, 2);
    }

    [Fact]
    public void KillingTheObjectiveLetsThePlayerLeaveAndWin()
    {
        StartLevel("Flagship");
        SessionZoneManager zone = Find<SessionZoneManager>();
        // Kill takes effect without a frame passing, so the sound and the objective panel are
        // checked before any Run.
        ShipNamed("Flagship").Kill();
        Assert.NotNull(Sound("critical kill"));
        Assert.True(zone.m_PanelObjectiveComplete.activeSelf);
        MovePlayer(0f, -100f);
        Run("wait 2");
        // At z -100 the leave panel shows with its OK text, since the objective is done.
        Assert.True(zone.m_PanelLeave.activeSelf && zone.m_TextLeaveOK.activeSelf && !zone.m_TextLeaveWarning.activeSelf);
        MovePlayer(0f, -150f);
        Run("wait 2");
        // Going further out to z -150 ends the level as a win, closes the other panels and leaves
        // the player alive.
        Assert.True(zone.m_PanelGameOver.activeSelf && zone.m_TextGameOverWin.activeSelf);
        Assert.False(zone.m_PanelLeave.activeSelf || zone.m_PanelObjectiveComplete.activeSelf || Player.IsDead);
    }

    [Fact]
    public void ReturnToMenuLoadsTheMenuAndOneShotSoundsGoOn()
    {
        StartLevel("Flagship");
        ShipNamed("Flagship").Kill();
        MovePlayer(150f, 0f);
        // Moving 150 units out on x also ends the level, bringing up the Return To Menu button two
        // frames later.
        Run("wait 2", "click Return To Menu", "wait 1");
        Assert.Equal("L_MainMenu", SceneManager.GetActiveScene().name);
        Assert.True(Find<MainMenuController>().m_MenuMain.activeSelf);
        // The kill sound started in the level is still playing after the menu scene loads.
        Assert.NotNull(Sound("critical kill"));
    }
}
