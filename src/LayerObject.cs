/*
 * Wraps a sprite sideways by twice its width whenever the main camera gets more than one width
 * away from it.
 */
using UnityEngine;

public class LayerObject : MonoBehaviour {

    private SpriteRenderer sr;
    public float width;

    const float offset = 0f;

    void Start () {
        sr = GetComponent<SpriteRenderer>();
        width = (sr.bounds.max.x - transform.position.x) * 2;
    }

    // Update is called once per frame
    void Update () {
        if(Camera.main.transform.position.x - transform.position.x > width){
            // With width 10, object at 10 and camera at 25, the gap of 15 exceeds 10, so the
            // object moves to 30.
            transform.position += new Vector3(width * 2, 0, 0);
        }else if(transform.position.x - Camera.main.transform.position.x > width){
            transform.position -= new Vector3(width * 2, 0, 0);
        }
    }
}
