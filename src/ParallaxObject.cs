/*
 * Shifts the object horizontally against the main camera's x position, scaled by its depth.
 */
using UnityEngine;

public class ParallaxObject : MonoBehaviour {
    const float PARALLAX_DIVISOR = 100f;
    const float PARALLAX_MIN_Z = -100;
    Vector3 origPos;

    void Awake()
    {
        origPos = transform.position;
    }

    public void OnDestroy()
    {

    }

    void Start () {

    }

    void Update () {
        float cameraX = Camera.main.transform.position.x;
        float zPos = transform.position.z;

        // With z 10 and camera x 50 the offset is -5; negative z moves with the camera.
        transform.position = new Vector3(origPos.x - cameraX * zPos / PARALLAX_DIVISOR, origPos.y, transform.position.z);
    }
}
