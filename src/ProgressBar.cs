using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level-mode bar: the level number, how far the climber is toward the finish flag, and a mark
/// at the best run. Values run from 0 to 1.
/// </summary>
public class ProgressBar : MonoBehaviour {
	public Text levelText;
	public Image fill;
	public RectTransform bestMark;
	public float progress;

	public void SetText(string text) {
		levelText.text = text;
	}

	public void SetProgress(float value) {
		progress = value;
		fill.fillAmount = value;
	}

	public void SetBest(float value) {
		bestMark.gameObject.SetActive(value > 0);
		bestMark.anchoredPosition = new Vector2(GetComponent<RectTransform>().sizeDelta.x * value, bestMark.anchoredPosition.y);
	}
}
