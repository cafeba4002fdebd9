/*
 * Loads the "_MainGameplay" scene additively while driving the loader bar, then finds the
 * Player-tagged object and drops it onto the ground beneath this object's position. Next it starts
 * the effect and respawn managers and enables the player's ActiveArea collider. Last it sets
 * isLoaded, hides the loader and sends an analytics view for the current arena or level.
 */
using UnityEngine;
using System.Collections;
using I2.Loc;

public class LoadGameplayComponent : SingletonTemporary<LoadGameplayComponent> {

    private AsyncOperation LoadOperation;
    public bool isLoaded;
    public GameObject PlayerGO;
    public Transform PlayerTransform;
    public Camera MainCamera;

    void Awake() {
        Destroy(GetComponent<Camera>());
    }

    // Use this for initialization
    IEnumerator Start() {
        LoadOperation = Application.LoadLevelAdditiveAsync("_MainGameplay");
        float t = 0f;
        while (!LoadOperation.isDone) {
            t += Time.deltaTime;
            // Elapsed time is added to half the load progress, so the bar reaches 1 within a
            // second. Example: progress 0.4 after 0.3 s shows 0.5.
            PlayServices.GetInstance().ShowLoader("Loading...", true, Mathf.Clamp(LoadOperation.progress * 0.5f + t, 0f, 1f));
            yield return null;
        }
        PlayServices.GetInstance().ShowLoader("Loading...", true, 1f);

        PlayerGO = GameObject.FindGameObjectWithTag("Player");
        MainCamera = Camera.main;
        PlacePlayerOnGround();
        EffectManager.GetInstance();
        RespawnManager.GetInstance().Init();
        PlayerGO.transform.FindChild("ActiveArea").GetComponent<SphereCollider>().enabled = true;
        isLoaded = true;
        PlayServices.GetInstance().HideLoader();
        SendAnalytics();

    }

    void PlacePlayerOnGround() {
        PlayerTransform = PlayerGO.transform;
        Ray dir = new Ray(transform.position, Vector3.down);
        RaycastHit rh;
        Physics.Raycast(dir, out rh, 10f);
        CharacterController cc = PlayerGO.GetComponent<CharacterController>();
        // Subtracting the controller center and adding half its height rests the capsule's bottom
        // an epsilon above the hit point.
        PlayerTransform.position = rh.point - cc.center + new Vector3(0, cc.height / 2f + Mathf.Epsilon, 0);
        PlayerTransform.rotation = transform.rotation;
    }

    void SendAnalytics() {
        // A non-negative arena index takes priority over the level index.
        int level = PlayerDataManager.CurrentArena >= 0 ? PlayerDataManager.CurrentArena : PlayerDataManager.CurrentLevel;
        PlayServices.GetInstance().AnalyticsSendView((Levels_Manager.GetInstance().Levels[level].isArena ? "Arena " : "Level") + Levels_Manager.GetInstance().Levels[level].Name);
    }

}
