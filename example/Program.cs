/*
 * Drives the garage and road game scripts from the command line through the stub host. The first
 * argument becomes the player's gold, and each further argument is a garage button press. After
 * each press a short run of frames is played and the car name, gold, visible button and camera
 * position are printed. A press that loads level 0 ends the garage part; the road scene is then
 * built on the cleared scene, its first segment is started, and twelve seconds of frames are
 * played. Each time a segment is taken into view or pooled it is printed, and the started key is
 * printed after Host.Quit.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: plays the host's part that Unity's scenes, buttons and frames would, for the garage and
/// then the road. Usage: GOLD CLICK..., CLICK being left, right, buy or play.
/// </summary>
public static class Program {
    public static void Main (string[] args) {
        // With no arguments args[0] throws IndexOutOfRangeException, and a non-integer throws
        // FormatException; the gold is stored before any frame so the first Update already reads
        // it.
        PlayerPrefs.SetInt ("playerScore", int.Parse (args[0]));
        MoveCamToObject garage = BuildGarage ();
        // At Time.deltaTime 0.02 this is about 13 frames (12 reach only 0.24 s), so every garage
        // script gets Start and some Updates before the first click.
        Play (0.25f);
        foreach (string click in args.Skip (1)) {
            switch (click) {
                case "left": garage.OnLeftClick (); break;
                case "right": garage.OnRightClick (); break;
                case "buy": garage.BuyCar (); break;
                case "play": garage.OnPlayClick (); break;
                // An unknown click throws and ends the run, with the clicks before it already
                // printed.
                default: throw new ArgumentException ("unknown click: " + click);
            }
            // LoadLevel clears the stub scene and all coroutines, so the garage objects no longer
            // get frames; the loop stops instead of clicking on them.
            if (Application.loadedLevel == 0) {
                Console.WriteLine ("play: level 0 loaded with car " + PlayerPrefs.GetInt ("currentCar"));
                break;
            }
            Play (0.25f);
            // The price label is the buy button's child 0, the Price text added in BuildGarage.
            string button = garage.play.gameObject.activeSelf ? "Play" : "Buy " + garage.buy.transform.GetChild (0).GetComponent<Text> ().text;
            Console.WriteLine ($"{click}: {garage.text.text}, gold {garage.totalGold.text}, {button}, camera {Camera.main.transform.position}");
        }
        // If no click loaded level 0, loadedLevel is still the stub's -1 and the run ends after
        // the garage.
        if (Application.loadedLevel != 0) {
            return;
        }
        // BuildRoad returns the reference first, so after Skip(1) segments[0] is Segment 1, the
        // one already in view.
        MainRoadSpawner[] segments = BuildRoad ().Skip (1).ToArray ();
        // All flags start false, so the first Report prints only Segment 1, the one active
        // segment, and nothing for the inactive pool.
        bool[] shown = new bool[segments.Length];
        Report (segments, shown);
        segments[0].StartGame ();
        // Twelve seconds at 0.02 s is about 600 frames, each followed by a Report that prints only
        // the segments whose state changed.
        for (float end = Time.time + 12; Time.time < end; ) {
            Host.Frame ();
            Report (segments, shown);
        }
        Host.Quit ();
        Console.WriteLine ("started after quit: " + PlayerPrefs.GetInt ("started"));
    }

    /// <summary>
    /// Compares each segment's activeSelf with the last state printed and prints only changes, with
    /// lane taken as the index of the first active car.
    /// </summary>
    static void Report (MainRoadSpawner[] segments, bool[] shown) {
        for (int i = 0; i < segments.Length; i++) {
            MainRoadSpawner s = segments[i];
            if (s.gameObject.activeSelf != shown[i]) {
                shown[i] = s.gameObject.activeSelf;
                int lane = Array.FindIndex (s.cars, c => c.activeSelf);
                Console.WriteLine ($"{Time.time:F2}s {s.gameObject.name} " + (shown[i]
                    ? $"out: car in lane {lane} at x {s.cars[lane].transform.localPosition.x:F2}, coins {Shown (s.coins)}, buildings {Shown (s.builds1)} | {Shown (s.builds2)}, power-up {Shown (s.powerUps)}"
                    : "back in the pool"));
            }
        }
    }

    static string Shown (GameObject[] objects) {
        // For example, active coins 0 and 2 give "0 2", and none active gives "-".
        string shown = string.Join (" ", Enumerable.Range (0, objects.Length).Where (i => objects[i].activeSelf));
        return shown == "" ? "-" : shown;
    }

    /// <summary>Plays frames for that many seconds of Time.time.</summary>
    public static void Play (float seconds) {
        // Stops at the first frame where Time.time reaches end, so it can overshoot by up to one
        // deltaTime; Play(1.01f) runs about 51 frames.
        for (float end = Time.time + seconds; Time.time < end; ) {
            Host.Frame ();
        }
    }

    static GameObject Child (GameObject parent, string name) {
        // The object starts at the scene root. Setting parent keeps its world position, so its
        // local position becomes minus the parent's world position.
        GameObject child = new GameObject (name);
        child.transform.parent = parent.transform;
        return child;
    }

    static GameObject[] Children (GameObject parent, string name, int count) {
        // Names carry the index, for example "Coin 0" to "Coin 3", and the array follows creation
        // order.
        return Enumerable.Range (0, count).Select (i => Child (parent, name + " " + i)).ToArray ();
    }

    /// <summary>The garage scene: a camera, five car points and cars, the labels and buttons.</summary>
    public static MoveCamToObject BuildGarage () {
        // The MainCamera tag lets Camera.main find this camera, since the stub looks it up by tag
        // among active objects.
        new GameObject ("Main Camera") { tag = "MainCamera" }.AddComponent<Camera> ();
        MoveCamToObject garage = new GameObject ("Garage").AddComponent<MoveCamToObject> ();
        // Car points are root objects at x 0, 10, 20, 30, 40; a test expects the camera at x 20
        // for car 2.
        garage.objects = Enumerable.Range (0, 5).Select (i => new GameObject ("Car " + i)).ToArray ();
        garage.cars = Children (garage.gameObject, "Car model", 5);
        for (int i = 0; i < 5; i++) {
            garage.objects[i].transform.position = new Vector3 (i * 10, 0, 0);
            // Bought is each model's child 0 and hidden until a purchase; the buying test reads it
            // through GetChild(0).
            Child (garage.cars[i], "Bought").SetActive (false);
        }
        garage.text = new GameObject ("Car name").AddComponent<Text> ();
        garage.totalGold = new GameObject ("Gold").AddComponent<Text> ();
        garage.play = new GameObject ("Play").AddComponent<Button> ();
        garage.buy = new GameObject ("Buy").AddComponent<Button> ();
        garage.buy.gameObject.SetActive (false);
        Child (garage.buy.gameObject, "Price").AddComponent<Text> ();
        return garage;
    }

    /// <summary>The road scene: the reference segment, a first segment in view and a pool of eight
    /// inactive ones under `parts`, in that order.</summary>
    public static MainRoadSpawner[] BuildRoad () {
        Transform parts = new GameObject ("parts").transform;
        MainRoadSpawner reference = BuildSegment ("Reference", null, parts);
        reference.gameObject.tag = "ReferencePrefab";
        // Host.Send skips disabled scripts, so the reference gets no OnEnable, Start or Update
        // until a test sets enabled to true.
        reference.enabled = false;
        for (int lane = 0; lane < 4; lane++) {
            // Rotation y equals the lane, so each lane differs and a copied rotation identifies
            // the lane it came from.
            reference.cars[lane].transform.localRotation = new Quaternion { y = lane, w = 1 };
        }
        MainRoadSpawner[] segments = new MainRoadSpawner[10];
        segments[0] = reference;
        for (int i = 1; i < segments.Length; i++) {
            segments[i] = BuildSegment ("Segment " + i, reference.gameObject, parts);
            // Segment 1 stays at the root, in view; Segments 2 to 9 are appended under parts in
            // order, so child 0 of parts is Segment 2.
            if (i > 1) {
                segments[i].transform.parent = parts;
            }
        }
        // The reference is activated before Segment 1, whose OnEnable is sent on the next line;
        // the stub's FindGameObjectWithTag only sees active objects.
        reference.gameObject.SetActive (true);
        segments[1].gameObject.SetActive (true);
        return segments;
    }

    // Fields are set while the segment is inactive, as a loaded scene does before OnEnable.
    static MainRoadSpawner BuildSegment (string name, GameObject reference, Transform parts) {
        GameObject segment = new GameObject (name);
        // AddComponent on an active object would send OnEnable at once, before cars and the other
        // arrays below are assigned.
        segment.SetActive (false);
        MainRoadSpawner spawner = segment.AddComponent<MainRoadSpawner> ();
        spawner.cars = Children (segment, "Car", 4);
        foreach (GameObject car in spawner.cars) {
            // The road tests check each car's Rigidbody for isKinematic and a mass of 100 after
            // layout.
            car.AddComponent<Rigidbody> ();
        }
        spawner.coins = Children (segment, "Coin", 4);
        spawner.builds1 = Children (segment, "Building left", 3);
        spawner.builds2 = Children (segment, "Building right", 3);
        spawner.powerUps = Children (segment, "Power-up", 3);
        Animation animation = segment.AddComponent<Animation> ();
        for (int i = 1; i <= 5; i++) {
            // Five one-second clips; the road tests expect RoadAnim2 after 1.01 s, and the segment
            // back in the pool about 5 s after StartGame.
            animation.AddClip (new AnimationClip { length = 1 }, "RoadAnim" + i);
        }
        spawner.parts = parts;
        spawner.roadPart = reference;
        return spawner;
    }
}
