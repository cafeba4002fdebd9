/*
 * Registers with Host the assets and prefab factories that the game's scripts load by path, and
 * sets the physics layer collision matrix. RegisterAll clears the cache, then registers mixer
 * groups, a UI material, sounds, music and factories for guns, items, grenades, zombies and hit
 * effects. Shared assets come from Asset, which keeps one object per key, such as "Flesh#physic",
 * and remakes it only when the cached one is missing or destroyed. Gun, Item, Flashlight, Grenade,
 * Effect and Zombie combine the builders Mesh, Solid and NewWeapon. Zombie stores its root in a
 * static field that Bone reads to relay hits.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using IAP = ShopManager.IAPid;
using Sight = Weapon.SightType;
using Att = Weapon.AttachmentType;

namespace Example
{
    /// <summary>
    /// The project's Resources as the scripts load them (weapons, zombies, effects, UI material, music,
    /// mixer groups) and its physics layer matrix. Art is blank: renderers with named materials.
    /// </summary>
    public static class Prefabs
    {
        /// <summary>
        /// Enemies are on 11 (Agent_Human, Weapon), the player on 16 (a grenade hurts 11 and 16). The
        /// player's active area and the spawn points only see each other.
        /// </summary>
        public const int EnemyLayer = 11, PlayerLayer = 16, ActiveAreaLayer = GameplayScene.ActiveAreaLayer, SpawnLayer = 10;

        /// <summary>
        /// Keys carry a type suffix (#physic, #mat, #clip, #icon), so a material and a clip with
        /// the same name don't collide.
        /// </summary>
        static readonly Dictionary<string, Object> Cache = new Dictionary<string, Object>();

        public static void RegisterAll()
        {
            // Emptied on each registration so assets are rebuilt rather than reused from a
            // previous run.
            Cache.Clear();
            // Spawn layer objects ignore every layer except the active area, including other spawn
            // objects. Active area objects ignore every layer except the spawn layer.
            for (int l = 0; l < 32; l++)
            {
                Physics.IgnoreLayerCollision(SpawnLayer, l, l != ActiveAreaLayer);
                Physics.IgnoreLayerCollision(ActiveAreaLayer, l, l != SpawnLayer);
            }

            AudioMixer mixer = new AudioMixer("GameMixer");
            // Every group hangs off the one GameMixer and is registered as "Mixer/<group>".
            foreach (string group in new[] { "Master", "Music", "Sounds", "Layer1", "Layer2", "Effects", "ZombieSound" })
            {
                Host.RegisterAsset("Mixer/" + group, new AudioMixerGroup(group, mixer));
            }
            Host.RegisterAsset("UI_Template", Mat("UI_Template"));
            // The player's camera plays these by name (an interaction's sound).
            Host.RegisterAsset("Sounds/terminal_beep", Clip("terminal_beep"));
            foreach (string music in new[] { "Theme_Intro", "Theme_Night", "Theme_Hunt" })
            {
                // Each theme is a 95-length clip stored under the "Audio/" path that the menu's
                // music sequences load.
                Host.RegisterAsset("Audio/" + music, Clip(music, 95f));
            }

            // Each gun lists its sight types and attachment types. For example, the rifle gets
            // four sights and three attachments, while the shotgun gets one sight and only a
            // laser.
            Host.RegisterPrefab("Weapons/Pistol", () => Gun(IAP.defaultLightWeapon, new[] { Sight.iron }, Att.Silencer, Att.Laser));
            Host.RegisterPrefab("Weapons/Shotgun", () => Gun(IAP.defaultHeavyWeapon, new[] { Sight.iron }, Att.Laser));
            Host.RegisterPrefab("Weapons/Rifle", () => Gun(IAP.weapon_rifle, new[] { Sight.iron, Sight.optical, Sight.collimator, Sight.sniper }, Att.Silencer, Att.Laser, Att.GrenadeLauncher));
            Host.RegisterPrefab("Weapons/Medkit", () => Item(IAP.defaultMedkit, null));
            // The projectile is looked up by the same path that the hand grenade factory is
            // registered under below.
            Host.RegisterPrefab("Weapons/Grenade", () => Item(IAP.defaultGrenade, Resources.Load<GameObject>("Projectiles/HandGrenade")));
            Host.RegisterPrefab("Weapons/Silencer", () => Item(IAP.attachment_silencer, null));
            Host.RegisterPrefab("Weapons/LaserPointer", () => Item(IAP.attachment_laser_pointer, null));
            Host.RegisterPrefab("Weapons/GrenadeLauncher", () => Item(IAP.attachment_grenade_launcher, null));
            Host.RegisterPrefab("Weapons/Scope_Collimator", () => Item(IAP.scope_collimator, null));
            Host.RegisterPrefab("Weapons/Scope_Sniper", () => Item(IAP.scope_sniper, null));
            Host.RegisterPrefab("Weapons/Flashlight", Flashlight);
            Host.RegisterPrefab("Projectiles/HandGrenade", () => Grenade("HandGrenade", global::Grenade._ExplosionType.OnDestroy, 250f));

            // Folder "New" is what RespawnManager loads; the name says what a script step spawns.
            Host.RegisterPrefab("New/Zombie_Doctor_Female", () => Zombie(z => z.isDoctor = true));
            Host.RegisterPrefab("New/Zombie_Worker", () => Zombie(z => z.isWorker = true));
            Host.RegisterPrefab("New/Zombie_Office_Female", () => Zombie(z => z.isOffice = true));
            Host.RegisterPrefab("New/Zombie_Homeless", () => Zombie(z => z.isCivillian = true));
            Host.RegisterPrefab("New/Zombie_Military", () => Zombie(z => z.isMilitary = true));
            // Sets both isSport and isCivillian on this zombie.
            Host.RegisterPrefab("New/Zombie_Civillian_Female", () => Zombie(z => z.isCivillian = z.isSport = true));
            Host.RegisterPrefab("New/Zombie_Police", () => Zombie(z => z.isPolice = true));

            // EffectManager shows Effects/<PhysicMaterial name>.
            foreach (string surface in new[] { "Concrete", "Metal", "Wood", "Flesh", "FireSparks", "Explosion" })
            {
                // Each lambda keeps its own surface name, so every effect factory builds the
                // effect for its own key.
                string key = surface;
                Host.RegisterPrefab("Effects/" + key, () => Effect(key));
            }
            Host.RegisterPrefab("Effects/ExplosionHole", () => Decal());
            // Unlike the hand grenade (OnDestroy, force 250), this one uses OnCollide with force
            // 500.
            Host.RegisterPrefab("Effects/LauncherGrenade", () => Grenade("LauncherGrenade", global::Grenade._ExplosionType.OnCollide, 500f));
        }

        /// <summary>The one PhysicMaterial of that name (the effect key of a surface).</summary>
        public static PhysicMaterial Physic(string name)
        {
            return Asset(name + "#physic", () => new PhysicMaterial(name));
        }

        /// <summary>The one Material of that name.</summary>
        public static Material Mat(string name)
        {
            return Asset(name + "#mat", () => new Material(Shader.Find("Standard")) { name = name });
        }

        /// <summary>The one AudioClip of that name.</summary>
        public static AudioClip Clip(string name, float length = 1f)
        {
            return Asset(name + "#clip", () => new AudioClip(name, length));
        }

        static T Asset<T>(string key, System.Func<T> make) where T : Object
        {
            Object o;
            // The null test also catches a cached Unity object that has since been destroyed,
            // because UnityEngine.Object overloads ==; such an entry is rebuilt and replaced.
            if (!Cache.TryGetValue(key, out o) || o == null)
            {
                Cache[key] = o = make();
            }
            return (T)o;
        }

        /// <summary>A child with a blank renderer of that material.</summary>
        public static GameObject Mesh(string name, Transform parent, Vector3 position, string material = "Blank")
        {
            GameObject go = Build.Obj(name, parent, position);
            // The shared material comes from Mat, so all meshes with the same material name share
            // one Material.
            go.AddComponent<MeshRenderer>().sharedMaterial = Mat(material);
            return go;
        }

        /// <summary>A collider of a surface: a box of that size, or a sphere when size.y is 0 (size.x its radius).</summary>
        public static Collider Solid(GameObject go, Vector3 center, Vector3 size, string surface, bool trigger = false)
        {
            Collider c;
            // A zero y picks a sphere. For example, new Vector3(0.06f, 0, 0) gives a sphere of
            // radius 0.06, and y and z are not used.
            if (size.y == 0f)
            {
                SphereCollider s = go.AddComponent<SphereCollider>();
                s.center = center;
                s.radius = size.x;
                c = s;
            }
            else
            {
                BoxCollider b = go.AddComponent<BoxCollider>();
                b.center = center;
                b.size = size;
                c = b;
            }
            c.isTrigger = trigger;
            // A null surface leaves the collider without a PhysicMaterial, as the zombie hands'
            // triggers do.
            c.sharedMaterial = surface == null ? null : Physic(surface);
            return c;
        }

        static Weapon NewWeapon<T>(IAP sku, out GameObject go) where T : Weapon
        {
            // The object, the icon sprite ("Icon_<sku>"), the model material ("Weapon_<sku>") and
            // the fire and reload clips are all named from the SKU.
            go = new GameObject(sku.ToString());
            go.AddComponent<AudioSource>().playOnAwake = false;
            go.AddComponent<Animator>();
            T w = go.AddComponent<T>();
            w.GoogleIAPKey = sku;
            // Cached per SKU, so every weapon of one SKU shares one sprite.
            w.WeaponIcon = Asset(sku + "#icon", () => new Sprite("Icon_" + sku));
            w.Pivot = Build.Obj("Pivot", go.transform, new Vector3(0.2f, -0.2f, 0.3f)).transform;
            Mesh("Model", go.transform, Vector3.zero, "Weapon_" + sku);
            w.FireSound = Clip(sku + "_fire");
            // The fire clip keeps the default length of 1, and the reload clip is 1.5 long.
            w.ReloadSound = Clip(sku + "_reload", 1.5f);
            return w;
        }

        static GameObject Gun(IAP sku, Sight[] sights, params Att[] attachments)
        {
            GameObject go;
            Weapon w = NewWeapon<Weapon>(sku, out go);
            // The flash particle system is a child of the muzzle and does not play on awake.
            w.Muzzle = Build.Obj("Muzzle", go.transform, new Vector3(0f, 0.05f, 0.6f)).transform;
            w.MuzzleFlash = Build.Obj("Flash", w.Muzzle).AddComponent<ParticleSystem>();
            w.MuzzleFlash.playOnAwake = false;
            foreach (Sight s in sights)
            {
                // Each sight and attachment gets its own model at a fixed offset. Sights share one
                // position and attachments share another.
                w.Sights.Add(new Weapon.Sight { Type = s, SightObject = Mesh("Sight_" + s, go.transform, new Vector3(0, 0.1f, 0.1f)) });
            }
            foreach (Att a in attachments)
            {
                w.Attachments.Add(new Weapon.Attachment { Type = a, AttachmentObject = Mesh(a.ToString(), go.transform, new Vector3(0, -0.05f, 0.5f)) });
            }
            return go;
        }

        /// <summary>Medkit, hand grenade (thrown as its projectile) and the goods that are fitted to guns.</summary>
        static GameObject Item(IAP sku, GameObject projectile)
        {
            GameObject go;
            Weapon w = NewWeapon<Weapon>(sku, out go);
            w.Projectile = projectile;
            // Every item gets a projectile lifetime of 3, including items with a null projectile.
            w.ProjectileLifetime = 3f;
            return go;
        }

        /// <summary>The camera's flashlight, not sold (no SKU): its figures are its own. A battery lasts 60 s; spares come from pickups.</summary>
        static GameObject Flashlight()
        {
            GameObject go;
            // NewWeapon returns the Weapon base type, so the cast gives access to the flashlight's
            // Light field. With IAP.none, its icon, model and clips are named after none.
            Weapon_Flashlight w = (Weapon_Flashlight)NewWeapon<Weapon_Flashlight>(IAP.none, out go);
            w.WeaponName = "Flashlight";
            w.WeaponClass = Weapon.WeaponClassType.Flashlight;
            w.ClipSize = 60;
            w.CollectableClipID = Weapon.AmmoType.Battery;
            w.Light = Build.Obj("Light", go.transform).AddComponent<Light>();
            w.Light.type = LightType.Spot;
            return go;
        }

        static GameObject Grenade(string name, Grenade._ExplosionType type, float force)
        {
            // Root-level mesh with a 0.5 mass rigidbody and a metal sphere of radius 0.06.
            GameObject go = Mesh(name, null, Vector3.zero, "Grenade");
            go.AddComponent<Rigidbody>().mass = 0.5f;
            Solid(go, Vector3.zero, new Vector3(0.06f, 0f, 0f), "Metal");
            AudioSource a = go.AddComponent<AudioSource>();
            a.playOnAwake = false;
            a.clip = Clip("grenade_bounce");
            Grenade g = go.AddComponent<Grenade>();
            g.ExplosionType = type;
            g.ExplosionRadius = 5f;
            g.Force = force;
            // These PhysicMaterial names select "Effects/Explosion", "Effects/ExplosionHole" and
            // "Effects/Flesh", which RegisterAll also registers.
            g.Explosion = Physic("Explosion");
            g.ExplosionHole = Physic("ExplosionHole");
            g.HitEffect = Physic("Flesh");
            return go;
        }

        /// <summary>Particles that play while shown; a flash that hides itself; explosions sound, varied.</summary>
        static GameObject Effect(string key)
        {
            GameObject go = new GameObject(key);
            go.AddComponent<ParticleSystem>().loop = false;
            go.AddComponent<EffectController>();
            // The flash child carries HdeOnTimer, the component that hides it.
            Mesh("Flash", go.transform, Vector3.zero, "Effect_" + key).AddComponent<HdeOnTimer>();
            // Only these two effects get a 2-long sound (a lowercased key such as "explosion") and
            // an AudioRandomizer.
            if (key == "Explosion" || key == "FireSparks")
            {
                AudioSource a = go.AddComponent<AudioSource>();
                a.clip = Clip(key.ToLowerInvariant(), 2f);
                go.AddComponent<AudioRandomizer>();
            }
            return go;
        }

        static GameObject Decal()
        {
            return Mesh("ExplosionHole", null, Vector3.zero, "Decal_Hole");
        }

        /// <summary>
        /// A pooled zombie: AI, nav agent, animator, ragdoll bones (hips, head, arms reaching forward, legs) whose
        /// colliders are named for head/arm/leg shots and relay hits and blasts to the root, biting hands,
        /// two skinned meshes, random hair, radar mark, foot shadows, sounds. Saved inactive.
        /// </summary>
        static GameObject Zombie(System.Action<AI_Agent_Enemy> kind)
        {
            // The static field must be set before any Bone call, because Bone relays each part's
            // hits to whatever zombie holds.
            GameObject go = zombie = Build.Obj("Zombie", null, Vector3.zero, "Enemy", EnemyLayer);
            go.transform.localScale = Vector3.one * 0.8f;
            AI_Agent_Enemy ai = go.AddComponent<AI_Agent_Enemy>();
            kind(ai);
            // Every zombie kind gets the same base health of 30; kind only sets its type flags.
            ai.BaseHealth = 30;
            ai.FireSparks = Physic("FireSparks");
            go.AddComponent<Animator>();
            go.AddComponent<NavMeshAgent>();
            // The body sphere has radius 0.5 at height 0.85 on the root, in the flesh surface.
            Solid(go, new Vector3(0, 0.85f, 0), new Vector3(0.5f, 0f, 0f), "Flesh");
            AudioPlayer audio = go.AddComponent<AudioPlayer>();
            audio.Clips = new List<AudioClip>();
            foreach (string clip in new[] { "zombie_idle_1", "zombie_idle_2", "zombie_rage_1", "zombie_rage_2", "zombie_shot_1", "zombie_death_1" })
            {
                audio.Clips.Add(Clip(clip, 2f));
            }

            // Heights: body sphere 0.35..1.35, arms reaching forward at 1.25, head 1.33..1.57, lower legs 0..0.4
            // (times 1.0..1.08 once pooled), so a level shot from the player's eyes (~1.5 m) is a head shot.
            Transform hips = Bone("Hips", Build.Obj("Reference", Build.Obj("master", go.transform).transform).transform, new Vector3(0, 0.85f, 0), Vector3.zero, new Vector3(0.35f, 0.25f, 0.25f));
            Transform spine2 = Build.Obj("Spine2", Build.Obj("Spine1", Build.Obj("Spine", hips, new Vector3(0, 0.1f, 0)).transform, new Vector3(0, 0.1f, 0)).transform, new Vector3(0, 0.15f, 0)).transform;
            // In the root's local space, the head bone sits at 1.4: 0.85 (hips) + 0.1 (spine) +
            // 0.1 (spine1) + 0.15 (spine2) + 0.1 (neck) + 0.1 (head). Its sphere of radius 0.12 is
            // centred 0.05 higher.
            Transform head = Bone("Head", Build.Obj("Neck", spine2, new Vector3(0, 0.1f, 0)).transform, new Vector3(0, 0.1f, 0), new Vector3(0, 0.05f, 0), new Vector3(0.12f, 0f, 0f));
            Transform hairs = Build.Obj("Hairs", head, new Vector3(0, 0.15f, 0)).transform;
            hairs.gameObject.AddComponent<RandomHairs>();
            // Every look starts hidden: RandomHairs shows the one it picks.
            GameObject pumpkin = Build.Obj("pumpkin", hairs);
            Mesh("Sphere001", pumpkin.transform, Vector3.zero, "Hair_Pumpkin");
            pumpkin.SetActive(false);
            for (int i = 1; i <= 3; i++)
            {
                Mesh("Hair_" + i, hairs, Vector3.zero, "Hair_" + i).SetActive(false);
            }
            foreach (int side in new[] { -1, 1 })
            {
                string s = side < 0 ? "Left" : "Right";
                Transform arm = Bone(s + "Arm", spine2, new Vector3(0.22f * side, 0.05f, 0.1f), new Vector3(0, 0, 0.3f), new Vector3(0.12f, 0.12f, 0.6f));
                // Each hand sits 0.7 along its arm. A surfaceless trigger sphere of radius 0.15
                // and a Zombie_Damager make it the biting part.
                GameObject hand = Build.Obj(s + "Hand", arm, new Vector3(0, 0, 0.7f), "Enemy", EnemyLayer);
                Solid(hand, Vector3.zero, new Vector3(0.15f, 0f, 0f), null, true);
                hand.AddComponent<Zombie_Damager>();
                // Each leg hangs from the hips at ±0.12. Its 0.4-tall box is centred 0.2 below the
                // bone, and the foot sits 0.4 below it.
                Transform leg = Bone(s + "Leg", hips, new Vector3(0.12f * side, -0.45f, 0), new Vector3(0, -0.2f, 0), new Vector3(0.13f, 0.4f, 0.13f));
                Build.Obj(s + "Foot", leg, new Vector3(0, -0.4f, 0));
                Mesh(s + " Shadow", go.transform, Vector3.zero, "Shadow");
            }
            Mesh("Pelvis Shadow", go.transform, Vector3.zero, "Shadow");
            CharacterShadows shadows = go.AddComponent<CharacterShadows>();
            // The keys are the bone and foot names created above, so renaming those objects breaks
            // the match.
            shadows.PelvisKey = "Hips";
            shadows.LeftLegKey = "LeftFoot";
            shadows.RightLegKey = "RightFoot";

            foreach (string skin in new[] { "Body", "Clothes" })
            {
                SkinnedMeshRenderer r = Build.Obj(skin, go.transform).AddComponent<SkinnedMeshRenderer>();
                r.sharedMaterial = Mat("Zombie_" + skin);
                // Both skinned meshes are rooted at the hips bone.
                r.rootBone = hips;
            }
            GameObject mark = Mesh("RadarMark", go.transform, new Vector3(0, 2.4f, 0), "Radar_Enemy");
            mark.AddComponent<RadarMark>();
            mark.AddComponent<HideOnDie>();
            AudioSource steps = Build.Obj("Steps", go.transform).AddComponent<AudioSource>();
            steps.clip = Clip("zombie_steps", 3f);
            steps.loop = true;
            steps.gameObject.AddComponent<AudioRandomizer>();
            go.AddComponent<Ragdoll>();
            // The finished zombie is left inactive.
            go.SetActive(false);
            return go;
        }

        /// <summary>
        /// Holds the zombie currently under construction, read by Bone.
        /// </summary>
        static GameObject zombie;

        /// <summary>A ragdoll bone: kinematic body, joint linked to the parent body, flesh collider, relays.</summary>
        static Transform Bone(string name, Transform parent, Vector3 position, Vector3 center, Vector3 size)
        {
            GameObject go = Build.Obj(name, parent, position, "Enemy", EnemyLayer);
            go.AddComponent<Rigidbody>().isKinematic = true;
            // Hips has a rigidbody but no joint. Every other bone gets a CharacterJoint plus
            // AutoLinkJoint to link it to its parent's body.
            if (name != "Hips")
            {
                go.AddComponent<CharacterJoint>();
                go.AddComponent<AutoLinkJoint>();
            }
            Solid(go, center, size, "Flesh");
            // Relays to the zombie being built, so this only works during a Zombie call.
            Relay(go, zombie);
            return go.transform;
        }

        /// <summary>Hits (Sender) and grenade blasts (DamageRedirect) on a body part reach the zombie.</summary>
        static void Relay(GameObject part, GameObject root)
        {
            // Sender forwards hits and DamageRedirect forwards blasts, both to the same root.
            part.AddComponent<Sender>().Destination = root;
            part.AddComponent<DamageRedirect>().Receiver = root;
        }
    }
}
