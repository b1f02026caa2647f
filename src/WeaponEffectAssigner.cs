using UnityEngine;

/// <summary>
/// Shows one of the weapon's three effect objects.
/// </summary>
public class WeaponEffectAssigner : MonoBehaviour {

	public MeshRenderer renderer;
	public GameObject[] effects;

	/// <summary>
	/// Shows effect 1, 2 or 3 and hides the others; the renderer is not needed for it.
	/// </summary>
	public void AssignEffect(int effect){
		for(int i = 0; i < effects.Length; i++){
			effects[i].SetActive(i == effect - 1);
		}
	}
}
