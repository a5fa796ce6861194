/*
 * Shows two mirrored sweat-drop effects on a character's head while sweat is true. Start spawns
 * two copies of sweatDrop as children placed headWidth to either side. Each frame while sweating,
 * Update turns them on and faces the object toward targetCam; otherwise it hides them.
 */
using UnityEngine;

public class SweatScript : MonoBehaviour
{
    [SerializeField]
    public Transform targetCam;
    GameObject system_L;
    GameObject system_R;
    public GameObject sweatDrop;
    public float waitSeconds = 1f;
    public float headWidth = 1f;
    public bool sweat = false;
    
    
    void Start()
    {
        system_L = Instantiate(sweatDrop, transform.position, transform.rotation);
        system_R = Instantiate(sweatDrop, transform.position, transform.rotation);

        system_L.transform.parent = this.gameObject.transform;
        system_R.transform.parent = this.gameObject.transform;

        // headWidth is read only here, so changing it after Start does not move the drops.
        system_L.transform.localPosition = new Vector3(headWidth, 0f, 0f);
        // The right drop sits opposite the left one.
        system_R.transform.localPosition = new Vector3(-headWidth, 0f, 0f);
        
        system_R.transform.localScale = new Vector3(system_L.transform.localScale.x *-1,system_L.transform.localScale.y, system_L.transform.localScale.z );
    }

    // Update is called once per frame
    void Update()
    {
        if(sweat == true){
            this.transform.LookAt(targetCam);
            system_L.SetActive(true);
            system_R.SetActive(true);
        }
        else{
            system_L.SetActive(false);
            system_R.SetActive(false);
        }
    }
}
