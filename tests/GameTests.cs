/*
 * Builds the example's garage or road scene and advances time with Program.Play or single
 * Host.Frame calls. Script methods are called directly in place of button presses. Each test then
 * checks the game scripts' results through PlayerPrefs keys, active flags, animation clips and the
 * order of children under parts.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

// One test a job, through the example's scenes. The stand-in's state is static, so each test starts
// from a new scene and empty PlayerPrefs.
public class GameTests {
    /// <summary>
    /// Time.time is never reset, so each test measures its durations from wherever the clock
    /// stands; LoadLevel also drops the previous test's coroutines.
    /// </summary>
    public GameTests () {
        Application.LoadLevel (1);
        PlayerPrefs.DeleteAll ();
    }

    static bool Shown (Component component) {
        return component.gameObject.activeSelf;
    }

    [Fact]
    public void StartGamePlaysTheClipsAndTakesTheNextSegmentAfterTheFirst () {
        MainRoadSpawner[] road = Program.BuildRoad ();
        Animation animation = road[1].GetComponent<Animation> ();
        road[1].StartGame ();
        Assert.True (animation.isPlaying && animation.clip == animation.GetClip ("RoadAnim1"));
        Assert.Equal (1, PlayerPrefs.GetInt ("started"));
        Program.Play (1.01f);
        Assert.Same (animation.GetClip ("RoadAnim2"), animation.clip);
        Assert.True (Shown (road[2]) && road[2].transform.parent == null);
        Assert.True (road[2].GetComponent<Animation> ().isPlaying);
        Assert.Same (road[3].transform, road[1].parts.GetChild (0));
    }

    [Fact]
    public void EnabledSegmentLaysOutOneCarAndLeavesTheReferenceAlone () {
        MainRoadSpawner[] road = Program.BuildRoad ();
        // Lane l's car must lie between from[l] and to[l] in x, for example lane 2 within 11.2 to
        // 14.3. The layout is random, so it is redrawn 200 times, and each inactive-to-active
        // toggle sends OnEnable.
        float[] from = { 5f, 8.2f, 11.2f, 14.2f }, to = { 7.2f, 11.1f, 14.3f, 16.5f };
        for (int n = 0; n < 200; n++) {
            road[1].gameObject.SetActive (false);
            road[1].gameObject.SetActive (true);
            GameObject car = Assert.Single (road[1].cars, c => c.activeSelf);
            int lane = Array.IndexOf (road[1].cars, car);
            Assert.InRange (car.transform.localPosition.x, from[lane], to[lane]);
            // Lane rotations on the reference differ (y equals lane), so equality shows the car
            // took its own lane's rotation.
            Assert.Equal (road[0].cars[lane].transform.localRotation, car.transform.localRotation);
            Assert.True (car.GetComponent<Rigidbody> ().isKinematic);
            // 100 differs from the stub's default mass of 1, so the layout must set it.
            Assert.Equal (100, car.GetComponent<Rigidbody> ().mass);
            Assert.False (road[1].coins[lane].activeSelf);
            Assert.True (road[1].builds1.Count (b => b.activeSelf) <= 1 && road[1].builds2.Count (b => b.activeSelf) <= 1);
        }
        // Enabling the reference lets its OnEnable be sent; its cars, coins and left buildings
        // must all stay active, as the builder made them.
        road[0].enabled = true;
        road[0].gameObject.SetActive (false);
        road[0].gameObject.SetActive (true);
        Assert.All (road[0].cars.Concat (road[0].coins).Concat (road[0].builds1), o => Assert.True (o.activeSelf));
    }

    [Fact]
    public void SegmentGoesBackToThePoolAfterItsClipsOnlyOnceTheGameHasStarted () {
        MainRoadSpawner[] road = Program.BuildRoad ();
        Transform parts = road[1].parts;
        // The reference runs Start and Update in every frame. Six seconds without StartGame must
        // not pool Segment 1. After StartGame, 5.1 s covers five one-second clips; Segment 1 must
        // then be inactive and the last child of parts, while the reference stays active.
        road[0].enabled = true;
        Program.Play (6);
        Assert.True (Shown (road[1]));
        road[1].StartGame ();
        Program.Play (5.1f);
        Assert.False (Shown (road[1]));
        Assert.True (Shown (road[0]));
        Assert.Same (road[1].transform, parts.GetChild (road.Count (s => s.transform.parent == parts) - 1));
    }

    [Fact]
    public void QuitClearsStarted () {
        // StartGame sets started to 1, as the first road test checks, and Quit must bring it back
        // to 0.
        Program.BuildRoad ()[1].StartGame ();
        Host.Quit ();
        Assert.Equal (0, PlayerPrefs.GetInt ("started"));
    }

    [Fact]
    public void GarageOpensOnTheLastPlayedCarWithUnboughtCarsLocked () {
        PlayerPrefs.SetInt ("currentCar", 2);
        // Per the buying test, 2 marks a bought car and 1 a locked one. Unset keys for cars 1, 2
        // and 4 must come out 1, while car 3 keeps 2. The camera must stand at car 2's point, x =
        // 2 × 10.
        PlayerPrefs.SetInt ("is3locked", 2);
        MoveCamToObject garage = Program.BuildGarage ();
        Program.Play (0.25f);
        Assert.Equal (new[] { 1, 1, 2, 1 }, new[] { 1, 2, 3, 4 }.Select (i => PlayerPrefs.GetInt ("is" + i + "locked")));
        Assert.Equal (20, Camera.main.transform.position.x);
        Assert.Equal ("Car 2", garage.text.text);
        Assert.Equal (2, PlayerPrefs.GetInt ("selectedCar"));
    }

    [Fact]
    public void GoldIsShownEachFrame () {
        MoveCamToObject garage = Program.BuildGarage ();
        // The label must follow playerScore at every frame, so a change shows at the next Update.
        PlayerPrefs.SetInt ("playerScore", 750);
        Host.Frame ();
        Assert.Equal ("750", garage.totalGold.text);
        PlayerPrefs.SetInt ("playerScore", 120);
        Host.Frame ();
        Assert.Equal ("120", garage.totalGold.text);
    }

    [Fact]
    public void BrowsingShowsBuyOnLockedCarsAndStopsAtBothEnds () {
        // Only car 2 is bought. A left click on car 0 stays there, car 1 shows Buy at 500 gold,
        // car 2 shows Play, and three right clicks from car 2 stop at car 4.
        PlayerPrefs.SetInt ("is2locked", 2);
        MoveCamToObject garage = Program.BuildGarage ();
        Program.Play (0.25f);
        garage.OnLeftClick ();
        Assert.Equal ("Car 0", garage.text.text);
        garage.OnRightClick ();
        Assert.True (Shown (garage.buy) && !Shown (garage.play));
        Assert.Equal ("(500 gold)", garage.buy.transform.GetChild (0).GetComponent<Text> ().text);
        garage.OnRightClick ();
        Assert.True (Shown (garage.play) && !Shown (garage.buy));
        for (int i = 0; i < 3; i++) {
            garage.OnRightClick ();
        }
        Assert.Equal ("Car 4", garage.text.text);
    }

    [Fact]
    public void BuyingTakesThePriceOnlyWithEnoughGold () {
        // 1400 gold buys car 2 and leaves 400, so car 2 costs 1000. Car 3 is then unaffordable,
        // and gold, its hidden Bought child, the Buy button and is3locked = 1 all stay as they
        // were.
        PlayerPrefs.SetInt ("playerScore", 1400);
        MoveCamToObject garage = Program.BuildGarage ();
        Program.Play (0.25f);
        garage.OnRightClick ();
        garage.OnRightClick ();
        garage.BuyCar ();
        Assert.Equal (400, PlayerPrefs.GetInt ("playerScore"));
        Assert.True (garage.cars[2].transform.GetChild (0).gameObject.activeSelf);
        Assert.True (Shown (garage.play) && !Shown (garage.buy));
        Assert.Equal (2, PlayerPrefs.GetInt ("is2locked"));
        garage.OnRightClick ();
        garage.BuyCar ();
        Assert.Equal (400, PlayerPrefs.GetInt ("playerScore"));
        Assert.False (garage.cars[3].transform.GetChild (0).gameObject.activeSelf);
        Assert.True (Shown (garage.buy) && !Shown (garage.play));
        Assert.Equal (1, PlayerPrefs.GetInt ("is3locked"));
    }

    [Fact]
    public void PlaySavesTheCarAndLoadsLevelZero () {
        // Car 1 is marked bought so Play shows on it; the Play click must store it as currentCar
        // and load level 0.
        PlayerPrefs.SetInt ("is1locked", 2);
        MoveCamToObject garage = Program.BuildGarage ();
        Program.Play (0.25f);
        garage.OnRightClick ();
        garage.OnPlayClick ();
        Assert.Equal (1, PlayerPrefs.GetInt ("currentCar"));
        Assert.Equal (0, Application.loadedLevel);
    }
}
