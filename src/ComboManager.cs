using UnityEngine;

/// <summary>
/// Names the character's animations for the weapon it holds.
/// </summary>
public class ComboManager : MonoBehaviour {

	/// <summary>
	/// Subcategories 0 and 1 are held in both hands; any other weapon is held in one.
	/// </summary>
	public static string GetIdleString(SetupManager.Item weapon){
		switch(weapon.subCategory){
			case 0:
				return "TwoHandedIdle";
			case 1:
				return "DualWieldIdle";
			default:
				return "OneHandedIdle";
		}
	}
}
