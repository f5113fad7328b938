/*
 * At level start, randomly spawns at most one of five creature prefabs at this object's position,
 * so two creature animations never play at once.
 */
using UnityEngine;

public class CreatureManager : MonoBehaviour
{
    //choose which creature randomly at level load


    public GameObject Prefab1;
    public GameObject Prefab2;
    public GameObject Prefab3;
    public GameObject Prefab4;
    public GameObject Prefab5;

    int RandomNumber; 



    // Start is called before the first frame update
    void Start()
    {
        //creature animation controlled via Animator

        //only have 1 active creature, so both animations dont run
        //and choose at random which one to spawn
        RandomNumber = Random.Range(0, 6);

        // A draw of 0 spawns nothing, so some levels have no creature at all. A draw whose prefab
        // slot is unassigned also spawns nothing, because of the null checks.
        switch (RandomNumber)
        {
            case 0:
                break;
            case 1:
                if (Prefab1 != null)
                {
                    Instantiate(Prefab1, transform.position, Quaternion.identity);
                }
                break;
            case 2:
                if (Prefab2 != null)
                {
                    Instantiate(Prefab2, transform.position, Quaternion.identity);
                }
                break;
            case 3:
                if (Prefab3 != null)
                {
                    Instantiate(Prefab3, transform.position, Quaternion.identity);
                }
                break;
            case 4:
                if (Prefab4 != null)
                {
                    Instantiate(Prefab4, transform.position, Quaternion.identity);
                }
                break;
            case 5:
                if (Prefab5 != null)
                {
                    Instantiate(Prefab5, transform.position, Quaternion.identity);
                }
                break;


            default:
                break;
        }

    }

    // Update is called once per frame
    void Update()
    {

    }
}
