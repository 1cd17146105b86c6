/*
 * Shows the best score stored in ObscuredPrefs on the sign's text when it starts.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class BestSign : MonoBehaviour
{
    public TextMesh scoreText;

    void Start()
    {
        scoreText.text = "" + ObscuredPrefs.GetInt("bestScore");
    }
}
