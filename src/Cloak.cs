using UnityEngine;
using Spine.Unity;

/// <summary>
/// The character's cape: a sprite and a line hanging from it, coloured and sized by the cloak item.
/// </summary>
public class Cloak : MonoBehaviour {

	public SkeletonAnimation anim;
	public SpriteRenderer cloakSprite;
	public LineRenderer lineRenderer;

	/// <summary>
	/// The line runs from the top of the cape straight down for the given length.
	/// </summary>
	public void SetLength(float length){
		lineRenderer.SetPosition(1, new Vector3(0f, -length, 0f));
	}
}
