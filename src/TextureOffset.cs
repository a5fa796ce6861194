/*
 * On start, takes the renderer's shared material into myMaterial, so that material is the one
 * shared by every renderer using it.
 */
using UnityEngine;

public class TextureOffset : MonoBehaviour {

    public float offsetSpeedX = 0.05f;
    public float offsetSpeedY = 0.05f;
    public float randomness = 1.5f;

    public Material myMaterial;
    public bool still = false;


    void Start() {
        myMaterial = gameObject.GetComponent<Renderer>().sharedMaterial;

    }
    void Update() {
    }
}
