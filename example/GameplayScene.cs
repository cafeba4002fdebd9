/*
 * Builds the shared gameplay objects in code: a player rig of body, cameras and tools, then a UI
 * tree whose fields point back at the player. Build runs Player first, because Ui needs the
 * returned Agent_Human to hang its texts, buttons and panels on. The radar camera is passed along
 * for the settings panel. Every button here is made through Build.Button or Build.Wire, so each
 * lands in Build.Wired under its "Type.Method" key. The screens start hidden, and UIManager's
 * fields are filled only after every panel exists.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using B = Example.Build;

namespace Example
{
    /// <summary>
    /// The scene "_MainGameplay" that every level loads beside itself (LoadGameplayComponent): the player
    /// with its cameras, the in-game UI and the screens, as the scripts look them up. Art is left out.
    /// </summary>
    public static class GameplayScene
    {
        /// <summary>Layer of the player's "ActiveArea": Prefabs lets it touch only the spawn points' layer.</summary>
        public const int ActiveAreaLayer = 12;

        public static void Build()
        {
            GameObject radarCamera;
            // The out parameter carries the radar camera from the rig to Ui, which hands it to the
            // settings panel.
            Agent_Human human = Player(out radarCamera);
            Ui(human, radarCamera);
        }

        static Agent_Human Player(out GameObject radarCamera)
        {
            // The transform sits 0.9 m up, half the controller's 1.8 m height, so with the default
            // centre the capsule's foot rests at y = 0.
            GameObject player = B.Obj("Player", null, new Vector3(0f, 0.9f, 0f), "Player", Prefabs.PlayerLayer);
            CharacterController cc = player.AddComponent<CharacterController>();
            cc.height = 1.8f;
            cc.radius = 0.4f;
            // A kinematic Rigidbody is not moved by gravity or forces; movement is left to the
            // CharacterController.
            player.AddComponent<Rigidbody>().isKinematic = true;
            // The body that falls when the controller is off at death; on layer 2 so rays (aim, ground) pass it.
            B.Collider<SphereCollider>(B.Obj("Body", player.transform, new Vector3(0f, -0.4f, 0f), null, 2)).radius = 0.4f;
            CharacterMoveAndLook move = player.AddComponent<CharacterMoveAndLook>();
            move.VerticalClamp = 80f;

            // Agent_Human sits on the main camera, a child of the body, so its forward is the aim.
            GameObject cam = B.Obj("Main Camera", player.transform, new Vector3(0f, 0.6f, 0f), "MainCamera");
            cam.AddComponent<Camera>();
            AudioPlayer sounds = cam.AddComponent<AudioPlayer>();
            sounds.MixerLayer = "Effects";
            sounds.Spread = AudioPlayer.AudioSpread._2D;
            // What the level's terminal plays through the camera (InteractionTarget_SendMessage).
            sounds.Clips = new List<AudioClip> { Prefabs.Clip("terminal_beep") };
            // The player root's DamageRedirect gets the camera object as Receiver; Agent_Human is
            // added to that same object below.
            player.AddComponent<DamageRedirect>().Receiver = cam;

            // The gun camera shows the weapons: it bobs with the walk and dips on a weapon change.
            GameObject gun = B.Obj("Gun Camera", cam.transform, Vector3.zero, "GunCamera");
            gun.AddComponent<Camera>();
            HandBobbing bob = gun.AddComponent<HandBobbing>();
            bob.Amplitude = 0.002f;
            bob.Frequency = 10f;

            // The flashlight is the camera's own, a copy of the prefab (LoadWeapons never equips it).
            Weapon_Flashlight light = Object.Instantiate(Resources.Load<GameObject>("Weapons/Flashlight"), cam.transform).GetComponent<Weapon_Flashlight>();

            // The Navigator sits 1 m ahead of and 0.25 m below the eye, and its Arrow mesh is a
            // child at its origin.
            Navigator nav = B.Add<Navigator>("Navigator", cam.transform, new Vector3(0f, -0.25f, 1f));
            nav.speed = 5f;
            nav.Arrow = Prefabs.Mesh("Arrow", nav.transform, Vector3.zero);

            // The PlayerMark floats 1.5 m above the player and carries a RadarMark with Fadeout
            // off.
            Prefabs.Mesh("PlayerMark", player.transform, new Vector3(0f, 1.5f, 0f)).AddComponent<RadarMark>().Fadeout = false;

            // Placed 20 m above the player and turned 90° about X, the radar camera looks straight
            // down; as a child it follows the player's position and turn.
            radarCamera = B.Obj("Radar Camera", player.transform, new Vector3(0f, 20f, 0f), "RadarCamera");
            radarCamera.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
            radarCamera.AddComponent<Camera>();

            // The 25 m trigger sphere is built on ActiveAreaLayer but left disabled.
            GameObject area = B.Obj("ActiveArea", player.transform, Vector3.zero, null, ActiveAreaLayer);
            SphereCollider sphere = B.Collider<SphereCollider>(area, true);
            sphere.radius = 25f;
            sphere.enabled = false;

            // Agent_Human is added only after the gun camera and the flashlight copy exist, so
            // every field below is assigned from objects already in the scene.
            Agent_Human human = cam.AddComponent<Agent_Human>();
            human.WeaponCamera = gun.GetComponent<Camera>();
            human.WeaponSlots = new List<Agent_Human.WeaponSlot>
            {
                new Agent_Human.WeaponSlot { SlotName = "Light" },
                new Agent_Human.WeaponSlot { SlotName = "Heavy" }
            };
            human.Gloves = Prefabs.Mat("Gloves");
            human.Flashlight = light;
            human.GrenadeFromLauncher = Prefabs.Physic("LauncherGrenade");
            return human;
        }

        static void Ui(Agent_Human human, GameObject radarCamera)
        {
            // The UI root has no parent. UIManager and EndGame live on it, and the pause and end
            // screen buttons target these two components.
            Transform ui = B.Ui("UI", null).transform;
            UIManager manager = ui.gameObject.AddComponent<UIManager>();
            EndGame end = ui.gameObject.AddComponent<EndGame>();

            // In-game: weapons, items, HUD, goals and the interaction button.
            GameObject inGame = B.Ui("InGameUI", ui);
            Transform game = inGame.transform;
            // These Agent_Human widgets form the in-game HUD; UIData below reuses the same Text
            // and Slider objects instead of making new ones.
            human.Clip = B.Text("Clip", game);
            human.Ammo = B.Text("Ammo", game);
            human.ClipSlider = B.Slider("ClipSlider", game);
            human.WeaponIcon = B.Image("WeaponIcon", game);
            B.Text("WeaponName", human.WeaponIcon.transform);
            // Each Button call also records the key a "tap" command uses, here
            // "Agent_Human.NextWeapon".
            B.Button("Next", game, human, "NextWeapon");
            B.Button("Previous", game, human, "PrevWeapon");
            B.Button("Reload", game, human, "Reload");
            B.Button("Flashlight", game, human, "FlashlightToggle");
            // Fire and FireRelease are separate buttons under FireButton_Right, so a press and a
            // release are two taps: StartFire, then EndFire.
            GameObject fire = B.Ui("FireButton_Right", game);
            B.Button("Fire", fire.transform, human, "StartFire");
            B.Button("FireRelease", fire.transform, human, "EndFire");
            human.GrenadeThrow = B.Button("Grenade", game, human, "ThrowGrenade");
            human.GrenadeIcon = B.Image("GrenadeIcon", human.GrenadeThrow.transform).gameObject;
            // The launcher icon is built hidden beside the visible grenade icon, both under the
            // Grenade button.
            human.GrenadeLauncherIcon = B.Ui("GrenadeLauncherIcon", human.GrenadeThrow.transform, false);
            human.MedkitUse = B.Button("Medkit", game, human, "UseMedkit");
            B.Ui("JoystickMove", game).tag = "JoystickMove";
            B.Button("Pause", game, manager, "_PauseShow");
            B.Text("Tip", game, "Get ready").gameObject.AddComponent<HdeOnTimer>().timer = 3f;

            UIData data = ui.gameObject.AddComponent<UIData>();
            data.Player = human;
            data.FireButton_Right = fire;
            data.Health = B.Text("Health", game);
            data.Medkit = B.Text("Medkits", human.MedkitUse.transform);
            data.Grenades = B.Text("Grenades", human.GrenadeThrow.transform);
            data.XPSlider = B.Slider("XPSlider", game);
            data.Level = B.Text("Level", game);
            // UIData shares Agent_Human's clip, ammo and slider widgets, so both scripts write to
            // the same texts and slider.
            data.ClipSize = human.Clip;
            data.Ammo = human.Ammo;
            data.Clip = human.ClipSlider;
            Text fps = B.Text("FPS", game);
            // FPSCounter is given the Text on its own object.
            fps.gameObject.AddComponent<FPSCounter>().counter = fps;

            InteractionManager interaction = B.Add<InteractionManager>("InteractionManager", ui);
            // The Interact button targets the InteractionManager itself, which is also where its
            // Hand, Cog, Progress and Description fields point.
            interaction.button = B.Button("Interact", game, interaction, "Interact");
            Transform b = interaction.button.transform;
            interaction.Hand = B.Image("Hand", b);
            interaction.Hand.gameObject.AddComponent<BounceIcon>().LE = interaction.Hand.gameObject.AddComponent<LayoutElement>();
            interaction.Cog = B.Image("Cog", b);
            interaction.Cog.gameObject.SetActive(false);
            interaction.Progress = B.Image("Progress", b);
            interaction.Description = B.Text("Description", b);
            interaction.Description.gameObject.AddComponent<Localize>();
            // The button is hidden last, so its children stay active in themselves and appear with
            // it once it is shown; only the Cog is switched off.
            interaction.button.gameObject.SetActive(false);

            GameObject radar = B.Image("Radar", ui).gameObject;
            GameObject damage = B.Image("DamageUI", ui).gameObject;
            // The damage overlay uses the DamageOverlay material, starts hidden, and is handed to
            // Agent_Human.
            damage.GetComponent<Image>().material = Prefabs.Mat("DamageOverlay");
            damage.SetActive(false);
            human.DamageUI = damage;

            MessageBox box = B.Add<MessageBox>("MessageBox", ui);
            // The Handler starts hidden; the text and the Info, Warning and Done icons are its
            // children, so they show and hide with it.
            box.Handler = B.Ui("Message", box.transform, false);
            box.UI = B.Text("MessageText", box.Handler.transform);
            box.Info = B.Image("Info", box.Handler.transform).gameObject;
            box.Warning = B.Image("Warning", box.Handler.transform).gameObject;
            box.Done = B.Image("Done", box.Handler.transform).gameObject;

            // The objectives widgets and the dialogue panel are built before the screens below;
            // both end up under the UI root.
            Objectives(ui, game, manager);
            DialoguePanel(ui);

            // Pause, settings and the end screens.
            GameObject pause = Panel("Pause", ui, "Pause");
            B.Button("Resume", pause.transform, manager, "_PauseHide");
            B.Button("Settings", pause.transform, manager, "_SettingsShow");
            // Exit gets two listeners, Agent_Human.InterruptGame first and then
            // UIManager._EndGame, and onClick runs them in that order. Wired holds both keys for
            // this one button, so tapping either key runs both.
            Button quit = B.Button("Exit", pause.transform, human, "InterruptGame");
            B.Wire(quit, manager, "_EndGame");
            // The settings panel takes the fire button and the radar camera for its own fields.
            GameObject settings = SettingsPanel(ui, manager, fire, radarCamera);

            // DieUI has no buttons: with none named, the null EndGame is never wired.
            human.DieUI = Panel("DieUI", ui, "You are dead");
            // Each end screen's buttons are named after the EndGame method they call. "tap
            // EndGame.Replay" presses the first visible Replay, whichever screen holds it.
            human.GameOverUI = Panel("GameOver", ui, "Game over", end, "Replay", "toMenu");
            human.EndGameUI = Panel("EndGame", ui, "Game ended", end, "Replay", "toMenu");
            human.LevelCompleteUI = Panel("LevelComplete", ui, "Level complete", end, "Replay", "Next", "toMenu");
            human.Statistics = StatisticsPanel(ui);

            // Assigned only after every panel exists. Statistics and the end screens are the same
            // objects Agent_Human holds.
            manager.Settings = settings;
            manager.Statistics = human.Statistics;
            manager.GameOver = human.GameOverUI;
            manager.LevelComplete = human.LevelCompleteUI;
            manager.Pause = pause;
            manager.EndGame = human.EndGameUI;
            manager.InGameUI = inGame;
            manager.RadarUI = radar;

            GameObject lights = B.Obj("Lights");
            lights.AddComponent<Light>().type = LightType.Directional;
            lights.AddComponent<TurnAllLightsOff>();
            // The editor's part, once the scene's renderers exist: the render queues are collected, then set.
            MaterialQueque queue = lights.AddComponent<MaterialQueque>();
            // List is given a new empty list before Load runs.
            queue.List = new List<MaterialQueque.qMaterial>();
            queue.Load();
            queue.Set();
        }

        static void Objectives(Transform ui, Transform game, UIManager manager)
        {
            // ObjectiveManager's time, kill and distance widgets go into the in-game UI, while the
            // briefing below is a separate hidden panel under the UI root.
            ObjectiveManager objectives = B.Add<ObjectiveManager>("ObjectiveManager", ui);
            objectives.TimeIcon = B.Image("TimeIcon", game).gameObject;
            objectives.TimeText = B.Text("TimeLeft", game);
            objectives.KillIcon = B.Image("KillIcon", game).gameObject;
            objectives.KillText = B.Text("KillsLeft", game);
            objectives.Distance = B.Text("Distance", B.Ui("DistancePanel", game).transform);

            // The briefing pauses the game; its button hides it and lets time run again.
            objectives.Briefing = B.Ui("Briefing", ui, false);
            Transform brief = objectives.Briefing.transform;
            objectives.Title = B.Text("BriefingTitle", brief);
            objectives.Title.gameObject.AddComponent<Localize>();
            objectives.Description = B.Text("BriefingText", brief);
            ShowHideList close = brief.gameObject.AddComponent<ShowHideList>();
            // ToHide holds only the briefing panel.
            close.ToHide = new[] { objectives.Briefing };
            // Start gets two listeners, ShowHideList.ShowHide and then UIManager.UnFreezeTime, so
            // Wired holds two keys for it; tapping either runs both.
            Button go = B.Button("Start", brief, close, "ShowHide");
            B.Wire(go, manager, "UnFreezeTime");

            // The target marker: a ring, an arrow facing the camera and a beam (three renderers), and its radar mark.
            GameObject sign = Prefabs.Mesh("TriggerSign", null, Vector3.zero);
            sign.AddComponent<Rotator>().Rotate = new Vector3(0f, 90f, 0f);
            Billboard arrow = Prefabs.Mesh("Arrow", sign.transform, Vector3.zero).AddComponent<Billboard>();
            arrow.InEndlessOnly = false;
            arrow.isInteractionTarget = false;
            Prefabs.Mesh("Beam", sign.transform, Vector3.zero);
            Prefabs.Mesh("RadarMark", sign.transform, Vector3.zero).AddComponent<RadarMark>();
            // The finished marker is hidden before ObjectiveManager receives it as TriggerSign.
            sign.SetActive(false);
            objectives.TriggerSign = sign;
        }

        static void DialoguePanel(Transform ui)
        {
            // A root of its own: Dialogue is a Singleton kept over scene loads.
            Dialogue dialogue = B.Add<Dialogue>("Dialogue");
            // Unlike the Dialogue object, its panel sits under the UI root and starts hidden. The
            // actor name, line and portrait are its children.
            dialogue.Panel = B.Ui("DialoguePanel", ui, false);
            dialogue.ActorName = B.Text("Actor", dialogue.Panel.transform);
            dialogue.Line = B.Text("Line", dialogue.Panel.transform);
            dialogue.Portrait = B.Image("Portrait", dialogue.Panel.transform);
            B.Button("Next", dialogue.Panel.transform, dialogue, "Next");
        }

        static GameObject SettingsPanel(Transform ui, UIManager manager, GameObject fire, GameObject radarCamera)
        {
            GameObject panel = B.Ui("Settings", ui, false);
            // Back calls UIManager._SettingsHide; the pause panel's Settings button calls
            // _SettingsShow.
            B.Button("Back", panel.transform, manager, "_SettingsHide");
            GameObject list = B.Ui("List", panel.transform);
            Settings settings = panel.AddComponent<Settings>();
            // UpdatePanelSize sits on the List object with size (0, 60); the Row and Divider
            // templates are built as its children.
            settings.panel = list.AddComponent<UpdatePanelSize>();
            settings.panel.size = new Vector2(0f, 60f);
            // The row template holds a Label, a Slider and a Toggle as siblings. Commands relies
            // on that Label sibling to find a control by caption and to name it on screen.
            settings.RowTemplate = B.Ui("Row", list.transform);
            B.Text("Label", settings.RowTemplate.transform);
            B.Slider("Slider", settings.RowTemplate.transform);
            B.Toggle("Toggle", settings.RowTemplate.transform);
            settings.DividerTemplate = B.Ui("Divider", list.transform);
            B.Text("Label", settings.DividerTemplate.transform);
            settings.FireButton_Right = fire;
            settings.RadarCamera = radarCamera;
            return panel;
        }

        static GameObject StatisticsPanel(Transform ui)
        {
            GameObject panel = B.Ui("Statistics", ui, false);
            Transform p = panel.transform;
            // Statistic_Loader on the hidden panel gets one Text per figure, each named as shown.
            Statistic_Loader stats = panel.AddComponent<Statistic_Loader>();
            stats.Time = B.Text("Time", p);
            stats.Shots = B.Text("Shots", p);
            stats.Accuracy = B.Text("Accuracy", p);
            stats.Kills = B.Text("Kills", p);
            stats.Headshots = B.Text("Headshots", p);
            stats.Legshots = B.Text("Legshots", p);
            stats.Armshots = B.Text("Armshots", p);
            stats.XP = B.Text("XP gained", p);
            return panel;
        }

        /// <summary>A hidden screen with a title and buttons wired to the EndGame methods named.</summary>
        static GameObject Panel(string name, Transform ui, string title, EndGame end = null, params string[] buttons)
        {
            // Each screen starts hidden, and its title Text is named after the screen plus
            // "Title".
            GameObject panel = B.Ui(name, ui, false);
            B.Text(name + "Title", panel.transform, title);
            foreach (string method in buttons)
            {
                B.Button(method, panel.transform, end, method);
            }
            return panel;
        }
    }
}
