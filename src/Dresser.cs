/*
 * Dresses a Spine-animated character from item ids, either the equipped ones or ones passed in. A
 * weapon switches the skeleton skin and the idle animation, hats and bracelets set slot
 * attachments, a cloak toggles and tints a separate cloak object, and a skin swaps a mask texture
 * on the renderer. Item data comes from SetupManager's category list, where category 0 is read for
 * the weapon. Initialize runs from Start and, on the object named "Character", dresses everything
 * and ties weapon trails to hand bones, which Update then follows every frame. DressWithJSON takes
 * the same steps from a semicolon-separated string.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine.Unity;

public class Dresser : MonoBehaviour {

	public Cloak cloak;
	public Texture defaultTexture;
	public MeshRenderer renderer;
	public SkeletonAnimation anim;
	public bool isShowcase;
    public WeaponEffectAssigner weaponEffectAssigner;

	/// <summary>
	/// Bones the trails follow; they stay null unless Initialize found them, and a null bone keeps
	/// Update and every trail activation from touching that trail.
	/// </summary>
	private Spine.Bone trackedBone;
	private Spine.Bone trackedBone2;
	public GameObject weaponTrail;
	public GameObject weaponTrail2;
	public GameObject weaponTrailTip;
	public GameObject weaponTrailTip2;


	void Awake () {

    }

	void Start () {
		Initialize();
		weaponEffectAssigner.renderer = renderer;
	}

	public void SetHatVisible(bool visible){
		if(visible){
			DressItem("head", SetupManager.data.itemCategories[1].equippedItem.id);
		}else{
			UndressHat();
		}
	}

	public void SetWeaponVisible(bool visible){
		if(visible){
			// Setting the weapon id as the skin brings back the weapon attachments that
			// UndressWeapon cleared when it switched to the "default" skin.
			anim.skeleton.SetSkin(SetupManager.data.itemCategories[0].equippedItem.id);
			if(trackedBone != null && weaponTrail != null){
				weaponTrail.GetComponent<XftWeapon.XWeaponTrail>().Activate();
			}
			if(trackedBone2 != null && weaponTrail2 != null){
				weaponTrail2.GetComponent<XftWeapon.XWeaponTrail>().Activate();
			}
		}else{
			UndressWeapon();
		}
	}

	void Update () {
		if(trackedBone != null){
			// Bone world coordinates are in skeleton space, so TransformPoint moves them into
			// scene space; the z rotation is the bone's WorldRotationY minus 90 degrees.
			weaponTrail.transform.position = transform.TransformPoint(new Vector3(trackedBone.worldX, trackedBone.worldY, 0f));
			weaponTrail.transform.rotation = Quaternion.Euler(new Vector3(0f,0f,trackedBone.WorldRotationY - 90));
		}

		if(trackedBone2 != null){
			weaponTrail2.transform.position = transform.TransformPoint(new Vector3(trackedBone2.worldX, trackedBone2.worldY, 0f));
			weaponTrail2.transform.rotation = Quaternion.Euler(new Vector3(0f,0f,trackedBone2.WorldRotationY - 90));
		}
	}


	/// <summary>
	/// A level of -1 means the weapon's level is looked up by id; DressWithJSON passes its parsed
	/// level instead. An empty id does nothing at all.
	/// </summary>
	public void DressItem(string slot, string itemId, int level = -1){
		if(itemId != string.Empty){
			switch(slot){
				case "head":
					// "hat0" clears the slot instead of attaching anything, so it works as the
					// no-hat choice; "bracelet0" does the same below.
					if(itemId == "hat0"){
						anim.skeleton.SetAttachment("Hat", null);
					}else{
						anim.skeleton.SetAttachment("Hat", "Items/" + itemId);
					}
					break;
				case "bracelet":
					if(itemId == "bracelet0"){
						anim.skeleton.SetAttachment("Bracer", null);
					}else{
						anim.skeleton.SetAttachment("Bracer", "Items/" + itemId);
					}
					break;
				case "cloak":
					ToggleCloak(true, SetupManager.data.itemCategories[3].itemsByName[itemId]);
					break;
				// Any slot name not matched above is treated as a weapon, which is how DressAll's
				// wieldSlots values and DressWithJSON's "weapon" reach this branch.
				default:
					int lvl = level;
					if(lvl == -1){
						lvl = SetupManager.data.itemCategories[0].itemsByName[itemId].level;
					}
					// Level 6 is tested first so the broader > 3 test cannot catch it: level 6
					// gives effect 3, levels 4, 5 and anything above 6 give 2, and 3 or below give
					// 1.
					if(lvl == 6)
                    {
                        weaponEffectAssigner.AssignEffect(3);
					}
					else if(lvl > 3)
                    {
                        weaponEffectAssigner.AssignEffect(2);
					}
					else
					{
                        weaponEffectAssigner.AssignEffect(1);
					}

			        anim.skeleton.SetSkin(itemId);
					// Showcase copies always idle on "GeneralIdle"; otherwise ComboManager picks
					// an idle to suit the weapon item.
					if(isShowcase){
						anim.state.SetAnimation(0, "GeneralIdle", true);
					}else{
						anim.state.SetAnimation(0, ComboManager.GetIdleString(SetupManager.items[itemId]), true);
					}
					break;
			}
		}
	}

	public void DressAll(){
		// Everything is cleared first so a slot with nothing to dress does not keep an earlier
		// item.
		UndressAll();
		for(int i = 0; i < 6; i++){
			SetupManager.Item item = SetupManager.data.itemCategories[i].equippedItem;
			// Categories 0 to 2 are dressed through the first of their wield slots, so an item
			// with no wield slots is skipped.
			if(i < 3){
				if(item.wieldSlots.Count > 0){
					DressItem(item.wieldSlots[0], item.id);
				}
			}
			else if(i == 3){
				if(item.colors.Count > 0){
					ToggleCloak(true, item);
				}
			}
			else if(i == 4){
				ToggleSkin(true, item);
			}
		}
	}

    /// <summary>
    /// Expects fields in the order level;weapon;hat;bracelet;cloak;skin. Each slot is dressed in
    /// its own try, so a missing field or an unknown id only leaves that slot bare. A non-numeric
    /// level field parses to 0, which gives effect 1 rather than a level lookup.
    /// </summary>
    public void DressWithJSON(string rawJson)
    {
        UndressAll();
		// The generic idle is set before dressing; the weapon branch of DressItem then sets the
		// idle again as isShowcase demands.
		anim.state.SetAnimation(0, "GeneralIdle", true);
        if (rawJson != string.Empty && rawJson!=null)
        {
            string[] weaponSetup = rawJson.Split(';');
            int wepLevel = 0;
            int.TryParse(weaponSetup[0],out wepLevel);
            try
            {
                DressItem("weapon", weaponSetup[1], wepLevel);
            }
            catch
            {

            }
            //hat
            try
            {
                DressItem("head", weaponSetup[2]);
            }
            catch
            {

            }
            //bracelet
            try
            {
                DressItem("bracelet", weaponSetup[3]);                
            }
            catch
            {

            }
            //cloak
            try
            {
                ToggleCloak(true, SetupManager.items[weaponSetup[4]]);
            }
            catch
            {

            }
            //skin
            try
            {
                ToggleSkin(true, SetupManager.items[weaponSetup[5]]);
            }
            catch
            {

            }
        }
    }

	public void Initialize(){
		// Only the object named "Character" dresses from the equipped items and gets trails.
		// Weapon sub-categories 0 and 1 track both hand bones and turn on the second trail; every
		// other sub-category tracks the single "LowerHandle" bone.
		if(gameObject.name == "Character"){
			DressAll();
			int subCategory = SetupManager.data.itemCategories[0].equippedItem.subCategory;
			if(subCategory == 0 || subCategory == 1){
				trackedBone = anim.skeleton.FindBone("RightHandWeapon");
				trackedBone2 = anim.skeleton.FindBone("LeftHandWeapon");
				// The tip's local Y offset is the item's trailLength, which sets how far the trail
				// reaches from its bone.
				weaponTrailTip2.transform.localPosition = new Vector3(0f, SetupManager.data.itemCategories[0].equippedItem.trailLength, 0f);
				weaponTrail2.SetActive(true);
			}else{
				trackedBone = anim.skeleton.FindBone("LowerHandle");
			}
			weaponTrailTip.transform.localPosition = new Vector3(0f, SetupManager.data.itemCategories[0].equippedItem.trailLength, 0f);
			weaponTrail.SetActive(true);
			// FindBone returns null for a bone the skeleton lacks, and that trail then stays
			// inactive.
			if(trackedBone != null && weaponTrail != null){
				weaponTrail.GetComponent<XftWeapon.XWeaponTrail>().Activate();
			}
			if(trackedBone2 != null && weaponTrail2 != null){
				weaponTrail2.GetComponent<XftWeapon.XWeaponTrail>().Activate();
			}
		}
	}

	public void UndressAll(){
		UndressWeapon();
		UndressBracelet();
		UndressHat();
		ToggleSkin(false);
		ToggleCloak(false);
	}

	/// <summary>
	/// All five weapon attachment slots are nulled and the skin falls back to "default", so nothing
	/// weapon-related stays visible.
	/// </summary>
	public void UndressWeapon(){
		anim.skeleton.SetAttachment("Weapon", null);
		anim.skeleton.SetAttachment("InnerLeftHandWeapon", null);
		anim.skeleton.SetAttachment("OuterLeftHandWeapon", null);
		anim.skeleton.SetAttachment("InnerRightHandWeapon", null);
		anim.skeleton.SetAttachment("OuterRightHandWeapon", null);
		anim.skeleton.SetSkin("default");
		if(weaponTrail != null){
			weaponTrail.GetComponent<XftWeapon.XWeaponTrail>().Deactivate();
		}
		if(weaponTrail2 != null){
			weaponTrail2.GetComponent<XftWeapon.XWeaponTrail>().Deactivate();
		}
	}

	public void UndressHat(){
		anim.skeleton.SetAttachment("Hat", null);
	}

	public void UndressBracelet(){
		anim.skeleton.SetAttachment("Bracer", null);
	}

	/// <summary>
	/// An inactive call, or an item with no colors, hides the cloak. Otherwise the cloak is given
	/// this skeleton animation before being shown, then colored and sized from the item. An active
	/// call needs a non-null item, because its colors are read first.
	/// </summary>
	public void ToggleCloak(bool active, SetupManager.Item item = null){
		if(!active){

			cloak.gameObject.SetActive(false);
		}else if(item.colors.Count == 0){
			cloak.gameObject.SetActive(false);
		}else{
			cloak.anim = this.anim;
			cloak.gameObject.SetActive(true);
			if(active && item != null){
				SetCloakColor(item.colors);
				cloak.SetLength(item.length);
			}
		}
	}

	/// <summary>
	/// A MaterialPropertyBlock overrides "_MaskTex" on this renderer only and leaves the shared
	/// material alone. If no texture is found under Resources "Textures/&lt;id&gt;", the current
	/// mask stays. Turning the skin off does nothing when defaultTexture is unset.
	/// </summary>
	public void ToggleSkin(bool active, SetupManager.Item item = null){
		if(active){
			MaterialPropertyBlock mpb = new MaterialPropertyBlock();
			Texture tex = Resources.Load<Texture>("Textures/" + item.id);
			if(tex != null)
			{
				mpb.SetTexture("_MaskTex", tex);
				renderer.SetPropertyBlock(mpb);
			}

		}else if(defaultTexture != null)
		{
				MaterialPropertyBlock mpb = new MaterialPropertyBlock();
				mpb.SetTexture("_MaskTex", defaultTexture);
				renderer.SetPropertyBlock(mpb);

		}
	}

	/// <summary>
	/// Needs at least one entry, which ToggleCloak ensures. With one color, the sprite and both
	/// line ends share it. With two colors, the line fades from the first to the second, and the
	/// sprite takes the first.
	/// </summary>
	public void SetCloakColor(List<string> colorStrings){
		Color color = new Color();
		Color color2 = new Color();
		ColorUtility.TryParseHtmlString(colorStrings[0], out color);
		if(colorStrings.Count == 2){
			ColorUtility.TryParseHtmlString(colorStrings[1], out color2);
		}else{
			color2 = color;
		}
		cloak.cloakSprite.color = color;
		cloak.lineRenderer.SetColors(color, color2);
	}

	/// <summary>
	/// Hides the hat and the weapon through the same paths as SetHatVisible(false) and
	/// SetWeaponVisible(false).
	/// </summary>
	public void DropItems(){
		SetHatVisible(false);
		SetWeaponVisible(false);
	}

	public void DropHat(){
		SetHatVisible(false);
	}
}
