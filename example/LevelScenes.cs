using System.Collections.Generic;
using UnityEngine;
using M = ScriptEditor.Methods;
using P = Example.Prefabs;

namespace Example
{
    /// <summary>
    /// The level scenes and the level list. Every level is one corridor along +Z between two walls: from
    /// the origin on, collectables, a rotating door, a barricade in the left wall, a scripted terminal, a
    /// bystander and an elevator; spawn points wait behind the walls, out of sight, for the player's
    /// active area.
    /// </summary>
    public static class LevelScenes
    {
        /// <summary>One entry per level scene, in build order. Codes: game type, goal, start point, lock.</summary>
        public static List<Levels_Manager.Level> LevelList()
        {
            return new List<Levels_Manager.Level>
            {
                Entry("Hospital", "Level_Story", 4000, "1 2", 1),
                Entry("Parking", "Level_Kill", 2101, "2", 2),
                Entry("Subway", "Level_Timed", 1121, "3", -1),
                Entry("Arena", "Level_Arena", 3000, "", -1)
            };
        }

        static Levels_Manager.Level Entry(string name, string scene, int code, string unlock, int next)
        {
            return new Levels_Manager.Level { Name = name, SceneName = scene, ByteData = code, UnlockIDs = unlock, NextLevelId = next, isArena = code / 1000 == 3, Icon = new Sprite(name) };
        }

        /// <summary>Every step kind once at least; waits for dialogues, goals and the terminal; three checkpoints.</summary>
        public static void BuildStory()
        {
            ScriptEditor script = Level(true, 0);
            foreach (string c in new[] { "Checkpoint_A,14", "Checkpoint_B,26", "Checkpoint_C,34", "Exit,40" })
            {
                Build.Obj(c.Split(',')[0], null, new Vector3(0, 1, float.Parse(c.Split(',')[1])));
            }
            Step(script, M.Comment, "Hospital: get out through the elevator");
            Steps(script, M.ShowFireTip, "", M.ShowDialogue, "0", M.StartSpawn, "", M.UnlockDoor, "Door_Office", M.Interact, "Door_Office",
                M.GoTo, "Checkpoint_A", M.Checkpoint1, "Checkpoint_A", M.SpawnDoctorZombie, "SP_Script_1", M.Kill, "Zombie_Doctor_Female(Clone)",
                M.LockDoor, "Door_Office", M.ShowObject, "Keycard", M.GoToHidden, "Keycard", M.HideObject, "Keycard",
                M.EnableInteraction, "Terminal", M.ShowInteractTip, "", M.WaitForAction, "", M.DisableInteraction, "Terminal",
                M.DestroyObject, "Debris", M.Checkpoint2, "Checkpoint_B", M.ShowSilenceTip, "", M.SpawnCivillianZombie, "SP_Script_2",
                M.ShowDialogue, "1", M.GoToAIAgent, "Survivor", M.Kill, "Survivor", M.StopSpawn, "", M.Checkpoint3, "Checkpoint_C",
                M.ShowDialogue, "2", M.SpawnWorkerZombie, "SP_Script_3", M.SpawnOfficeZombie, "SP_Script_4", M.SpawnHomelessZombie, "SP_Script_3",
                M.SpawnMilitaryZombie, "SP_Script_4", M.SpawnPoliceZombie, "SP_Script_1", M.SpawnRandomZombie, "SP_Script_3",
                M.ArenaOn, "", M.OpenDoor, "Elevator", M.GoTo, "Exit", M.ArenaOff, "", M.EndOfLevel, "");
            Line(script, Dialogue.Actors.Radio, "Anyone there? Get to the elevator at the end of the ward.");
            Line(script, Dialogue.Actors.Survivor, "Over here! Help me!");
            Line(script, Dialogue.Actors.Player, "Too late for him. Hold on until the elevator comes.");
        }

        /// <summary>Kill and time goals: the player loads behind the start, out of the spawn points' reach, and is sent to the goal's start point.</summary>
        public static void BuildKill()
        {
            Goal(-22);
        }

        public static void BuildTimed()
        {
            Goal(-22);
        }

        /// <summary>The endless arena: ObjectiveManager starts the spawning and the waves; the barricade starts broken.</summary>
        public static void BuildArena()
        {
            Goal(0);
        }

        /// <summary>Goal levels: ObjectiveManager gives the goal; the script spawns, and the terminal opens the office door.</summary>
        static void Goal(float start)
        {
            Steps(Level(false, start), M.ShowFireTip, "", M.StartSpawn, "", M.WaitForAction, "", M.OpenDoor, "Door_Office");
        }

