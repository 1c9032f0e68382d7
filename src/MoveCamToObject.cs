/*
 * Drives a car selection screen: the camera slides between the entries of objects, a label shows
 * the selected name, and the Play or Buy button is shown based on PlayerPrefs lock flags. Keys
 * is1locked to is4locked hold 1 while a car is locked and 2 after purchase; index 0 has no key, so
 * it reads as unlocked. Buying costs the index times 500 gold from playerScore, and Play stores
 * the choice as currentCar and loads scene 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MoveCamToObject : MonoBehaviour {
    public GameObject[] objects, cars;
    public Text text, totalGold;
    int currentIndex;
    public Button play, buy;

    void Start () {
        // Only missing keys are written, so cars already bought keep their value of 2.
        if (PlayerPrefs.HasKey ("is1locked") == false) {
            PlayerPrefs.SetInt ("is1locked", 1);

        }
        if (PlayerPrefs.HasKey ("is2locked") == false) {
            PlayerPrefs.SetInt ("is2locked", 1);
        }
        if (PlayerPrefs.HasKey ("is3locked") == false) {
            PlayerPrefs.SetInt ("is3locked", 1);
        }
        if (PlayerPrefs.HasKey ("is4locked") == false) {
            PlayerPrefs.SetInt ("is4locked", 1);
        }
        // Opens on the car last played, which is 0 when currentCar has never been set.
        StartCoroutine (MoveToPosition (PlayerPrefs.GetInt ("currentCar"), 0.2f));

    }
    void Update () {
        // Refreshes the gold label every frame from playerScore.
        totalGold.text = PlayerPrefs.GetInt ("playerScore").ToString ();
    }
    /// <summary>
    /// Records the index in currentIndex and selectedCar at once, then lerps the camera from its
    /// current position to the target over time seconds and snaps it exactly onto the target at the
    /// end.
    /// </summary>
    public IEnumerator MoveToPosition (int objIndex, float time) {

        currentIndex = objIndex;
        PlayerPrefs.SetInt ("selectedCar", currentIndex);
        Vector3 newPosition = objects[objIndex].transform.position;

        text.text = objects[objIndex].name;

        float elapsedTime = 0;

        Vector3 startingPos = Camera.main.transform.position;
        while (elapsedTime < time) {
            print (startingPos + "/" + newPosition);
            Camera.main.transform.position = Vector3.Lerp (startingPos, newPosition, (elapsedTime / time));
            elapsedTime += Time.deltaTime;

            yield return null;
        }
        Camera.main.transform.position = newPosition;

    }
    public void OnLeftClick () {
        if (currentIndex > 0) {
            StartCoroutine (MoveToPosition (currentIndex - 1, 0.2f));
            // StartCoroutine runs MoveToPosition up to its first yield, so currentIndex already
            // holds the new index here; for index 2 the button reads (1000 gold).
            if (PlayerPrefs.GetInt ("is" + currentIndex + "locked") == 1) {
                play.gameObject.SetActive (false);
                buy.gameObject.SetActive (true);

                buy.transform.GetChild (0).GetComponent<Text> ().text = "(" + (currentIndex * 500) + " gold)";
            } else {
                buy.gameObject.SetActive (false);
                play.gameObject.SetActive (true);

            }
        }

    }
    public void OnRightClick () {
        // The index stops at 4, so objects needs at least five entries.
        if (currentIndex < 4) {
            StartCoroutine (MoveToPosition (currentIndex + 1, 0.2f));
            if (PlayerPrefs.GetInt ("is" + currentIndex + "locked") == 1) {
                play.gameObject.SetActive (false);
                buy.gameObject.SetActive (true);

                buy.transform.GetChild (0).GetComponent<Text> ().text = "(" + (currentIndex * 500) + " gold)";
            } else {
                buy.gameObject.SetActive (false);
                play.gameObject.SetActive (true);

            }
        }
    }
    public void OnPlayClick () {
        PlayerPrefs.SetInt ("currentCar", currentIndex);
        Application.LoadLevel (0);
    }
    public void BuyCar () {
        // For index 3 the price is 1500; with less gold nothing changes.
        if (PlayerPrefs.GetInt ("playerScore") >= currentIndex * 500) {
            PlayerPrefs.SetInt ("playerScore", PlayerPrefs.GetInt ("playerScore") - currentIndex * 500);
            cars[currentIndex].transform.GetChild (0).gameObject.SetActive (true);
            buy.gameObject.SetActive (false);
            play.gameObject.SetActive (true);

            // Marks the car bought with 2, so the lock check shows Play for it from then on.
            PlayerPrefs.SetInt ("is" + currentIndex + "locked", 2);
        }
    }
}
