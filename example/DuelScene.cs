// The duel scene that the Unity editor would hold, built in code, and the frames that run it.
// The start and the tests both build it here.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Spine;
using Spine.Unity;
using XftWeapon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public static class DuelScene {
    public const float frameTime = 0.1f;

    public static LayerObject[] layers;
    public static Dresser character;
    public static Dresser rival;

    /// <summary>
    /// Ends the scene that ran before and builds the duel's, build index 1.
    /// </summary>
    public static void Build(){
        SceneManager.LoadScene(1);
        Add<Camera>("Main Camera");
        layers = new[] { Layer("Background", 0f), Layer("Background (2)", 20f) };
        Add<SetupManager>("SetupManager");
        character = Character("Character");
        character.gameObject.AddComponent<CharacterController>();
        rival = Character("Rival");

        GameObject managers = new GameObject("DuelManager");
        DuelManager duelManager = managers.AddComponent<DuelManager>();
        duelManager.photonView = managers.AddComponent<PhotonView>();
        managers.AddComponent<ObserverCenter>();
        managers.AddComponent<NpcManager>();
        MatchmakingManager matchmaking = managers.AddComponent<MatchmakingManager>();
        matchmaking.rating = 1500;
        matchmaking.mu = 25f;
        matchmaking.sigma = 8.3f;
        managers.AddComponent<SceneLoader>();
        Add<InputManager>("InputManager").gameObject.SetActive(false);
    }

    /// <summary>
    /// The local player creates the room; the rival joins it ready, with a higher mastery.
    /// </summary>
    public static PhotonPlayer JoinRoomWithRival(){
        PhotonServer.CreateRoom("Player");
        return PhotonServer.Join("Rival", new Hashtable {
            { "rating", 1450 }, { "mu", 24.1f }, { "sigma", 7.9f }, { "mastery", 3 },
            { "isTeam1", false }, { "isReady", true }, { "multiplier", 1.5f } });
    }

    /// <summary>
    /// Runs frames until done says so, at most maxFrames of them; true when done.
    /// </summary>
    public static bool RunUntil(Func<bool> done, int maxFrames = 600){
        for(int i = 0; i < maxFrames && !done(); i++){
            Engine.Frame(frameTime);
        }
        return done();
    }

    static T Add<T>(string name) where T : Component, new(){
        return new GameObject(name).AddComponent<T>();
    }

    static LayerObject Layer(string name, float x){
        GameObject layer = new GameObject(name);
        layer.transform.position = new Vector3(x, 0f, 10f);
        layer.AddComponent<SpriteRenderer>().size = new Vector3(20f, 10f, 0f);
        return layer.AddComponent<LayerObject>();
    }

    static Dresser Character(string name){
        GameObject body = new GameObject(name);
        SkeletonAnimation anim = body.AddComponent<SkeletonAnimation>();
        foreach(string bone in new[] { "RightHandWeapon", "LeftHandWeapon", "LowerHandle" }){
            anim.skeleton.bones.Add(new Bone(bone));
        }
        Dresser dresser = body.AddComponent<Dresser>();
        dresser.anim = anim;
        dresser.renderer = body.AddComponent<MeshRenderer>();
        dresser.cloak = Add<Cloak>(name + "/Cloak");
        dresser.cloak.cloakSprite = dresser.cloak.gameObject.AddComponent<SpriteRenderer>();
        dresser.cloak.lineRenderer = dresser.cloak.gameObject.AddComponent<LineRenderer>();
        dresser.weaponEffectAssigner = Add<WeaponEffectAssigner>(name + "/Effects");
        dresser.weaponEffectAssigner.effects = new[] { new GameObject("Effect1"), new GameObject("Effect2"), new GameObject("Effect3") };
        dresser.weaponTrail = Add<XWeaponTrail>(name + "/Trail").gameObject;
        dresser.weaponTrail2 = Add<XWeaponTrail>(name + "/Trail2").gameObject;
        dresser.weaponTrailTip = new GameObject(name + "/Trail/Tip");
        dresser.weaponTrailTip2 = new GameObject(name + "/Trail2/Tip");
        return dresser;
    }
}
