/*
 * Plays the game end to end, one scenario per test: each starts a fresh world with Harness
 * (aliased H), setting saved prefs in the callback where needed, then drives it with the player's
 * command strings (tap, set, stick, look, console) and with Host.Step or H.Wait. Checks read scene
 * objects found by name, saved PlayerDataManager values, log lines and the MessageBox queue, and a
 * null lookup is used to mean an object is hidden or gone. The helpers build on the same host:
 * Zombie takes one enemy from the RespawnManager pool at a chosen spot, Walk holds the stick until
 * a depth is reached, and Loaded steps until the gameplay scene has loaded.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;
using H = Tests.Harness;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>
    /// One test per job of shared/JOBS.md: the game started through the host's scenes and driven
    /// with the player's commands.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Looks a label up by object name and gives null when none is found, so Text(name).text
        /// throws rather than reading a missing label.
        /// </summary>
        static Text Text(string name)
        {
            GameObject go = H.Obj(name);
            return go != null ? go.GetComponent<Text>() : null;
        }

        /// <summary>
        /// Reaches the audio mixer through its Master group; FindObjectsOfTypeAll also returns
        /// assets and inactive objects, and First throws if no group has that name.
        /// </summary>
        static AudioMixer Mixer()
        {
            return Resources.FindObjectsOfTypeAll<AudioMixerGroup>().First(g => g.name == "Master").audioMixer;
        }

        /// <summary>A zombie of the pool spawned at a point (as the spawn steps do), through its first Start.</summary>
        static AI_Agent_Enemy Zombie(Vector3 at)
        {
            // A temporary point named TestPoint, because SpawnAtPoint picks its point by name.
            GameObject point = new GameObject("TestPoint");
            point.transform.position = at;
            RespawnManager pool = RespawnManager.GetInstance();
            // The pool is copied before the spawn: a spawned enemy leaves EnemiesPool, so the one
            // object missing afterwards is the new zombie, and Single fails if the spawn took none
            // or several.
            GameObject[] before = pool.EnemiesPool.ToArray();
            pool.SpawnAtPoint("TestPoint");
            // The point is only needed for the spawn call itself.
            Object.Destroy(point);
            AI_Agent_Enemy zombie = before.Except(pool.EnemiesPool).Single().GetComponent<AI_Agent_Enemy>();
            // One step runs the zombie's first Start before the test handles it.
            Host.Step();
            return zombie;
        }

        /// <summary>Pushes the stick forward until the player is past Z (or input is off).</summary>
        static void Walk(float z)
        {
            // Up to 300 steps; the loop also ends when input is switched off, so a walk into a
            // trigger that takes control does not run on.
            Transform player = H.Obj("Player").transform;
            H.Run("stick 0 1");
            for (int i = 0; i < 300 && player.position.z < z && InputAxisWrapper.EnableInput; i++)
            {
                Host.Step();
            }
            // The stick is released and one more step lets the stop take effect.
            H.Run("stick 0 0");
            Host.Step();
        }

        /// <summary>Plays until the gameplay scene has loaded beside the level.</summary>
        static void Loaded()
        {
            // Up to 200 steps until LoadGameplayComponent reports the gameplay scene loaded; one
            // more step follows so that scene's objects start.
            for (int i = 0; i < 200 && (H.Find<LoadGameplayComponent>() == null || !H.Find<LoadGameplayComponent>().isLoaded); i++)
            {
                Host.Step();
            }
            Host.Step();
        }

        /// <summary>The messages queued or showing.</summary>
        static System.Collections.Generic.List<MessageBox.Message> Queue()
        {
            // The live list, not a copy: each read shows what is queued or showing at that time.
            return H.Field<System.Collections.Generic.List<MessageBox.Message>>(H.Find<MessageBox>(), "Messages");
        }

        [Fact]
        public void Job01_Start()
        {
            // VersionInfo asks for the package once a process; a test is a fresh app start.
            typeof(VersionInfo).GetField("FirstRun", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
            // The screen size goes in the prefs callback so quality detection at start sees it.
            H.Start(() => { Host.ScreenWidth = 800; Host.ScreenHeight = 480; });
            H.Wait(1);
            // After a second the PlayServices loader has closed.
            Assert.False(H.Field<GameObject>(H.Find<PlayServices>(), "Loader").activeSelf);
            Assert.True(H.Logged("Analytics: view Main Menu"));
            // An 800 px screen is the weakest factor: Medium, saved and applied.
            Assert.Equal((int)GraphicsOptimizer.Performance.Medium, PlayerDataManager.QualityLevel);
            // Medium lowers the texture limit by one step.
            Assert.Equal(1, QualitySettings.masterTextureLimit);
            // The version label reads as v, two numbers and a build number, such as v1.2 build 34.
            Assert.Matches(@"^v\d+\.\d+ build \d+$", Text("Version").text);
            // With no saved checkpoint the menu offers NewGame and hides Continue; the second
            // start below saves checkpoint 1 and gets the reverse.
            Assert.NotNull(H.Obj("NewGame"));
            Assert.Null(H.Obj("Continue"));
            // One of the two players, remembered; its playlist spreads the roll and plays from the top.
            MusicPlayer music = H.Find<MusicPlayer>();
            Assert.Single(Object.FindObjectsOfType<MusicPlayer>());
            // The chosen player's name ends with the index saved as the last soundtrack.
            Assert.Equal("MusicPlayer" + PlayerDataManager.LastSountrack, music.name);
            // Each roll entry adds its track RepeatCount times, so entries repeated 2 and 3 times
            // give a playlist of 5.
            Assert.Equal(music.Roll.Sum(r => r.RepeatCount), music.Playlist.Count);
            // Some source plays the first playlist track and has moved past its start.
            Assert.Contains(music.GetComponents<AudioSource>(), a => a.isPlaying && a.clip == music.Playlist[0] && a.time > 0f);
            // A single player is taken again, even when it played last.
            PlayerDataManager.LastSountrack = 0;
            // A Music parent with ShowRndChildren and one inactive child builds the single-player
            // case from scratch.
            GameObject only = new GameObject("OnlyPlayer");
            only.SetActive(false);
            only.transform.SetParent(new GameObject("Music").transform);
            only.transform.parent.gameObject.AddComponent<ShowRndChildren>();
            // The step runs on a background thread joined with a 5 second limit, so a choice that
            // never returns fails the test instead of hanging the run; IsBackground keeps a stuck
            // thread from holding the process open.
            System.Threading.Thread step = new System.Threading.Thread(() => Host.Step()) { IsBackground = true };
            step.Start();
            Assert.True(step.Join(5000));
            // The only child is activated although it was the last one played.
            Assert.True(only.activeSelf);

            // A fresh start with checkpoint 1 saved.
            H.Start(() => PlayerDataManager.CurrentLevelCheckpoint = 1);
            Assert.Null(H.Obj("NewGame"));
            Assert.NotNull(H.Obj("Continue"));
        }

        [Fact]
        public void Job02_NewGame()
        {
            // Saved health 40 and 3 grenades show that a new game resets them.
            H.Start(() => { PlayerDataManager.Health = 40; PlayerDataManager.Grenades = 3; });
            // The loader's progress slider, read through PlayServices' private field.
            Slider progress = H.Field<Slider>(H.Find<PlayServices>(), "slider");
            H.Run("tap Levels_Manager.NewGame");
            // The loader's bar shows while _MainGameplay loads beside the story level.
            bool shown = false;
            // Up to 100 steps; shown stays true once any step saw the bar active with progress
            // above zero.
            for (int i = 0; i < 100 && (H.Find<LoadGameplayComponent>() == null || !H.Find<LoadGameplayComponent>().isLoaded); i++)
            {
                Host.Step();
                shown |= progress.isActiveAndEnabled && progress.value > 0f;
            }
            // One more step after loading, as Loaded does.
            Host.Step();
            Assert.True(shown);
            Assert.False(H.Field<GameObject>(H.Find<PlayServices>(), "Loader").activeSelf);
            Assert.NotNull(H.Find<ScriptEditor>());
            // A new game saves full health 100, no grenades and level 0.
            Assert.Equal(new[] { 100, 0, 0 }, new[] { PlayerDataManager.Health, PlayerDataManager.Grenades, PlayerDataManager.CurrentLevel });
            GameObject player = H.Obj("Player");
            Assert.True(player.GetComponent<CharacterController>().isGrounded);
            // The controller stands on the floor with its origin 0.9 above it, to two decimals.
            Assert.Equal(0.9f, player.transform.position.y, 2);
            Agent_Human human = H.Find<Agent_Human>();
            // The default loadout, identified by each item's GoogleIAPKey name.
            Assert.Equal(new[] { "defaultLightWeapon", "defaultHeavyWeapon", "defaultMedkit", "defaultGrenade" },
                new[] { human.WeaponSlots[0].SlotWeapon, human.WeaponSlots[1].SlotWeapon, human.Medkit, human.Grenade }.Select(w => w.GoogleIAPKey.ToString()));
            // The HUD starts on the pistol: 12 in the clip, unlimited spare ammo shown as ∞, and
            // 100 health.
            Assert.Equal(new[] { "12", "∞", "Pistol", "100" }, new[] { "Clip", "Ammo", "WeaponName", "Health" }.Select(n => Text(n).text));
            Assert.Same(human.WeaponSlots[0].SlotWeapon.WeaponIcon, human.WeaponIcon.sprite);
            // With no medkit or grenade held, their HUD items are absent.
            Assert.Null(H.Obj("Medkit"));
            Assert.Null(H.Obj("Grenade"));
            RespawnManager pool = RespawnManager.GetInstance();
            // The pool holds 10 enemies per prefab under Resources/New, such as 30 for 3 prefabs,
            // all inactive and each registered as one NewAI unit.
            Assert.Equal(Resources.LoadAll("New").Length * 10, pool.EnemiesPool.Count);
            Assert.All(pool.EnemiesPool, z => Assert.False(z.activeSelf));
            Assert.Equal(pool.EnemiesPool.Count, NewAI.GetInstance().AIUnits.Count);
            // No error or exception has been logged since the start.
            Assert.Empty(H.Errors());
        }

        [Fact]
        public void Job03_MoveAndLook()
        {
            H.Level(0, () => PlayerDataManager.Tutorial = false);
            Transform player = H.Obj("Player").transform, gun = H.Obj("Gun Camera").transform;
            H.Run("stick 0 1");
            // Half a second into the walk the gun camera has moved off its rest.
            H.Wait(0.5f);
            Assert.NotEqual(0f, gun.localPosition.y);
            H.Wait(0.5f);
            // The stick was held for one second in all, so the player should have covered about
            // 4.2 m from the start.
            H.Run("stick 0 0");
            // 4.2 m/s with the pistol (weight 2).
            Assert.InRange(player.position.z, 3.8f, 4.4f);
            H.Wait(0.5f);
            // Half a second after stopping, the gun camera is back at exactly zero.
            Assert.Equal(Vector3.zero, gun.localPosition);
            // Half a second of look input turns the player 20 to 60 degrees and tilts the camera
            // 10 to 40 degrees on x.
            H.Run("look 100 -50");
            H.Wait(0.5f);
            H.Run("look 0 0");
            Assert.InRange(player.eulerAngles.y, 20f, 60f);
            Assert.InRange(Camera.main.transform.localEulerAngles.x, 10f, 40f);
            // Backing off the end of the floor: a fall of 3 m hurts.
            Agent_Human human = H.Find<Agent_Human>();
            // Three seconds backwards take the player over the floor's end.
            H.Run("stick 0 -1");
            H.Wait(3f);
            H.Run("stick 0 0");
            H.Wait(1f);
            // The fall is logged once, with its height of 3.8.
            Assert.Single(H.Lines("Fall 3.8"));
            // It costs 10 to 20 health, and the HUD label shows the new value.
            Assert.InRange(human.Health, 80, 90);
            Assert.Equal(human.Health.ToString(), Text("Health").text);
        }

        [Fact]
        public void Job04_Shoot()
        {
            H.Level(0, () => PlayerDataManager.Tutorial = false);
            StatisticsManager stats = StatisticsManager.GetInstance();
            // A zombie 3 m straight ahead, level with the shot.
            Zombie(new Vector3(0, 0, 3));
            H.Run("tap Agent_Human.StartFire");
            H.Wait(0.5f);
            H.Run("tap Agent_Human.EndFire");
            // A level shot is a head shot: one kills.
            Assert.Equal(new[] { 1, 1, 1 }, new[] { stats.Kills, stats.Hits, stats.HeadShots });
            // The clip label counts down by shots fired, such as 12 - 3 = 9 after three shots.
            Assert.Equal((12 - stats.Shots).ToString(), Text("Clip").text);
            H.Run("tap Agent_Human.Reload");
            // Reload refills the clip within 1.6 s.
            H.Wait(1.6f);
            Assert.Equal("12", Text("Clip").text);

            H.Run("tap Agent_Human.NextWeapon");
            H.Wait(1.2f);
            // The heavy slot holds the shotgun: 6 shells loaded and 30 spare.
            Assert.Equal(new[] { "Shotgun", "6", "30" }, new[] { "WeaponName", "Clip", "Ammo" }.Select(n => Text(n).text));
            // The empty clip reloads from the spare shells.
            H.Run("tap Agent_Human.StartFire");
            // Four seconds of fire empty the clip.
            H.Wait(4f);
            H.Run("tap Agent_Human.EndFire");
            H.Wait(3f);
            // The reload takes 6 from the spare shells, leaving 30 - 6 = 24.
            Assert.Equal(new[] { "6", "24" }, new[] { "Clip", "Ammo" }.Select(n => Text(n).text));
            H.Run("tap Agent_Human.PrevWeapon");
            H.Wait(1.6f);
            // Switching back to the pistol takes under 1.6 s.
            Assert.Equal("Pistol", Text("WeaponName").text);

            // Auto fire shoots at a zombie in front without the button.
            H.Run("tap UIManager._PauseShow", "tap UIManager._SettingsShow");
            // Settings open from the pause menu, as a player reaches them.
            H.Wait(0.1f);
            H.Run("set Auto fire on", "tap UIManager._SettingsHide", "tap UIManager._PauseHide");
            // The second zombie, 6 m away, dies without the fire button, for two kills in all.
            Zombie(new Vector3(0, 0, 6));
            H.Wait(1f);
            Assert.Equal(2, stats.Kills);
        }

        [Fact]
        public void Job05_GrenadeLauncherMedkitFlashlight()
        {
            // Prefs give one grenade and the rifle as heavy weapon with a launcher grenade saved
            // for it, and mark the rifle and the launcher as owned in the purchase manager.
            H.Level(0, () =>
            {
                PlayerDataManager.Tutorial = false;
                PlayerDataManager.Grenades = 1;
                PlayerDataManager.HeavyWeapon = "weapon_rifle";
                PlayerDataManager.SetPrefs("weapon_rifle_grenade", 1);
                AndroidInAppPurchaseManager.Instance.TestMarkOwned("weapon_rifle");
                AndroidInAppPurchaseManager.Instance.TestMarkOwned("attachment_grenade_launcher");
            });
            Agent_Human human = H.Find<Agent_Human>();
            // Walking over the pickups collects a battery, a grenade and a medkit.
            H.Run("stick 0 1");
            // One second of walking picks up the pickups in the way.
            H.Wait(1f);
            H.Run("stick 0 0");
            // A battery fills the flashlight to 60, a grenade makes 1 + 1 = 2, and a medkit makes
            // 1.
            Assert.Equal(60, human.Flashlight.Ammo);
            Assert.Equal(new[] { "2", "1" }, new[] { "Grenades", "Medkits" }.Select(n => Text(n).text));
            // The console command and the HUD button toggle the same light: on, then off.
            H.Run("console FlashlightToggle");
            Assert.True(human.Flashlight.Light.enabled);
            H.Run("tap Agent_Human.FlashlightToggle");
            Assert.False(human.Flashlight.Light.enabled);

            // The hand grenade kills the zombie (turned away) it lands by, and hurts the player near.
            Vector3 ahead = H.Obj("Player").transform.position + new Vector3(0, -0.9f, 5);
            // The point is 5 m ahead at floor level, since the player's origin is 0.9 above the
            // floor.
            AI_Agent_Enemy standing = Zombie(ahead);
            // Turned to face along z, away from the player, and with its NavMeshAgent off below,
            // so it stays where the grenade lands.
            standing.transform.rotation = Quaternion.identity;
            standing.GetComponent<NavMeshAgent>().enabled = false;
            H.Run("tap Agent_Human.ThrowGrenade");
            H.Wait(4f);
            // Four seconds later the blast has made the first kill and left the nearby player with
            // 1 to 10 health.
            Assert.Equal(1, StatisticsManager.GetInstance().Kills);
            Assert.InRange(human.Health, 1, 10);
            H.Run("tap Agent_Human.UseMedkit");
            H.Wait(2.5f);
            // The medkit overheals to 110 to 120, and with none left its HUD item is gone.
            Assert.InRange(human.Health, 110, 120);
            Assert.Null(H.Obj("Medkit"));

            // The rifle's launcher fires the last grenade, which explodes where it hits.
            H.Run("tap Agent_Human.NextWeapon");
            // After the switch the rifle is in hand.
            H.Wait(1.6f);
            // The rifle carries the saved launcher grenade.
            Assert.True(human.CurrentWeapon.HasGrenade);
            // A second zombie 5 m beyond the first spot, also turned away.
            Zombie(ahead + new Vector3(0, 0, 5)).transform.rotation = Quaternion.identity;
            H.Run("tap Agent_Human.ThrowGrenade");
            H.Wait(1f);
            // The launcher grenade explodes within a second for the second kill, and with none
            // left the grenade HUD item is gone.
            Assert.Equal(2, StatisticsManager.GetInstance().Kills);
            Assert.Null(H.Obj("Grenade"));
        }

        [Fact]
        public void Job06_Zombies()
        {
            H.Level(0, () => PlayerDataManager.Tutorial = false);
            SpawnPont[] points = Object.FindObjectsOfType<SpawnPont>();
            Assert.InRange(points.Length, 1, 15);
            // Each point's limit is its Hardness times 7, cut to a whole number and at least 1:
            // Hardness 0.5 gives 3, and Hardness 0.1 gives 0 and so 1.
            Assert.All(points, p => Assert.Equal(Mathf.Max((int)(p.Hardness * 7), 1), p.spawnlimit));
            // One that sees the bystander goes and eats it.
            AI_Agent_Enemy eater = Zombie(new Vector3(2, 0, 25));
            // Turned along z, the zombie at (2, 0, 25) faces the survivor.
            eater.transform.rotation = Quaternion.identity;
            H.Wait(7f);
            // Within 7 s it has picked the survivor as prey.
            Assert.True(H.Logged("AI_Agent Survivor is prey now"));
            // The others spawned asleep at the points within the active area, out of the player's sight.
            Vector3 eye = Camera.main.transform.position;
            // The other active units; the eater is left out.
            var units = NewAI.GetInstance().AIUnits.Where(u => u.isActive && u.Unit != eater.gameObject).ToList();
            Assert.NotEmpty(units);
            foreach (NewAI.AIUnit u in units)
            {
                Vector3 at = u.Unit.transform.position;
                // Each stands exactly on a spawn point within 26 m of the camera.
                Assert.Contains(points, p => p.transform.position == at && Vector3.Distance(p.transform.position, eye) < 26f);
                // A ray from the camera toward a point 1 m above the unit hits something before
                // reaching it, so the unit is out of sight.
                Assert.True(Physics.Raycast(eye, at + Vector3.up - eye, Vector3.Distance(at + Vector3.up, eye)));
                // All of them sleep until something wakes them.
                Assert.Equal(NewAI.AIUnitState.Sleep, u.State);
            }
            // A shot is heard: the near ones come, see the player, chase and bite.
            H.Run("tap Agent_Human.StartFire");
            // A fifth of a second of fire is the noise.
            H.Wait(0.2f);
            H.Run("tap Agent_Human.EndFire");
            H.Wait(0.5f);
            // Half a second later at least one of them walks.
            Assert.Contains(units, u => u.State == NewAI.AIUnitState.Walk);
            // Up to 25 s (50 waits of 0.5 s) until the first bite.
            for (int i = 0; i < 50 && StatisticsManager.GetInstance().Bites == 0; i++)
            {
                H.Wait(0.5f);
            }
            Assert.True(H.Find<Agent_Human>().Health < 100);
            // A unit still chasing after the bite.
            NewAI.AIUnit biter = units.First(u => u.State == NewAI.AIUnitState.Chase);
            // Killed, it burns and goes back to the pool.
            AI_Agent_Enemy zombie = biter.Unit.GetComponent<AI_Agent_Enemy>();
            // A hit of 100 kills it within one step.
            zombie.SendMessage("Hit", 100);
            Host.Step();
            Assert.Equal(NewAI.AIUnitState.Dead, biter.State);
            H.Wait(1.2f);
            // 1.2 s later its burn shader value has begun (between 0.01 and 1) and fire sparks
            // show.
            Assert.InRange(zombie.GetComponentInChildren<SkinnedMeshRenderer>().material.GetFloat("_Value"), 0.01f, 1f);
            Assert.NotNull(H.Obj("FireSparks"));
            H.Wait(1f);
            // After another second it is inactive and back in the pool for reuse.
            Assert.False(zombie.gameObject.activeSelf);
            Assert.Contains(zombie.gameObject, RespawnManager.GetInstance().EnemiesPool);
        }

        [Fact]
        public void Job07_DamageAndDeath()
        {
            // One medkit saved, to be used at full health.
            H.Level(0, () => { PlayerDataManager.Tutorial = false; PlayerDataManager.Medkit = 1; });
            Agent_Human human = H.Find<Agent_Human>();
            // A medkit at full health overheals; over the base health it drains a point a second.
            H.Run("tap Agent_Human.UseMedkit");
            // A second after use the medkit's heal has been applied.
            H.Wait(1f);
            int healed = human.Health;
            Assert.InRange(healed, 110, 120);
            H.Wait(3f);
            // Three seconds drain about 3 points; 2 to 4 allows for frame timing.
            Assert.InRange(human.Health, healed - 4, healed - 2);
            // A hit while overhealed starts no second drain.
            human.TakeDamage(5);
            // After the hit of 5 the drain keeps its rate of about one a second, so 3 s again cost
            // 2 to 4.
            int hit = human.Health;
            H.Wait(3f);
            Assert.InRange(human.Health, hit - 4, hit - 2);
            // A zombie 3 m ahead; up to 60 steps until it bites, then one more so the damage
            // overlay is shown.
            Zombie(new Vector3(0, 0, 3));
            for (int i = 0; i < 60 && StatisticsManager.GetInstance().Bites == 0; i++)
            {
                Host.Step();
            }
            Host.Step();
            Assert.True(human.DamageUI.activeSelf);
            // The overlay's alpha sits between 0.5 and 1 right after a bite.
            Assert.InRange(human.DamageUI.GetComponent<Image>().material.GetColor("_Color").a, 0.5f, 1f);
            // Up to 20 s (40 waits of 0.5 s) for the player to die.
            for (int i = 0; i < 40 && human.Health > 0; i++)
            {
                H.Wait(0.5f);
            }
            // On death the title shows, the gun camera goes, and the game-over screen is not up
            // yet.
            Assert.Equal("You are dead", Text("DieUITitle").text);
            Assert.Null(H.Obj("Gun Camera"));
            Assert.Null(H.Obj("GameOver"));
            // 5.5 s later the statistics screen shows zeros, since the player never fired.
            H.Wait(5.5f);
            Assert.NotNull(H.Obj("GameOver"));
            Assert.Equal(new[] { "0", "0", "0%" }, new[] { "Kills", "Shots", "Accuracy" }.Select(n => Text(n).text));
            // The time reads 0 minutes and two-digit seconds, so the death came inside the first
            // minute.
            Assert.Matches(@"^0:[0-5]\d$", Text("Time").text);
            // Every zombie is gone from the scene.
            Assert.Empty(Object.FindObjectsOfType<AI_Agent_Enemy>());
        }

        [Fact]
        public void Job08_Interact()
        {
            // The arena: its barricade starts broken.
            H.Level(3, () => PlayerDataManager.Tutorial = false);
            // The arena is loaded, where the barricade starts broken.
            InteractionManager im = H.Find<InteractionManager>();
            // Teleports the player to x -1 at standing height and the given z, then waits a tenth
            // of a second for the nearest target to be picked.
            Action<float> go = z =>
            {
                H.Obj("Player").transform.position = new Vector3(-1f, 0.9f, z);
                H.Wait(0.1f);
            };
            // At z 5 the office door is offered for opening.
            go(5f);
            Assert.Equal("Open", im.Description.text);
            // The closed door holds the player.
            H.Run("stick 0 1");
            // One second of walking toward the door.
            H.Wait(1f);
            H.Run("stick 0 0");
            // The walk ends at 5.4 to 5.5, where the closed door stops the player.
            Assert.InRange(H.Obj("Player").transform.position.z, 5.4f, 5.5f);
            H.Run("tap InteractionManager.Interact");
            H.Wait(1.2f);
            // 1.2 s after Interact the door has swung to 90 degrees, within 1.
            Assert.Equal(90f, H.Obj("Door_Office").transform.Find("Door").localEulerAngles.y, 1);
            // Its NavMeshObstacle is off once open, and the button now offers Close.
            Assert.False(H.Obj("Door_Office").GetComponent<NavMeshObstacle>().enabled);
            Assert.Equal("Close", im.Description.text);

            // The terminal moves the level script on (it opens the office door).
            go(22f);
            // At z 22 the terminal offers Use.
            Assert.Equal("Use", im.Description.text);
            H.Run("tap InteractionManager.Interact");
            H.Wait(1.2f);
            // Its use runs the script's Open Door_Office step, and no interaction is offered after
            // it.
            Assert.True(H.Logged("ScriptEditor Open Door_Office"));
            Assert.False(im.button.gameObject.activeSelf);

            // The elevator is called: it comes after its delay, then its doors slide open.
            go(37f);
            // At z 37 the elevator offers Call, and calling queues a wait message.
            Assert.Equal("Call", im.Description.text);
            H.Run("tap InteractionManager.Interact");
            H.Wait(0.5f);
            Assert.Contains(Queue(), m => m.MessageText == "Wait until the elevator arrives");
            Transform left = H.Obj("DoorLeft").transform;
            float closed = left.localPosition.y;
            H.Wait(4f);
            // At 4.5 s the left door has not moved, so the elevator is still on its way.
            Assert.Equal(closed, left.localPosition.y);
            H.Wait(2f);
            // By 6.5 s it has arrived and the door sits at its open height yopen.
            Assert.Equal(H.Find<InteractionTarget_Door_Slide>().yopen, left.localPosition.y);

            // Held for its fill time, the broken barricade is built; a zombie coming through the window attacks it.
            InteractionTarget_Barricade barricade = H.Find<InteractionTarget_Barricade>();
            go(11f);
            Assert.Equal("Construct", im.Description.text);
            // At z 11 the barricade offers Construct and is still in its destroyed state.
            Assert.True(barricade.Destroyed.activeSelf);
            H.Run("tap InteractionManager.Interact");
            H.Wait(1f);
            // During the hold the button is disabled, the cog shows and the fill is at 0.3 to 0.7
            // after one second.
            Assert.False(im.button.interactable);
            Assert.True(im.Cog.gameObject.activeSelf);
            Assert.InRange(im.Progress.fillAmount, 0.3f, 0.7f);
            H.Wait(1.2f);
            // By 2.2 s the barricade is whole and its AI_Agent is back at 100 health.
            Assert.True(barricade.Full.activeSelf);
            Assert.Equal(100, barricade.GetComponent<AI_Agent>().Health);
            // A zombie spawned outside the window at x -10 takes the barricade as its target.
            AI_Agent_Enemy zombie = Zombie(new Vector3(-10f, 0f, 11f));
            Assert.Same(barricade.gameObject, zombie.CurrentTarget);
            H.Wait(12f);
            // Within 12 s it has bitten it; if not, the message says where the zombie stopped.
            Assert.True(barricade.GetComponent<AI_Agent>().Health < 100, "barricade not bitten; zombie stopped at " + zombie.transform.position);
        }

        [Fact]
        public void Job09_GoalLevelsAndArena()
        {
            H.Level(1, () => PlayerDataManager.Tutorial = false);
            // The briefing pauses the game until its Start.
            Assert.Equal(0f, Time.timeScale);
            // Level 1's briefing holds the game at time scale 0.
            Assert.Equal("Parking", Text("BriefingTitle").text);
            // The briefing text is the TextAsset named after the level and the language code, here
            // Parking en.
            Assert.Equal(Resources.Load<TextAsset>("Parking en").text, Text("BriefingText").text);
            H.Run("tap ShowHideList.ShowHide");
            H.Wait(1.1f);
            // A second after Start the briefing is gone.
            Assert.Null(H.Obj("Briefing"));
            Assert.Equal("10", Text("KillsLeft").text);
            // Ten zombies, each spawned and killed at once with a hit of 100.
            for (int i = 0; i < 10; i++)
            {
                Zombie(new Vector3(3, 0, 30)).SendMessage("Hit", 100);
            }
            // The counter runs from 10 to 0, the goal completes and the game slows to time scale
            // 0.2.
            Assert.Equal("0", Text("KillsLeft").text);
            Assert.Equal("Goal Complete", Queue().Last().MessageText);
            Assert.Equal(0.2f, Time.timeScale);
            H.Wait(5.5f);
            // 5.5 s later the level-complete screen shows.
            Assert.NotNull(H.Obj("LevelComplete"));

            // The arena: a marker with its distance, then waves of generated goals.
            H.Level(3, () => PlayerDataManager.Tutorial = false);
            // The new arena runs at normal speed again.
            Assert.Equal(1f, Time.timeScale);
            Transform target = ObjectiveManager.Target;
            GameObject sign = H.Obj("TriggerSign");
            // The sign stands over the target's x.
            Assert.Equal(target.position.x, sign.transform.position.x, 2);
            // The distance is cut to whole metres: 37.8 m reads 37 m.
            Assert.Equal(((int)Vector3.Distance(H.Obj("Player").transform.position, target.position)) + " m", Text("Distance").text);
            // No kill icon shows before a wave with a kill goal.
            Assert.Null(H.Obj("KillIcon"));
            H.Obj("Player").transform.position = target.position;
            // Once the player is there, the sign and the distance panel go.
            H.Wait(1.1f);
            Assert.Null(H.Obj("TriggerSign"));
            Assert.Null(H.Obj("DistancePanel"));
            ObjectiveManager objectives = H.Find<ObjectiveManager>();
            // The generated wave shows the icon for its goal type.
            ByteDataParser.BData wave = H.Field<ByteDataParser.BData>(objectives, "bData");
            bool kills = wave.GameType == ByteDataParser.BData._GameType.FragGoal;
            Assert.NotNull(H.Obj(kills ? "KillIcon" : "TimeIcon"));
            for (int i = 0; i < (kills ? wave.FragGoal : 0); i++)
            {
                Zombie(new Vector3(3, 0, 30)).SendMessage("Hit", 100);
            }
            // Kill waves take FragGoal kills; time waves take their minutes plus a second, so a 1
            // minute goal waits 61 s.
            H.Wait(kills ? 0.2f : wave.TimeGoal * 60 + 1);
            // Either way the counter reaches wave 2 and Goal Complete is queued.
            Assert.Equal(2, H.Field<int>(objectives, "WaveCounter"));
            Assert.Contains("Goal Complete", Queue().Select(m => m.MessageText));
        }

        [Fact]
        public void Job10_StoryLevel()
        {
            // Started without prefs; the level script's fire tip is queued along with the first
            // dialogue line.
            H.Level(0);
            H.Wait(0.5f);
            Assert.Equal("Anyone there? Get to the elevator at the end of the ward.", Text("Line").text);
            Assert.Contains(Queue(), m => m.MessageText == "Press fire button to fire");
            // Closing the dialogue starts the spawn loop and sets the first target.
            H.Run("tap Dialogue.Next");
            Assert.True(RespawnManager.GetInstance().SpawnDaemonRunning);
            Assert.Equal("Checkpoint_A", ObjectiveManager.Target.name);
            Walk(14f);
            // Walking past z 14 saves checkpoint 1, the script logs its Kill step, and a keycard
            // is present.
            Assert.Equal(1, PlayerDataManager.CurrentLevelCheckpoint);
            Assert.True(H.Logged("ScriptEditor Kill Zombie_Doctor_Female(Clone)"));
            Assert.NotNull(H.Obj("Keycard"));
            Walk(18f);
            // By z 18 the keycard has been picked up.
            Assert.Null(H.Obj("Keycard"));
            Walk(22f);
            H.Run("tap InteractionManager.Interact");
            H.Wait(1.2f);
            // At z 22 the interaction clears the debris, saves checkpoint 2 and starts the
            // survivor's line.
            Assert.Null(H.Obj("Debris"));
            Assert.Equal(2, PlayerDataManager.CurrentLevelCheckpoint);
            Assert.Equal("Over here! Help me!", Text("Line").text);

            // Out to the menu and back: Continue resumes at the checkpoint with the level as it was.
            H.Run("tap UIManager._PauseShow", "tap Agent_Human.InterruptGame", "tap EndGame.toMenu");
            // Pause, quit the game and go to the menu, as the player would.
            H.Wait(2f);
            H.Run("tap Levels_Manager.Continue");
            H.Wait(2f);
            // Continue loads the level at Checkpoint2, z 26, with the debris still cleared.
            Assert.True(H.Logged("ScriptEditor Checkpoint Checkpoint2"));
            Assert.Equal(26f, H.Obj("Player").transform.position.z, 1);
            Assert.Null(H.Obj("Debris"));
            Assert.Equal(2, PlayerDataManager.CurrentLevelCheckpoint);
            H.Run("tap Dialogue.Next");
            // The survivor becomes the target, and reaching z 29 saves checkpoint 3.
            Assert.Equal("Survivor", ObjectiveManager.Target.name);
            Walk(29f);
            Assert.Equal(3, PlayerDataManager.CurrentLevelCheckpoint);
            H.Run("tap Dialogue.Next");
            // After that line every active zombie is in arena mode.
            Assert.True(NewAI.GetInstance().AIUnits.Where(u => u.isActive).All(u => u.Unit.GetComponent<AI_Agent>().ArenaMode));
            Assert.Equal("Exit", ObjectiveManager.Target.name);
            Walk(39f);
            H.Wait(0.2f);
            Assert.True(H.Logged("ScriptEditor Level Complete"));
            // Past z 39 the exit completes the level in slow motion.
            Assert.Equal(0.2f, Time.timeScale);
        }

        [Fact]
        public void Job11_LevelEnd()
        {
            // The saved name is the local player's id; 1000 XP is the start of level 2, as Job17's
            // bar shows.
            H.Start(() => { PlayerDataManager.PlayerName = GooglePlayManager.LocalPlayerId; PlayerDataManager.XP = 1000; PlayerDataManager.Tutorial = false; });
            // Signed in before the level, so the results below are submitted.
            H.Run("tap LoginManager.LoginLogout");
            H.Wait(0.5f);
            H.Run("tap Levels_Manager.LoadLevel 2");
            Loaded();
            // With the briefing closed, a second of fire gives shots but no kills.
            H.Run("tap ShowHideList.ShowHide", "tap Agent_Human.StartFire");
            H.Wait(1f);
            H.Run("tap Agent_Human.EndFire");
            // The time goal met: slow motion, then the level complete and statistics screens.
            for (int i = 0; i < 70 && Time.timeScale == 1f; i++)
            {
                H.Wait(1f);
            }
            // The loop allows up to 70 s of play for the time goal; then the game slows to 0.2,
            // and 5.5 s later it is back to 1 with level complete up.
            Assert.Equal(0.2f, Time.timeScale);
            H.Wait(5.5f);
            Assert.Equal(1f, Time.timeScale);
            Assert.NotNull(H.Obj("LevelComplete"));
            StatisticsManager stats = StatisticsManager.GetInstance();
            // Each shot is worth 2 XP at level 2: 5 shots make 10, so XP goes from 1000 to 1010.
            int gained = stats.Shots * 2;
            // Time 1:00 is the 60 s goal; no hits give 0% for each accuracy and no kills.
            Assert.Equal(new[] { "1:00", stats.Shots.ToString(), "0%", "0", "0%", "0%", "0%", gained.ToString() },
                new[] { "Time", "Shots", "Accuracy", "Kills", "Headshots", "Legshots", "Armshots", "XP gained" }.Select(n => Text(n).text));
            Assert.Equal(1000 + gained, PlayerDataManager.XP);
            // Completion unlocks the arena in the obscured prefs.
            Assert.Equal(1, CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("Level_Arena"));
            string players = H.Find<PlayServices>().GetLeaderboardId(PlayServices.LeaderboardId.PlayersTop);
            // The new XP total is submitted to the players leaderboard.
            Assert.Contains(GooglePlayManager.Instance.SubmittedScores, sc => sc.LeaderboardId == players && sc.LongScore == 1000 + gained);
            Assert.Contains(GooglePlayManager.Instance.Achievements, a => a.Id == "YOUR_ACHIEVEMENT_CLEAR_HANDS_ID" && a.Unlocked);
            Assert.Contains(GooglePlayManager.Instance.Achievements, a => a.Id == "YOUR_ACHIEVEMENT_SPEED_RUN_ID" && a.Unlocked);
            // The kill-count achievements only count the kills.
            Assert.Contains(GooglePlayManager.Instance.Achievements, a => a.Id == "YOUR_ACHIEVEMENT_KILLER_ID" && !a.Unlocked && a.CurrentSteps == 0);
            // No level follows the timed one: Next goes to the menu, after an interstitial ad.
            int ads = GoogleMobileAds.Api.InterstitialAd.ShownCount;
            // The ad count is taken before Next, so a new ad shows as one more.
            GoogleMobileAds.Api.InterstitialAd ad = H.Field<GoogleMobileAds.Api.InterstitialAd>(H.Find<PlayServices>(), "interstitial");
            H.Run("tap EndGame.Next");
            // Up to 10 steps until the ad's count rises.
            for (int i = 0; i < 10 && GoogleMobileAds.Api.InterstitialAd.ShownCount == ads; i++)
            {
                Host.Step();
            }
            // The shown ad stays until it is closed.
            Assert.False(H.Field<bool>(ad, "destroyed"));
            H.Wait(1.5f);
            // 1.5 s later the ad is closed and destroyed and the menu is back.
            Assert.True(H.Field<bool>(ad, "destroyed"));
            Assert.Equal(ads + 1, GoogleMobileAds.Api.InterstitialAd.ShownCount);
            Assert.NotNull(H.Obj("Menu"));
        }

        [Fact]
        public void Job12_PauseAndSettings()
        {
            H.Level(0, () => PlayerDataManager.Tutorial = false);
            H.Run("tap UIManager._PauseShow");
            // Pause stops time and hides the in-game UI.
            Assert.Equal(0f, Time.timeScale);
            Assert.Null(H.Obj("InGameUI"));
            H.Run("tap UIManager._SettingsShow");
            H.Wait(0.1f);
            // Every row of the settings list is changed through its label.
            H.Run("set Quality 0", "set Antialiasing on", "set Music volume -10", "set Sound volume -5", "set Sensitivity 2",
                "set Auto fire on", "set Radar off", "set Tutorial mode off");
            Assert.Equal(0, PlayerDataManager.QualityLevel);
            // Quality 0 is Low: texture limit 2.
            Assert.Equal(2, QualitySettings.masterTextureLimit);
            Assert.True(PlayerDataManager.AA);
            // Anti-aliasing on means 4 samples.
            Assert.Equal(4, QualitySettings.antiAliasing);
            float music, sound;
            Mixer().GetFloat("Music", out music);
            Mixer().GetFloat("Sounds", out sound);
            // The volumes are saved and set on the mixer's Music and Sounds parameters with the
            // same values.
            Assert.Equal(new[] { -10f, -10f, -5f, -5f }, new[] { PlayerDataManager.MusicLevel, music, PlayerDataManager.SoundLevel, sound });
            // Sensitivity 2 reads as 200 in the look controller.
            Assert.Equal(200f, H.Find<CharacterMoveAndLook>().Sensitivity);
            Assert.True(PlayerDataManager.AutoFire);
            // Auto fire hides the right fire button, radar off hides the radar camera, and the
            // tutorial pref is saved off.
            Assert.Null(H.Obj("FireButton_Right"));
            Assert.False(PlayerDataManager.Radar);
            Assert.Null(H.Obj("Radar Camera"));
            Assert.False(PlayerDataManager.Tutorial);
            H.Run("tap UIManager._SettingsHide", "tap UIManager._PauseHide");
            // Closing both menus resumes at normal speed.
            Assert.Equal(1f, Time.timeScale);
            Assert.NotNull(H.Obj("InGameUI"));
        }

        [Fact]
        public void Job13_MessagesAndTips()
        {
            // A whole-text term for one tip, so that tip is shown translated.
            H.Level(0, () => I2.Loc.LocalizationManager.Terms["Use left side of screen to move"] = "Move with the left side");
            // The script's fire tip shows first, for 5 s; the start's tips queue behind it, a second apart.
            H.Wait(0.5f);
            // Untranslated text is built word by word, which gives the leading space and the
            // closing !; the translated tip below has no leading space.
            Assert.Equal(" Press fire button to fire!", Text("MessageText").text);
            // The Info icon shows and Warning does not.
            Assert.NotNull(H.Obj("Info"));
            Assert.Null(H.Obj("Warning"));
            H.Wait(5.2f);
            // After 5.7 s the fire tip has gone.
            Assert.Null(H.Obj("MessageText"));
            H.Wait(1.5f);
            // 1.5 s later the first start tip shows, translated.
            Assert.Equal("Move with the left side!", Text("MessageText").text);
            // One-off: the fire tip the script forced is not queued again by the start.
            Assert.Equal(new[] { "Use left side of screen to move", "Use right side of screen to look around", "Yellow arrow direct to you destination", "Press pause to see game settings" },
                Queue().Select(m => m.MessageText));
        }

        /// <summary>The shop's weapon, once owned and equipped with its extras, is the one the game hands out.</summary>
        [Fact]
        public void Job14_Shop()
        {
            H.Start(() => PlayerDataManager.Tutorial = false);
            H.Wait(0.5f);
            ShopGoodsInfo shop = H.Find<ShopGoodsInfo>();
            // Three Nexts reach the assault rifle.
            H.Run("tap ShopGoodsInfo.Next", "tap ShopGoodsInfo.Next", "tap ShopGoodsInfo.Next");
            Assert.Equal("Assault rifle", shop.Title.text);
            Assert.Equal("0.99 USD", shop.PriceValue.text);
            // Buying without ownership fails and logs the Android message.
            H.Run("tap ShopGoodsInfo.PurchaseThis");
            H.Wait(0.2f);
            Assert.True(H.Logged("AndroidMessage: Purchase failed"));
            Assert.False(shop.AlreadyHave.activeSelf);
            // Marking the rifle, the sniper scope and the silencer owned lets the second purchase
            // go through.
            foreach (string sku in new[] { "weapon_rifle", "scope_sniper", "attachment_silencer" })
            {
                AndroidInAppPurchaseManager.Instance.TestMarkOwned(sku);
            }
            H.Run("tap ShopGoodsInfo.PurchaseThis");
            H.Wait(0.2f);
            // Equips the rifle and sets its sight and silencer through the shop's rows.
            H.Run("tap ShopGoodsInfo.EquipThis", "set Sight sniper", "set Silencer on");
            Assert.True(shop.AlreadyHave.activeSelf);
            Assert.Equal("Armed", shop.EquipTextComponent.text);

            H.Run("tap Levels_Manager.LoadLevel 0");
            Loaded();
            Weapon rifle = H.Find<Agent_Human>().WeaponSlots[1].SlotWeapon;
            // The level's heavy slot has the rifle with the sniper sight and only its first
            // attachment active.
            Assert.Equal(ShopManager.IAPid.weapon_rifle, rifle.GoogleIAPKey);
            Assert.Equal(Weapon.SightType.sniper, rifle.CurrentSight);
            Assert.Equal(new[] { true, false, false }, rifle.Attachments.Select(a => a.isActive));
            // Its loudness is 30 scaled by 0.3, which is 9 to three decimals.
            Assert.Equal(30f * 0.3f, rifle.Loudness, 3);
            H.Run("tap Agent_Human.NextWeapon");
            H.Wait(1.6f);
            // In hand it shows 30 in the clip and 120 spare.
            Assert.Equal(new[] { "Assault rifle", "30", "120" }, new[] { "WeaponName", "Clip", "Ammo" }.Select(n => Text(n).text));
        }

        [Fact]
        public void Job15_GooglePlay()
        {
            // Saved XP 1500 under the local player's id, below the online 5000 added next.
            H.Start(() => { PlayerDataManager.PlayerName = GooglePlayManager.LocalPlayerId; PlayerDataManager.XP = 1500; });
            PlayServices services = H.Find<PlayServices>();
            string players = services.GetLeaderboardId(PlayServices.LeaderboardId.PlayersTop);
            // Online scores: 5000 for the player and 3000 for another on the players board, 300 on
            // the arena board.
            GooglePlayManager.Instance.AddScore(players, GooglePlayManager.LocalPlayerId, "Player", 5000);
            GooglePlayManager.Instance.AddScore(services.GetLeaderboardId(PlayServices.LeaderboardId.ArenaTop), GooglePlayManager.LocalPlayerId, "Player", 300);
            GooglePlayManager.Instance.AddScore(players, "p2", "Bob", 3000);
            // The panel hidden and shown again still handles a sign-in once.
            GameObject panel = H.Obj("PlayGames");
            // The login panel is turned off and on before sign-in.
            panel.SetActive(false);
            panel.SetActive(true);
            // Log lines are counted from here, so only the sign-in's lines match below.
            int from = H.Log.Count;
            H.Run("tap LoginManager.LoginLogout");
            H.Wait(0.5f);
            // Exactly one score line for the players board shows the sign-in was handled once.
            Assert.Single(H.Lines("score 0 to " + players, from));
            // The online scores are higher: they replace the saved ones.
            Assert.Equal(5000, PlayerDataManager.XP);
            // The higher online values win: XP 1500 becomes 5000 and the arena score becomes 300.
            Assert.Equal(300, PlayerDataManager.Arena);
            Assert.Null(H.Obj("LoginTip"));
            Assert.NotNull(H.Obj("LogoutTip"));
            Assert.NotNull(H.Obj("Achievements"));
            Assert.Equal("Player", Text("PlayerName").text);
            RankIcon rank = H.Obj("UserInfo").GetComponentInChildren<RankIcon>();
            // At 5000 XP the rank is 4, shown with 4 images.
            Assert.Equal(4, rank.Value);
            Assert.Equal(4, rank.GetComponentsInChildren<Image>().Length);

            H.Run("tap Leaderboard_Manager.UpdatePlayersLeaderboard");
            H.Wait(0.2f);
            GPGRow[] rows = H.Find<Leaderboard_Manager>().GetComponentsInChildren<GPGRow>();
            // Rows are sorted by score, and the third is empty.
            Assert.Equal(new[] { "Player 5000", "Bob 3000", " " }, rows.Take(3).Select(r => r.Name.text + " " + r.Score.text));
            H.Run("tap LoginManager.ShowAchievements");
            // The achievements call is logged.
            Assert.True(H.Logged("GooglePlayManager: achievements UI"));
            // The menu opens again, still signed in.
            Application.LoadLevel(0);
            // Reloading the menu scene keeps the sign-in.
            H.Wait(0.5f);
            Assert.NotNull(H.Obj("LogoutTip"));
            Assert.Empty(H.Errors());

            // Signing out shows the login tip again and hides achievements.
            H.Run("tap LoginManager.LoginLogout");
            H.Wait(0.2f);
            Assert.NotNull(H.Obj("LoginTip"));
            Assert.Null(H.Obj("Achievements"));
        }

        /// <summary>
        /// The save is edited while the game runs; the next read (a fall changes health, the controller re-reads its
        /// settings) finds it: the player is warned, killed and the progress wiped, once. A guard ahead of the game's
        /// handler breaks a deep re-entry, which would otherwise recurse until the stack overflows.
        /// </summary>
        [Fact]
        public void Job16_CheatDetection()
        {
            // 3000 XP and sensitivity 1 saved through PlayerDataManager before start.
            H.Level(0, () => { PlayerDataManager.Tutorial = false; PlayerDataManager.XP = 3000; PlayerDataManager.SensitivityLevel = 1; });
            Action guard = () =>
            {
                // More than 300 frames on the stack is taken as a runaway re-entry.
                if (new System.Diagnostics.StackTrace().FrameCount > 300)
                {
                    throw new InvalidOperationException("edited save reported recursively");
                }
            };
            // The guard is combined ahead of the game's handlers, so it runs first in the
            // invocation list.
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.onAlterationDetected = guard + CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.onAlterationDetected;
            try
            {
                // Writes the setting straight to PlayerPrefs, outside PlayerDataManager.
                PlayerPrefs.SetFloat("SensitivityLevel", 3f);
                // Five metres up, the player falls, and the health change reads the save.
                H.Obj("Player").transform.position += Vector3.up * 5f;
                H.Wait(2f);
                // The cheat is reported once.
                Assert.Single(H.Lines("Analytics: event Misc / Cheating"));
                Assert.Equal(" Cheating detected! Have fun!!", Text("MessageText").text);
                // The player is killed and the XP wiped.
                Assert.Equal(0, H.Find<Agent_Human>().Health);
                Assert.Equal(0, PlayerDataManager.XP);
                // The level in play stays, so its screens still parse it.
                Assert.NotEqual(0, PlayerDataManager.ByteData);
                H.Wait(6f);
                // 6 s later game over is up at normal speed, with no errors logged.
                Assert.NotNull(H.Obj("GameOver"));
                Assert.Equal(1f, Time.timeScale);
                Assert.Empty(H.Errors());
            }
            finally
            {
                // Harness.Wipe keeps static handlers whose target is not a game object, so without
                // this removal the guard would stay in the shared event for later tests.
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.onAlterationDetected -= guard;
            }
        }

        [Fact]
        public void Job17_XPAndRanks()
        {
            // 1990 XP is level 2, with its bar running from 1000 to 2000.
            H.Level(0, () => { PlayerDataManager.XP = 1990; PlayerDataManager.Tutorial = false; });
            Slider bar = H.Find<UIData>().XPSlider;
            Assert.Equal("2", Text("Level").text);
            Assert.Equal(new[] { 1000f, 2000f, 1990f }, new[] { bar.minValue, bar.maxValue, bar.value });
            // Five shots at level 2 give 2 XP each: level 3 from 2000.
            H.Run("tap Agent_Human.StartFire");
            // 1.6 s of fire, about five shots at 2 XP each, crosses 2000.
            H.Wait(1.6f);
            H.Run("tap Agent_Human.EndFire");
            H.Wait(0.2f);
            Assert.True(StatisticsManager.GetInstance().XP >= 2000);
            Assert.Equal(3, StatisticsManager.GetInstance().PlayerLevel);
            Assert.Equal("3", Text("Level").text);
            // Level 3's bar runs from 2000 to 4000.
            Assert.Equal(new[] { 2000f, 4000f }, new[] { bar.minValue, bar.maxValue });
            // The level-up message shows.
            Assert.Equal(" level up!!", Text("MessageText").text);
        }

        /// <summary>
        /// Each menu level's four-digit code, read by its digits from the right (lock, start point, goal, game type),
        /// decides the game the level plays; Decode explains the kill level's.
        /// </summary>
        [Fact]
        public void Job18_LevelCodes()
        {
            for (int id = 0; id < 4; id++)
            {
                H.Level(id, () => PlayerDataManager.Tutorial = false);
                // Digits from the left: game type, goal, start point, lock; for 2301 that is type
                // 2, goal 3, start 0 and lock 1.
                int code = H.Find<Levels_Manager>().Levels[id].ByteData, type = code / 1000, goal = code / 100 % 10, start = code / 10 % 10;
                Assert.Equal(code, PlayerDataManager.ByteData);
                // Goal levels (1 timed, 2 kills) brief first; the arena (3) and the story (4) do not.
                Assert.Equal(type <= 2, H.Obj("Briefing") != null);
                // Only types up to 2 show a briefing, and type 3 is endless with its barricade
                // destroyed.
                Assert.Equal(type == 3, H.Find<ObjectiveManager>().isEndless);
                Assert.Equal(type == 3, H.Find<InteractionTarget_Barricade>().Destroyed.activeSelf);
                if (type > 2)
                {
                    // The others have no briefing to start or goal to read.
                    continue;
                }
                H.Run("tap ShowHideList.ShowHide");
                H.Wait(1.1f);
                Assert.Equal("StartPoint_" + start, Assert.Single(GameObject.FindGameObjectsWithTag("StartPoint")).name);
                // Kill goals count goal × 10; time goals read goal × 60 - 1 after the 1.1 s wait,
                // so goal 1 reads 59.
                Assert.Equal(type == 2 ? (goal * 10).ToString() : (goal * 60 - 1).ToString(), Text(type == 2 ? "KillsLeft" : "TimeLeft").text);
                if (type == 2)
                {
                    // For 2301 Decode gives: Kill 30 zombies at spawn point № 0. Level is Locked.
                    Assert.Equal("Kill " + goal * 10 + " zombies at spawn point № " + start + ". Level is " + (code % 10 > 0 ? "Locked" : "unlocked"),
                        ByteDataParser.Decode(code.ToString()));
                }
            }
        }

        [Fact]
        public void Job19_ExitAndLink()
        {
            H.Start();
            H.Run("tap OpenUrl.openURL");
            // The store link opens through Application.OpenURL.
            Assert.True(H.Logged("Application.OpenURL https://play.google.com/store/apps/developer?id=Zombie+Shooter"));
            H.Run("tap Exit.ApplicationExit");
            // Exit shows the loader at once.
            Assert.True(H.Field<GameObject>(H.Find<PlayServices>(), "Loader").activeSelf);
            try
            {
                H.Wait(0.1f);
                // A tenth of a second later the host has quit.
                Assert.True(Host.Quit);
            }
            finally
            {
                // Application.Quit leaves the singletons' quit flags set for the process.
                foreach (Type t in typeof(PlayServices).Assembly.GetTypes().Where(t => t.BaseType != null && t.BaseType.IsGenericType))
                {
                    // Generic base types are the singletons, and ?. skips any base that lacks the
                    // flag.
                    t.BaseType.GetField("applicationIsQuitting", BindingFlags.Static | BindingFlags.NonPublic)?.SetValue(null, false);
                }
            }
        }

        [Fact]
        public void Job20_HudDetails()
        {
            H.Level(0, () => PlayerDataManager.Tutorial = false);
            // The tip shows at start, and Next closes the dialogue.
            Assert.NotNull(H.Obj("Tip"));
            H.Run("tap Dialogue.Next");
            // A zombie 13 m ahead, turned along z.
            AI_Agent_Enemy zombie = Zombie(new Vector3(0, 0, 13));
            zombie.transform.rotation = Quaternion.identity;
            H.Wait(1f);
            // The radar mark lies flat, turned with the player, faded with distance.
            RadarMark mark = zombie.GetComponentInChildren<RadarMark>();
            // The mark's forward equals the player's rotation tilted 90 degrees on x, to within
            // 0.01.
            Assert.InRange(((H.Obj("Player").transform.localRotation * Quaternion.Euler(90, 0, 0)) * Vector3.forward - mark.transform.forward).magnitude, 0f, 0.01f);
            // At 13 m its alpha is between 0.05 and 0.95.
            Assert.InRange(mark.GetComponent<MeshRenderer>().material.GetFloat("_Alpha"), 0.05f, 0.95f);
            // Billboards: the unlocked door's sign is green; the barricade's is for the arena only.
            Assert.Equal(Color.green, H.Obj("Door_Office").transform.Find("Sign").GetComponent<MeshRenderer>().material.GetColor("_Color"));
            // The barricade has no sign outside the arena.
            Assert.Null(H.Obj("Barricade").transform.Find("Sign"));
            Transform nav = H.Obj("Navigator").transform;
            Assert.True(nav.Find("Arrow").gameObject.activeSelf);
            // The navigator arrow points at the target, within 0.15.
            Assert.InRange((nav.forward - (ObjectiveManager.Target.position - nav.position).normalized).magnitude, 0f, 0.15f);
            // The FPS label reads 30.
            Assert.Equal("30 fps", Text("FPS").text);
            // Foot shadows on the floor under the feet, one random hair, steps played at a random pitch.
            Transform foot = zombie.transform.Find("master/Reference/Hips/LeftLeg/LeftFoot"), shadow = zombie.transform.Find("Left Shadow");
            // Each foot shadow sits under its foot in x and z and 0.15 above the zombie's base.
            Assert.Equal(new[] { foot.position.x, foot.position.z, zombie.transform.position.y + 0.15f }, new[] { shadow.position.x, shadow.position.z, shadow.position.y });
            Transform hairs = zombie.transform.Find("master/Reference/Hips/Spine/Spine1/Spine2/Neck/Head/Hairs");
            // Hair 0 is off and exactly one of hairs 1 to 3 is on.
            Assert.Equal(new[] { false, true }, new[] { hairs.GetChild(0).gameObject.activeSelf, Enumerable.Range(1, 3).Count(i => hairs.GetChild(i).gameObject.activeSelf) == 1 });
            Assert.InRange(zombie.transform.Find("Steps").GetComponent<AudioSource>().pitch, 0.8f, 1.2f);
            // Hit, it groans and rages (AudioPlayer); blown up, it turns ragdoll and its mark hides.
            zombie.SendMessage("Hit", 1);
            // Both playing clips are compared by their first 11 characters, sorted, so whatever
            // follows in each clip's name does not matter.
            Assert.Equal(new[] { "zombie_rage", "zombie_shot" }, zombie.GetComponents<AudioSource>().Where(a => a.isPlaying).Select(a => a.clip.name.Substring(0, 11)).OrderBy(n => n));
            // A player with no clips adds its two sources once and plays nothing, a random idle included.
            AudioPlayer silent = new GameObject("Silent").AddComponent<AudioPlayer>();
            silent.Clips = new System.Collections.Generic.List<AudioClip>();
            silent.PlayRandomIdle();
            silent.PlaySound("zombie_idle_1");
            silent.PlaySound("zombie_idle_1");
            // Three calls leave two sources, added once.
            Assert.Equal(2, silent.GetComponents<AudioSource>().Length);
            // An explosion 1 m ahead turns it to ragdoll: animator off, some bodies no longer
            // kinematic, mark hidden.
            zombie.SendMessage("Explosion", zombie.transform.position + Vector3.forward);
            H.Wait(0.2f);
            Assert.False(zombie.GetComponent<Animator>().enabled);
            Assert.Contains(zombie.GetComponentsInChildren<Rigidbody>(), r => !r.isKinematic);
            Assert.False(mark.gameObject.activeSelf);
            // The tip hid after its 3 s; the marker turns; the interaction hand bounces.
            H.Wait(2f);
            // After 3 s the tip is gone.
            Assert.Null(H.Obj("Tip"));
            float turn = H.Obj("TriggerSign").transform.eulerAngles.y;
            Walk(5f);
            // Walking turns the trigger sign.
            Assert.NotEqual(turn, H.Obj("TriggerSign").transform.eulerAngles.y);
            // The bouncing hand's height is between 37.5 and 50.
            Assert.InRange(H.Obj("Hand").GetComponent<LayoutElement>().minHeight, 37.5f, 50f);
            // Render queues, set as the scene was built: sorted, each its shader's base plus its place.
            MaterialQueque queue = H.Find<MaterialQueque>();
            Assert.NotEmpty(queue.List);
            // Each material's queue is its shader's plus its index: index 2 on a shader at 3000
            // gives 3002.
            Assert.All(Enumerable.Range(0, queue.List.Count), i => Assert.Equal(queue.List[i].material.shader.renderQueue + i, queue.List[i].material.renderQueue));
        }
    }
}
