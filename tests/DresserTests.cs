/*
 * Checks how Dresser dresses a character. It covers dressing from equipped items on the first
 * frame, from a loadout string and from single items, and how trails, effects and the background
 * layer respond. Every test starts from a freshly built duel scene, and the expected ids, colours
 * and lengths come from the items resource that SetupManager loads.
 */
using System;
using Spine;
using UnityEngine;
using Xunit;

// Tests share the engine's and the network's static state, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class DresserTests {
    Dresser character, rival;
    Skeleton skeleton;

    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own scene. Build clears the
    /// old objects, and AddComponent runs Awake at once, so the items are loaded before the test
    /// body runs.
    /// </summary>
    public DresserTests(){
        DuelScene.Build();
        character = DuelScene.character;
        rival = DuelScene.rival;
        skeleton = character.anim.skeleton;
    }

    /// <summary>
    /// FindIndex gives -1 when no effect is active, so this returns 0 then; otherwise it returns
    /// the 1-based number of the shown effect.
    /// </summary>
    static int ShownEffect(Dresser dresser){
        return Array.FindIndex(dresser.weaponEffectAssigner.effects, e => e.activeSelf) + 1;
    }

    static bool Drawn(GameObject trail){
        return trail.GetComponent<XftWeapon.XWeaponTrail>().drawn;
    }

    [Fact]
    public void StartDressesTheCharacterFromEquippedGear(){
        // The first frame calls Start on every component, and the assertions below expect the
        // character to be dressed by then.
        Engine.Frame(DuelScene.frameTime);

        Assert.Equal("sword1", skeleton.skin);
        Assert.Equal("Items/hat1", skeleton.attachments["Hat"]);
        Assert.Equal("Items/bracelet1", skeleton.attachments["Bracer"]);
        Assert.True(character.cloak.gameObject.activeSelf);
        // The hex components are divided by 255: 0x22 gives about 0.133. The line's end alpha 0x80
        // gives about 0.502.
        Assert.Equal(new Color(0x22 / 255f, 0x44 / 255f, 0xAA / 255f, 1f), character.cloak.cloakSprite.color);
        Assert.Equal(new Color(1f, 1f, 1f, 0x80 / 255f), character.cloak.lineRenderer.endColor);
        // SetLength stores -length at line point 1, so -3.5 means a cloak of length 3.5.
        Assert.Equal(-3.5f, character.cloak.lineRenderer.GetPosition(1).y);
        Assert.Equal("Textures/skin1", character.renderer.propertyBlock.GetTexture("_MaskTex").name);
        Assert.Equal(3, ShownEffect(character));
        Assert.Equal("TwoHandedIdle", character.anim.state.current);
        Assert.True(Drawn(character.weaponTrail) && Drawn(character.weaponTrail2));
        Assert.Equal(1.5f, character.weaponTrailTip2.transform.localPosition.y);
    }

    [Fact]
    public void LoadoutStringDressesEachPieceAndABadFieldSkipsOnlyItsOwn(){
        // The fields are separated by ';'. Here bracelet0 and nocloak leave the bracer empty and
        // the cloak hidden, while the other fields still apply.
        rival.DressWithJSON("4;dagger1;hat1;bracelet0;nocloak;skin1");

        Assert.Equal("dagger1", rival.anim.skeleton.skin);
        Assert.Equal(2, ShownEffect(rival));
        Assert.Equal("OneHandedIdle", rival.anim.state.current);
        Assert.Equal("Items/hat1", rival.anim.skeleton.attachments["Hat"]);
        // Reading a missing key from a Dictionary throws, so this passes only if the slot was
        // written with null.
        Assert.Null(rival.anim.skeleton.attachments["Bracer"]);
        Assert.False(rival.cloak.gameObject.activeSelf);
        Assert.Equal("Textures/skin1", rival.renderer.propertyBlock.GetTexture("_MaskTex").name);

        // An empty loadout returns the rival to the default skin, no hat and the general idle.
        rival.DressWithJSON("");

        Assert.Equal("default", rival.anim.skeleton.skin);
        Assert.Null(rival.anim.skeleton.attachments["Hat"]);
        Assert.Equal("GeneralIdle", rival.anim.state.current);
    }

    [Fact]
    public void HatAndWeaponAreShownHiddenAndDropped(){
        Engine.Frame(DuelScene.frameTime);

        // Hiding the weapon switches to the default skin and stops both trails; showing it
        // restores sword1 and both trails.
        character.SetWeaponVisible(false);
        Assert.Equal("default", skeleton.skin);
        Assert.False(Drawn(character.weaponTrail) || Drawn(character.weaponTrail2));
        character.SetWeaponVisible(true);
        Assert.Equal("sword1", skeleton.skin);
        Assert.True(Drawn(character.weaponTrail) && Drawn(character.weaponTrail2));

        // Dropping clears the Hat slot, yet SetHatVisible(true) brings hat1 back.
        character.DropHat();
        Assert.Null(skeleton.attachments["Hat"]);
        character.SetHatVisible(true);
        Assert.Equal("Items/hat1", skeleton.attachments["Hat"]);

        character.DropItems();
        Assert.Null(skeleton.attachments["Hat"]);
        Assert.Equal("default", skeleton.skin);
    }

    [Fact]
    public void ACloakIdDressesTheCloakFromTheCloakCategory(){
        // The "cloak" category name selects the cloak item, and cloak1 gives a line of length 2.
        rival.DressItem("cloak", "cloak1");

        Assert.True(rival.cloak.gameObject.activeSelf);
        Assert.Equal(-2f, rival.cloak.lineRenderer.GetPosition(1).y);
    }

    [Fact]
    public void TrailFollowsItsBoneEachFrame(){
        // The first frame runs Start; the bone values set afterwards take effect on the next
        // frame.
        Engine.Frame(DuelScene.frameTime);
        Bone bone = skeleton.FindBone("RightHandWeapon");
        bone.worldX = 1f;
        bone.worldY = 2f;
        bone.WorldRotationY = 120f;
        character.transform.position = new Vector3(5f, 0f, 0f);

        Engine.Frame(DuelScene.frameTime);

        // The trail sits at the character position plus the bone: (5, 0, 0) + (1, 2) = (6, 2, 0).
        // A bone rotation of 120 gives 30.
        Assert.Equal(new Vector3(6f, 2f, 0f), character.weaponTrail.transform.position);
        Assert.Equal(30f, character.weaponTrail.transform.rotation.eulerAngles.z);
    }

    [Fact]
    public void LayerMovesTwoWidthsWhenTheCameraPassesOneEitherWay(){
        // Layer 0 starts at x 0 with width 20, and the second layer starts at 20. Moving the
        // camera to 21 sends layer 0 ahead by two widths, to 40. Moving it back to -1 returns the
        // layer to 0.
        LayerObject layer = DuelScene.layers[0];
        Engine.Frame(DuelScene.frameTime);

        Camera.main.transform.position = new Vector3(21f, 0f, 0f);
        Engine.Frame(DuelScene.frameTime);
        Assert.Equal(40f, layer.transform.position.x);

        Camera.main.transform.position = new Vector3(-1f, 0f, 0f);
        Engine.Frame(DuelScene.frameTime);
        Assert.Equal(0f, layer.transform.position.x);
    }

    [Fact]
    public void WeaponLevelPicksTheEffect(){
        // Levels 3, 4 and 6 give effects 1, 2 and 3.
        rival.DressItem("weapon", "dagger1", 3);
        Assert.Equal(1, ShownEffect(rival));
        rival.DressItem("weapon", "dagger1", 4);
        Assert.Equal(2, ShownEffect(rival));
        rival.DressItem("weapon", "dagger1", 6);
        Assert.Equal(3, ShownEffect(rival));
    }
}
