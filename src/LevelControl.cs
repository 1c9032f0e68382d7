using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds no behaviour; Start and Update are empty, so attaching it has no effect.
/// </summary>
public class LevelControl : MonoBehaviour {
    // Start is called before the first frame update
    void Start () {

    }

    // Update is called once per frame
    void Update () {

    }
}