        /// <summary>What every level holds; the script editor comes last, so the objects it steps on are set up first.</summary>
        static ScriptEditor Level(bool story, float start)
        {
            if (story)
            {
                // The story's floor ends 2 m behind the start, above a floor 3 m lower: a drop the player can walk off.
                Box("Ground", null, new Vector3(0, -0.5f, 39), new Vector3(100, 1, 82));
                Box("Ground_Below", null, new Vector3(0, -3.5f, -21), new Vector3(100, 1, 38));
            }
            else
            {
                Box("Ground", null, new Vector3(0, -0.5f, 20), new Vector3(100, 1, 120));
            }
            Box("Wall_Left", null, new Vector3(-6, 2, 20), new Vector3(0.5f, 4, 50));
            Box("Wall_Right", null, new Vector3(6, 2, 20), new Vector3(0.5f, 4, 50));
            Build.Obj("Blackout");
            Build.Obj("LoadGameplay", null, new Vector3(0, 1.5f, start)).AddComponent<LoadGameplayComponent>();
            Build.Obj("StartPoint_0", null, new Vector3(0, 1, 8), "StartPoint");
            Build.Obj("StartPoint_1", null, new Vector3(0, 1, 16), "StartPoint");
            if (start < 0)
            {
                // Where the goal levels load, beyond the active area's reach of any spawn point: the timed level starts here.
                Build.Obj("StartPoint_2", null, new Vector3(0, 1, start), "StartPoint");
            }
            for (int i = 0; i < 6; i++)
            {
                Spawn("SpawnPoint_L" + i, new Vector3(-15, 0, i * 3));
                Spawn("SpawnPoint_R" + i, new Vector3(15, 0, i * 3));
            }
            // Script spawn points stand alone (AIDirector keeps them); the second is near the bystander.
            Spawn("SP_Script_1", new Vector3(-15, 0, 28));
            Spawn("SP_Script_2", new Vector3(10, 0, 30));
            Spawn("SP_Script_3", new Vector3(-15, 0, 42));
            Spawn("SP_Script_4", new Vector3(15, 0, 42));
            Build.Add<AIDirector>("AIDirector").GenerateAtAwake = true;

            GameObject items = Build.Obj("Collectables");
            Weapon.AmmoType[] kinds = { Weapon.AmmoType.Shotgun, Weapon.AmmoType.Battery, Weapon.AmmoType.Grenade, Weapon.AmmoType.Medkit, Weapon.AmmoType.Rifle };
            for (int i = 0; i < kinds.Length; i++)
            {
                GameObject item = P.Mesh(kinds[i] + "_Pickup", items.transform, new Vector3(0, 0.5f, 1.5f + i * 0.5f), "Pickup_" + kinds[i]);
                P.Solid(item, Vector3.zero, new Vector3(0.3f, 0, 0), null, true);
                item.AddComponent<Pickup>().Ammo = kinds[i];
                item.AddComponent<Rotator>().Rotate = new Vector3(0, 90, 0);
            }

            InteractionTarget_Door_Rotate door = Door<InteractionTarget_Door_Rotate>("Door_Office", 6, "Door");
            door.OpenRotation = 90;
            door.LockedByDefault = story;

            // The office door's leaf turns on its hinge at the doorway's left side.
            Transform leaf = door.transform.FindChild("Door");
            leaf.localPosition = new Vector3(-1, 0, 0);
            P.Solid(leaf.gameObject, new Vector3(1, 1.1f, 0), new Vector3(2, 2.2f, 0.1f), "Wood");

            // The elevator's leaves close the doorway's lower and upper half; opening slides one down and one up.
            InteractionTarget_Door_Slide lift = Door<InteractionTarget_Door_Slide>("Elevator", 38, "Doors");
            lift.CallDelay = 5;
            P.Solid(P.Mesh("DoorLeft", lift.transform.FindChild("Doors"), new Vector3(0, 0.1f, 0), "Elevator"), new Vector3(0, 0.6f, 0), new Vector3(2, 1.2f, 0.1f), "Metal");
            P.Solid(P.Mesh("DoorRight", lift.transform.FindChild("Doors"), new Vector3(0, 0.1f, 0), "Elevator"), new Vector3(0, 1.8f, 0), new Vector3(2, 1.2f, 0.1f), "Metal");

            // The barricade fills a window in the left wall; its trigger reaches the corridor, so both
            // the player and zombies coming through the window touch it.
            GameObject bar = Target("Barricade", new Vector3(-6, 0, 11), new Vector3(12, 3, 4));
            bar.AddComponent<AI_Agent>().BaseHealth = 100;
            InteractionTarget_Barricade barricade = bar.AddComponent<InteractionTarget_Barricade>();
            barricade.TimeToFill = 2f;
            barricade.Full = P.Mesh("Full", bar.transform, new Vector3(0, 0.75f, 0), "Wood");
            P.Solid(barricade.Full, Vector3.zero, new Vector3(1, 1.5f, 3), "Wood");
            barricade.Half = P.Mesh("Half", bar.transform, new Vector3(0, 0.4f, 0), "Wood");
            P.Solid(barricade.Half, Vector3.zero, new Vector3(1, 0.8f, 3), "Wood");
            barricade.Destroyed = P.Mesh("Destroyed", bar.transform, Vector3.zero, "Wood");
            P.Mesh("RadarMark", bar.transform, new Vector3(0, 3, 0), "Radar_Barricade").AddComponent<RadarMark>();
            P.Mesh("Sign", bar.transform, new Vector3(2, 2.5f, 0), "Sign").AddComponent<Billboard>();

            GameObject man = Build.Obj("Survivor", null, new Vector3(2, 0, 30));
            P.Solid(man, new Vector3(0, 1, 0), new Vector3(4, 0, 0), null, true);
            GameObject hips = Build.Obj("Hips", man.transform, new Vector3(0, 1, 0));
            P.Solid(hips, Vector3.zero, new Vector3(0.4f, 1.8f, 0.3f), "Flesh");
            SkinnedMeshRenderer skin = Build.Obj("Body", man.transform).AddComponent<SkinnedMeshRenderer>();
            skin.sharedMaterial = P.Mat("Survivor");
            skin.rootBone = hips.transform;
            man.AddComponent<AI_Agent_Neutral>().BaseHealth = 50;

            InteractionTarget_SendMessage terminal = Target("Terminal", new Vector3(0, 0, 22), new Vector3(6, 3, 3)).AddComponent<InteractionTarget_SendMessage>();
            terminal.TimeToFill = 1f;
            terminal.text = "Use";
            terminal.InteractableByDefault = !story;
            terminal.NextScriptStep = true;
            terminal.InteractSound = P.Clip("terminal_beep");
            P.Mesh("Screen", terminal.transform, new Vector3(2, 1, 0), "Terminal");

            Transform hidden = Build.Obj("_Interaction").transform;
            P.Mesh("Keycard", hidden, new Vector3(0, 1, 18), "Keycard").SetActive(false);
            P.Mesh("Debris", null, new Vector3(0, 0.5f, 25), "Debris");

            return Build.Add<ScriptEditor>("ScriptEditor");
        }

