/*
 * Builds road segments that are recycled through a pool held as the children of parts. When a
 * segment is enabled it hides all its buildings, cars, coins and power-ups, then randomly shows at
 * most one building per side, one car in a random lane, coins in the other lanes and rarely a
 * power-up. Once the game has started, enabling a segment also starts its animation queue, which
 * pulls the next pooled segment into play as the second clip begins, so each active segment brings
 * in its successor. When a segment's animation stops, Update sends it back to the end of the pool.
 * The PlayerPrefs key "started" is the shared flag that gates both this chaining and the
 * recycling.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MainRoadSpawner : MonoBehaviour {
    public GameObject[] cars, builds1, builds2, coins;
    public GameObject roadPart;
    public Transform parts;
    public GameObject[] powerUps;
    private bool startChecking;

    private void Awake () {

    }

    public void StartGame () {
        roadPart = GameObject.FindGameObjectWithTag("ReferencePrefab");
        // Queues the five RoadAnim clips on this object's Animation; passing true makes the queue
        // bring in the next segment from the pool.
        StartCoroutine (QueueAnim (gameObject, true, gameObject.GetComponent<Animation> ().GetClip ("RoadAnim1"), gameObject.GetComponent<Animation> ().GetClip ("RoadAnim2"), gameObject.GetComponent<Animation> ().GetClip ("RoadAnim3"), gameObject.GetComponent<Animation> ().GetClip ("RoadAnim4"), gameObject.GetComponent<Animation> ().GetClip ("RoadAnim5")));
        // Setting the flag here lets segments enabled later start their own animation queue from
        // OnEnable.
        PlayerPrefs.SetInt ("started", 1);
    }
    // Start is called before the first frame update
    void Start () {

    }

    void OnApplicationQuit () {
        // The flag is stored in PlayerPrefs and so outlives the session; clearing it here means
        // the next launch begins unstarted.
        PlayerPrefs.SetInt ("started", 0);
    }

    void OnEnable () {
        // The segment tagged ReferencePrefab is skipped entirely; the code only reads car
        // rotations from it.
        if (gameObject.tag != "ReferencePrefab") {
            if (PlayerPrefs.GetInt ("started") == 1) {
                StartGame ();
            }
            foreach (GameObject c in builds1) {
                c.SetActive (false);
            }
            // Range(0, 7) gives 0..6, so a building appears only when the roll is below the array
            // length; with 3 buildings that is 3 in 7.
            if (UnityEngine.Random.Range (0, 7) < builds1.Length) {
                builds1[UnityEngine.Random.Range (0, builds1.Length)].SetActive (true);
            }
            foreach (GameObject c in builds2) {
                c.SetActive (false);
            }
            if (UnityEngine.Random.Range (0, 7) < builds2.Length) {
                builds2[UnityEngine.Random.Range (0, builds2.Length)].SetActive (true);
            }
            foreach (GameObject c in cars) {
                c.SetActive (false);
            }
            foreach (GameObject c in coins) {
                c.SetActive (false);
            }
            foreach (GameObject c in powerUps) {
                c.SetActive (false);
            }
            // Picks the car lane, 0 to 3; the same index selects which car is shown and its x
            // range, and only the coins of the three other lanes may appear.
            int lane = UnityEngine.Random.Range (0, 4);
            switch (lane) {

                case 0:

                    cars[lane].transform.localPosition = new Vector3 (UnityEngine.Random.Range (5f, 7.2f), 0, 0);
                    // Each remaining lane shows its coin when Range(0, 4) returns 2, a 1 in 4
                    // chance; for example lane 0 can show coins 1, 2 and 3 but never coin 0 under
                    // the car.
                    if (UnityEngine.Random.Range (0, 4) == 2) {
                        coins[1].SetActive (true);

                    }
                    if (UnityEngine.Random.Range (0, 4) == 2) {
                        coins[2].SetActive (true);

                    }
                    if (UnityEngine.Random.Range (0, 4) == 2) {
                        coins[3].SetActive (true);

                    }
                    break;
                case 1:
                    cars[lane].transform.localPosition = new Vector3 (UnityEngine.Random.Range (8.2f, 11.1f), 0, 0);
                    if (UnityEngine.Random.Range (0, 4) == 2) {
                        coins[0].SetActive (true);

                    }
                    if (UnityEngine.Random.Range (0, 4) == 2) {
                        coins[2].SetActive (true);

                    }
                    if (UnityEngine.Random.Range (0, 4) == 2) {
                        coins[3].SetActive (true);

                    }
                    break;
                case 2:
                    cars[lane].transform.localPosition = new Vector3 (UnityEngine.Random.Range (11.2f, 14.3f), 0, 0);
                    if (UnityEngine.Random.Range (0, 4) == 2) {
                        coins[0].SetActive (true);

                    }
                    if (UnityEngine.Random.Range (0, 4) == 2) {
                        coins[1].SetActive (true);

                    }
                    if (UnityEngine.Random.Range (0, 4) == 2) {
                        coins[3].SetActive (true);

                    }
                    break;
                case 3:
                    cars[lane].transform.localPosition = new Vector3 (UnityEngine.Random.Range (14.2f, 16.5f), 0, 0);
                    if (UnityEngine.Random.Range (0, 4) == 2) {
                        coins[0].SetActive (true);

                    }
                    if (UnityEngine.Random.Range (0, 4) == 2) {
                        coins[1].SetActive (true);

                    }
                    if (UnityEngine.Random.Range (0, 4) == 2) {
                        coins[2].SetActive (true);

                    }
                    break;
            }
            // A 1 in 30 roll shows one of the first three power-ups, chosen uniformly.
            if (UnityEngine.Random.Range (0, 30) == 2) {
                powerUps[UnityEngine.Random.Range (0, 3)].SetActive (true);
            }

            // Copies the rotation of the matching car on the reference segment, so every spawned
            // car starts with that car's rotation.
            cars[lane].transform.localRotation = roadPart.GetComponent<MainRoadSpawner> ().cars[lane].transform.localRotation;
            // Each enable resets the car to kinematic with mass 100 before showing it.
            cars[lane].GetComponent<Rigidbody> ().isKinematic = true;

            cars[lane].GetComponent<Rigidbody> ().mass = 100;

            cars[lane].SetActive (true);

        }

    }

    // Update is called once per frame
    void Update () {
        // Returns to the pool only when the animation has finished and the game has started, which
        // keeps idle segments in the menu visible; the reference segment never does.
        if (gameObject.GetComponent<Animation> ().isPlaying == false && gameObject.tag != "ReferencePrefab") {
            if (PlayerPrefs.GetInt ("started") == 1) {
                gameObject.SetActive (false);
                // Moving the segment to the end of parts makes the pool first in, first out, since
                // InstantiatePool always takes child 0.
                gameObject.transform.parent = parts;
                gameObject.transform.SetAsLastSibling ();
            }
        }
    }

    /// <summary>
    /// Plays the clips one after another, waiting each clip's length before advancing; when spawn
    /// is true, the next segment is pulled from the pool just before the second clip plays.
    /// </summary>
    IEnumerator QueueAnim (GameObject obj, bool spawn, params AnimationClip[] anim) {
        int index = 0;
        obj.GetComponent<Animation> ().clip = anim[index];
        while (index < anim.Length) {
            if (index == 1 && spawn) {
                InstantiatePool ();

            }
            obj.GetComponent<Animation> ().Play ();
            yield return new WaitForSeconds (anim[index].length);
            index++;
            try {
                obj.GetComponent<Animation> ().clip = anim[index];
            } catch (Exception) {

            }
        }

    }
    /// <summary>
    /// Takes the oldest pooled segment and enables it, which runs its OnEnable while it is still
    /// under parts, then detaches it so it leaves the pool; parts needs at least one child here.
    /// </summary>
    void InstantiatePool () {
        parts.GetChild (0).gameObject.SetActive (true);
        parts.GetChild (0).parent = null;
    }
}
