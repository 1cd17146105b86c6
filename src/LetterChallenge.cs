/*
 * Shows the player's progress in spelling out the current word, with both the word index and the
 * count of revealed letters kept in ObscuredPrefs under "wordUnlocked" and "letterUnlocked".
 * OnEnable fills the texts from those keys, and ShowUnlockLetter then blinks in the newest letter.
 * When the word is complete, the word index advances and the letter count resets before
 * ShowUnlockWord runs. That method logs the completion, grows and shrinks the panel, and sends
 * gems flying to the counter, each adding 10 to "gems" as it lands.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using GameAnalyticsSDK;

public class LetterChallenge : MonoBehaviour {

    public Text yellowText;
    public Text transparentText;
    public Text rewardText;

    private void OnEnable() {
        // The faint text holds the whole word, and the yellow text covers only the revealed
        // letters, so letterUnlocked must not exceed the word's length. The reward is looked up by
        // word length.
        transparentText.text = GlobalManager.GetInstance().words[ObscuredPrefs.GetInt("wordUnlocked")];
        yellowText.text = GlobalManager
            .GetInstance()
            .words[ObscuredPrefs.GetInt("wordUnlocked")]
            .Substring(0, ObscuredPrefs.GetInt("letterUnlocked"));
		rewardText.text = "+" + GlobalManager.GetInstance().wordReward[GlobalManager.GetInstance().words[ObscuredPrefs.GetInt("wordUnlocked")].Length];
    }

    public void ShowUnlockLetter() {
        // Activating first runs OnEnable and lets the coroutine start, since Unity cannot start
        // coroutines on an inactive object.
        gameObject.SetActive(true);
        StartCoroutine("UnlockLetterRoutine");
    }

    IEnumerator UnlockLetterRoutine() {
        rewardText.gameObject.SetActive(false);

        string word = GlobalManager.GetInstance().words[ObscuredPrefs.GetInt("wordUnlocked")];
        // The caller must already have counted the new letter: letterUnlocked must be at least 1,
        // or Substring gets length -1.
        string oldStr = word.Substring(0, ObscuredPrefs.GetInt("letterUnlocked") - 1);
        string newStr = word.Substring(0, ObscuredPrefs.GetInt("letterUnlocked"));

        yellowText.text = oldStr;
        // The pauses shrink from 0.15 to 0.01 seconds, so the blink speeds up and ends showing the
        // new letter.
        yield return new WaitForSeconds(0.5f);
        GlobalManager.sfx.PlaySound("interfaceBlink");
        yellowText.text = newStr;
        yield return new WaitForSeconds(0.15f);
        yellowText.text = oldStr;
        yield return new WaitForSeconds(0.1f);
        yellowText.text = newStr;
        yield return new WaitForSeconds(0.07f);
        yellowText.text = oldStr;
        yield return new WaitForSeconds(0.05f);
        yellowText.text = newStr;
        yield return new WaitForSeconds(0.03f);
        yellowText.text = oldStr;
        yield return new WaitForSeconds(0.01f);
        yellowText.text = newStr;

        // For example, a five-letter word whose fifth letter was just revealed moves on to the
        // next word. The panel stays active here, and ShowUnlockWord's tween hides it.
        if (ObscuredPrefs.GetInt("letterUnlocked") == word.Length) {
            // After the last word the words start again from the first.
            ObscuredPrefs.SetInt("wordUnlocked", (ObscuredPrefs.GetInt("wordUnlocked") + 1) % GlobalManager.GetInstance().words.Length);
            ObscuredPrefs.SetInt("letterUnlocked", 0);
            ShowUnlockWord();
        }
        else {
            yield return new WaitForSeconds(3f);
            rewardText.gameObject.SetActive(true);
            gameObject.SetActive(false);
        }
    }

    public void ShowUnlockWord() {
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, "word_completed", ObscuredPrefs.GetInt("wordUnlocked").ToString());
		Amplitude.Instance.logEvent("word_completed", new Dictionary<string, object> { 
			{"word_number", ObscuredPrefs.GetInt("wordUnlocked") } }
		);
		// Stores the completion time as a Windows file-time long.
		ObscuredPrefs.SetLong("lastWordTime", System.DateTime.Now.ToFileTime());
        // The position and scale are restored after the shrink-to-zero, so the next showing looks
        // normal.
        Vector3 defPos = transform.position;
        Camera.main.GetComponent<LevelManager>().scoreText.gameObject.SetActive(false);
        LeanTween.scale(gameObject, Vector3.one * 1.7f, 1f).setEaseInOutQuad().setOnComplete(() => {
            LeanTween.scale(gameObject, Vector3.zero, 2f).setEaseInOutQuad().setOnComplete(() => {
                gameObject.transform.localScale = Vector3.one;
                gameObject.SetActive(false);
                transform.position = defPos;
                Camera.main.GetComponent<LevelManager>().scoreText.gameObject.SetActive(true);
            });
        });
        
        StartCoroutine ("UnlockWordRoutine");
    }

    IEnumerator UnlockWordRoutine() {        
        // Each gem is worth 10, so a reward of 50 spawns gems at i = 0, 10, 20, 30, 40: five gems,
        // 50 in all.
        // wordUnlocked already points at the next word, so the completed word is the one before it.
        string[] words = GlobalManager.GetInstance().words;
        // With 4 words and wordUnlocked wrapped to 0, (0 + 4 - 1) % 4 = 3 picks the last word.
        for(int i=0; i<GlobalManager.GetInstance().wordReward[words[(ObscuredPrefs.GetInt("wordUnlocked") + words.Length - 1) % words.Length].Length]; i+=10) {
            GameObject gem = (GameObject) Instantiate(Resources.Load("Gem"));
            // Removing the Gem component leaves a purely visual copy.
            Destroy(gem.GetComponent<Gem>());
            // The point is taken at viewport depth 10, then flattened to z = 0.
            Vector3 pos = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.88f, 10));
            gem.transform.position = new Vector3(pos.x, pos.y, 0f);
            LeanTween.rotate(gem, 
                new Vector3(Random.Range(-180, 180), Random.Range(-180, 180), Random.Range(-180, 180)), 
                0.5f);
			GlobalManager.sfx.PlaySound("gemCollected");
            LeanTween.move(gem, Camera.main.ViewportToWorldPoint(new Vector3(0.95f, 0.97f, 10)), 1f)
                .setEaseInQuad()
                .setOnComplete(()=>
            {
                Destroy(gem);
                // Gems are credited one by one as each tween ends, not up front.
                ObscuredPrefs.SetInt("gems", ObscuredPrefs.GetInt("gems")+10);
                Text gems = Camera.main.GetComponent<LevelManager>().gemsText;
                gems.GetComponent<Animator>().SetTrigger("shake");
                gems.GetComponent<Text>().text = string.Empty + ObscuredPrefs.GetInt("gems");
                GlobalManager.sfx.PlaySound("gemDisappear");
            });
            LeanTween.scale(gem, Vector3.one * 0.2f, 1f);

            // A random stagger spreads out the gem spawns.
            yield return new WaitForSeconds(Random.Range(0.05f, 0.2f));
        }
    }
}