        static void Box(string name, Transform parent, Vector3 position, Vector3 size)
        {
            P.Solid(P.Mesh(name, parent, position, "Concrete"), Vector3.zero, size, "Concrete");
        }

        /// <summary>A spawn point: a small trigger on the spawn layer, its distance along the level for AIDirector.</summary>
        static void Spawn(string name, Vector3 position)
        {
            GameObject go = Build.Obj(name, null, position, "SpawnPoint", P.SpawnLayer);
            P.Solid(go, Vector3.zero, new Vector3(1, 0, 0), null, true);
            go.AddComponent<SpawnPont>().DistanceFromStart = Mathf.Clamp01(position.z / 45f);
        }

        /// <summary>An interaction target: its trigger, where the player's touch offers the action.</summary>
        static GameObject Target(string name, Vector3 position, Vector3 trigger)
        {
            GameObject go = Build.Obj(name, null, position);
            P.Solid(go, new Vector3(0, trigger.y / 2, 0), trigger, null, true);
            return go;
        }

        /// <summary>A door across the corridor, in a wall with a 2 m doorway, with its lit buttons, nav obstacle and sounds.</summary>
        static T Door<T>(string name, float z, string leaf) where T : InteractionTarget
        {
            GameObject go = Target(name, new Vector3(0, 0, z), new Vector3(4, 3, 3));
            go.AddComponent<NavMeshObstacle>();
            Build.Obj(leaf, go.transform);
            Box("Frame_Left", go.transform, new Vector3(-3.5f, 2, 0), new Vector3(5, 4, 0.3f));
            Box("Frame_Right", go.transform, new Vector3(3.5f, 2, 0), new Vector3(5, 4, 0.3f));
            P.Mesh("UI", Build.Obj("Button1", go.transform, new Vector3(1.5f, 1.2f, -0.2f)).transform, Vector3.zero);
            P.Mesh("UI", Build.Obj("Button2", go.transform, new Vector3(1.5f, 1.2f, 0.2f)).transform, Vector3.zero);
            P.Mesh("Sign", go.transform, new Vector3(0, 2.5f, 0), "Sign").AddComponent<Billboard>().InEndlessOnly = false;
            T door = go.AddComponent<T>();
            foreach (System.Reflection.FieldInfo f in typeof(T).GetFields())
            {
                if (f.FieldType == typeof(Material))
                {
                    f.SetValue(door, P.Mat("Button_" + f.Name));
                }
                else if (f.FieldType == typeof(AudioClip))
                {
                    f.SetValue(door, P.Clip(name + "_" + f.Name));
                }
            }
            return door;
        }

        static void Steps(ScriptEditor script, params object[] steps)
        {
            for (int i = 0; i < steps.Length; i += 2)
            {
                Step(script, (M)steps[i], (string)steps[i + 1]);
            }
        }

        static void Step(ScriptEditor script, M method, string parameters)
        {
            script.script.Add(new ScriptEditor.Script { methodname = method, parameters = parameters });
        }

        static void Line(ScriptEditor script, Dialogue.Actors actor, string text)
        {
            script.Dialogues.Add(new ScriptEditor.DialogueEntry { actor = actor, Text = text });
        }
    }
}
