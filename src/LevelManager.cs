/*
 * Runs one round of the hammer-climbing game in this scene. Awake swaps in the chosen character
 * model, and Start builds the course: either one numbered level with a finish flag, or a shuffled
 * run drawn from four terrain paths. Start also prepares the hidden cave packets, subscribes to
 * hazard and collision events and resets the score. Update and FixedUpdate turn press, hold and
 * release into charge and hit calls on Character, while the collision handlers decide score, gems,
 * hazards, cave trips and death. Every death goes through HandleDie, which after one second either
 * offers a second chance or sends GameOver; lasting counters live in ObscuredPrefs.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using EZObjectPools;
using Facebook.Unity;
using GameAnalyticsSDK;

public class LevelManager : MonoBehaviour {
	public Character character;
	public ParticleSystem particlesSnow;
	public ParticleSystem particlesSparks;
	public ParticleSystem particlesIcicle;
	public ParticleSystem particlesEagle;
	public ParticleSystem particlesSpike;
	public ParticleSystem particlesCharSmoke;
	public ParticleSystem particlesSnowBody;
	public ParticleSystem particlesGroundBody;
	public ParticleSystem particlesCave;
	public Text scoreText;
	public Text gemsText;
	public GameObject startButton;
	public GameObject buttonSecondChance;
	public GameObject sunLight;
	public GameObject terrainContainer;
	/// <summary>
	/// Cave packet chosen on entering a cave; it is destroyed again on leaving.
	/// </summary>
	private GameObject terrainContainerCave;
	/// <summary>
	/// Set by volcano and eagle deaths so OnSecondChance can remove what killed the character.
	/// </summary>
	private GameObject deathObstacle;
	/// <summary>
	/// Each packet is removed from this list when chosen, so one round never reuses a cave.
	/// </summary>
	public List<TerrainManager> cavePackets; //set in editor
	public GameObject iconThumb;
	public GameObject iconWarning;
	public GameObject buttonChooseChar;
	public GameObject snowEffect;
	public GameObject caveEffect;
	public GameObject caveBg;
	public ProgressBar progressBar;
	/// <summary>
	/// Vertical distance from the body to the finish flag at Start; it stays 0 in adventure mode,
	/// and that disables the progress bar updates and the best-score marker.
	/// </summary>
	public float levelLength;
	private FinishFlag finishFlag;
	public Texture2D screenShotTex; //end screenshot
	private GameObject caveEntrance;
	/// <summary>
	/// The last breaking ice the body landed on; the next landing is compared with it to start or
	/// end a break timer.
	/// </summary>
	private BreakingIce breakingIce;
	[HideInInspector]public bool gameStarted = false;
	private bool secondChanceUsed = false;
	private bool pendingIcicle = false;
	[HideInInspector]public System.DateTime gameStartTime;
	
	public GameObject prefabIcicle;
	private EZObjectPool iciclesPool;

	/// <summary>
	/// World distance below which a gem counts as touched by the body or the hammer.
	/// </summary>
	private float gemRadius = 0.26f;
	/// <summary>
	/// Seconds before ice breaks, an icicle drops or an avalanche hits; each warning starts pulsing
	/// one second earlier.
	/// </summary>
	private float iceBreakTime = 5;
	private float icicleFallTime = 5;
	private float avalancheFallTime = 2;

	/// <summary>
	/// Index of the selected character, used in the model resource name and as a prefix on
	/// character sounds.
	/// </summary>
	private int currentChar;

	void Awake() {
		GlobalManager.GetInstance();
		currentChar = ObscuredPrefs.GetInt("currentCharacter");

		//instantiate character model
		if(character.model != null) {
			// The loaded model takes over the placeholder's parent and local transform before the
			// placeholder is destroyed; index 3, for example, loads "CharModel3".
			CharacterModel backupCharModel = character.model;
			GameObject model = Instantiate(Resources.Load("CharModel"+currentChar)) as GameObject;
			character.model = model.GetComponent<CharacterModel>();
			model.transform.parent = backupCharModel.transform.parent;
			model.transform.localRotation = backupCharModel.transform.localRotation;
			model.transform.localPosition = backupCharModel.transform.localPosition;
			model.transform.localScale = backupCharModel.transform.localScale;
			Destroy(backupCharModel.gameObject);
		}
	}

	/// <summary>
	/// Builds the whole course before play starts, so the terrain managers hold every piece and
	/// packet before the first input arrives.
	/// </summary>
	void Start() {
		//roundCounter check for rate app pop up
		GlobalManager.roundCounter++;

		//clear ad reward record
		ObscuredPrefs.SetString("adReward", string.Empty);

		//check if player can buy something
		if((ObscuredPrefs.GetInt("gems") >= 400 && CharacterPicker.totalChars[0] > CharacterPicker.AvailableCharsNumber(false)) ||
			ObscuredPrefs.GetBool("animateCharButton")) {
			// The shake shows when the player holds at least 400 gems and not every character is
			// unlocked, or when the flag is set; it fires after one second on a tween tied to the
			// button.
			buttonChooseChar.GetComponent<ButtonAvailSwitcher>().Activate(true);
			LeanTween.delayedCall(buttonChooseChar, 1, ()=>{
				buttonChooseChar.GetComponent<Animator>().SetTrigger("shake");
			});
		}

		//update characters text
		buttonChooseChar.transform.parent.GetComponentInChildren<Text>().text = "" + CharacterPicker.AvailableCharsNumber(true) + " / " + CharacterPicker.TotalCharsAmount();

		//init icicles pool
		iciclesPool = EZObjectPool.CreateObjectPool(prefabIcicle, "icicles", 3, false, true, false);

		//generate terrain
		TerrainManager tm = terrainContainer.GetComponent<TerrainManager>();

		// Pieces already placed in the scene are registered before any packet is appended after
		// them.
		for(int i = 0; i < terrainContainer.transform.childCount; i++) {
			TerrainPiece tp = terrainContainer.transform.GetChild(i).GetComponent<TerrainPiece>();
			if(tp != null) { tm.AddTerrainPiece(tp); }
		}

		if(ObscuredPrefs.GetBool("levelMode")) {
			//add next level
			string levelPrefix = ObscuredPrefs.GetBool("config_levels_5short") && (ObscuredPrefs.GetInt("level") < 6) ? "e" : ""; //extra short levels
			// Level 3 with the short-levels flag set loads "eLevel3"; from level 6 on, or with the
			// flag off, it loads "Level3".
			Debug.Log("e??????????????????????????????? "+levelPrefix+"  short levels? "+ObscuredPrefs.GetBool("config_levels_5short"));
			tm.AddTerrainPacket(Instantiate(Resources.Load(levelPrefix+"Level"+ObscuredPrefs.GetInt("level"))) as GameObject);
			
			// The flag is searched for only after the level packet has been added under the
			// container.
			finishFlag = terrainContainer.GetComponentInChildren<FinishFlag>();
			if(finishFlag) {
				// A flag at y 120 with the body at y 5 gives levelLength 115.
				levelLength = Mathf.Abs(finishFlag.transform.position.y - character.body.transform.position.y);
				finishFlag.transform.parent.gameObject.SetActive(false);
			}
			UpdateProgressBar();
		} else { //adventure mode

			// Each path loads prefabs "Terrain"+path+index from index 0 and stops at the first
			// missing index.
			List<List<GameObject>> preloadedLevels = new List<List<GameObject>>();

			for(int path=0; path<4; path++) {
				preloadedLevels.Add(new List<GameObject>());
				int i=0;
				GameObject levelPrefab = Resources.Load("Terrain"+path+i) as GameObject;

				while(levelPrefab != null) {
					preloadedLevels[path].Add(levelPrefab);
					i++;
					levelPrefab = Resources.Load("Terrain"+path+i) as GameObject;
				}
			}

			// A path longer than 5 loses random entries until 5 remain; shorter paths are kept
			// whole.
			float amount = 5;
			//remove random levels
			for(int i=0; i<4; i++) {
				while(preloadedLevels[i].Count > amount) {
					preloadedLevels[i].RemoveAt(Random.Range(0, preloadedLevels[i].Count));
				}
			}

			// Paths are appended in order 0 to 3, and the packets inside each path are appended in
			// random order.
			for(int i=0; i<4; i++) {
				while(preloadedLevels[i].Count > 0) {
					int r = Random.Range(0, preloadedLevels[i].Count);
					tm.AddTerrainPacket(Instantiate(preloadedLevels[i][r]) as GameObject);
					preloadedLevels[i].RemoveAt(r);
				}
			}
		}

		//generate cave levels
		foreach(TerrainManager cTm in cavePackets) {
			// Cave packets are registered like the main terrain, then hidden until
			// SwitchCaveEnvironment activates one.
			for(int i = 0; i < cTm.transform.childCount; i++) {
				TerrainPiece tp = cTm.transform.GetChild(i).GetComponent<TerrainPiece>();
				if(tp != null) { cTm.AddTerrainPiece(tp); }
			}
			cTm.gameObject.SetActive(false);
		}

		//attach handlers
		Eagle.Hit += EagleHit;
		character.CastParticles += Splash;
		character.body.GetComponent<Hammer>().HitGround += BodyHitsGround;
		character.hammer.GetComponent<Hammer>().HitGround += HammerHitsGround;
		character.body.GetComponent<Body>().HitVolcano += VolcanoHitBody;
		Gem.HitGem += GemTaken;
		Icicle.Hit += IcicleHit;
		Avalanche.Hit += AvalancheHit;	

		//show title
		LeanTween.value(gameObject, 1.0f, 0.0f, 1.0f).setOnUpdate((float value) => {
			UnityEngine.Camera.main.GetComponent<PostEffect>().intensity = value;
			gemsText.transform.parent.GetComponent<Image>().color = new Color(1, 1, 1, 1.0f-value);
			GetComponentInChildren<AudioSource>().volume = 1.0f-value;
		}).setEaseOutQuad().setOnComplete(()=> {
			GetComponent<PostEffect>().enabled = false;
		});

		//sun animation
		Vector3 sunRotation = sunLight.transform.eulerAngles;
		sunLight.transform.eulerAngles = new Vector3(-35f, 85f, 166f);
		LeanTween.rotate(sunLight, sunRotation, 3).setEaseOutQuad();

		// UpdateScore writes only heights above the stored score, so it has to start at 0.
		ObscuredPrefs.SetInt("score", 0);
		scoreText.text = "0";
		gemsText.text = "" + ObscuredPrefs.GetInt("gems");
		GlobalManager.sfx.PlaySound("gameStart");

		progressBar.SetText("" + ObscuredPrefs.GetInt("level"));
		if(levelLength > 0) {
			// A best of 60 over a levelLength of 115 puts the marker at about 0.52.
			progressBar.SetBest(ObscuredPrefs.GetInt("bestScore")/levelLength);
		}
	}

	/// <summary>
	/// Opens the input gate for Update and FixedUpdate and broadcasts "GameplayStart" to this
	/// object's components.
	/// </summary>
	public void OnStartGame() {
		gameStartTime = System.DateTime.Now;
		Destroy(startButton);
		gameStarted = true;
		SendMessage("GameplayStart");

		//analytics
		ObscuredPrefs.SetInt("gamesPlayed", ObscuredPrefs.GetInt("gamesPlayed")+1);
		ObscuredPrefs.SetInt("gamesPlayedScore", ObscuredPrefs.GetInt("gamesPlayedScore")+1);
		GameAnalytics.NewProgressionEvent (GAProgressionStatus.Start, "game");
		if(FB.IsInitialized) { FB.LogAppEvent("game_start"); }
		if(ObscuredPrefs.GetBool("config_trackAmplitude")) { Amplitude.Instance.logEvent("game_start"); }
	}

	/// <summary>
	/// Input is ignored before the game starts and while the progress panel is shown.
	/// </summary>
	void Update() {
		if(!gameStarted || GetComponent<UIManager>().progressPanel.activeSelf) {
			return;
		}

		//charge check
		if(Input.mousePosition.y < Screen.height*0.87f) {
			// Presses in the top 13% of the screen are ignored, and the bottom 11% too while the
			// no-ads banner is visible; at a height of 1000, a press at y 50 starts a charge only
			// without the banner.
			if(!GetComponent<UIManager>().bannerNoAds.activeSelf || Input.mousePosition.y > Screen.height*0.11f) {
				if(Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Space)) {
					if(character.state == State.Idle) {
						character.StartCharge();
					}
				}
			}
		}

		//hit check
		if(Input.GetMouseButtonUp(0) || Input.GetKeyUp(KeyCode.Space)) {
			// Release hits only from the Charge state; sound keys take the character prefix, such
			// as "2hammerHit".
			if(character.state == State.Charge) {
				GlobalManager.sfx.PlaySound(""+currentChar+"hammerHit"); //hammer hit
				character.Hit();

				//count hit for achievement
				ObscuredPrefs.SetInt("hits", ObscuredPrefs.GetInt("hits")+1);
				SendMessage("ReportHits");
			}
		}

		// Escape quits the application.
		if(Input.GetKeyDown(KeyCode.Escape)) {
			Application.Quit();
		}
	}

	/// <summary>
	/// While the button is held, Charge runs every physics step once Update has started the charge.
	/// </summary>
	void FixedUpdate() {
		if(!gameStarted) {
			return;
		}

		//charge check
		if(Input.GetMouseButton(0) || Input.GetKey(KeyCode.Space)) {
			if(character.state == State.Charge) {
				character.Charge();
			}
		}
	}

	/// <summary>
	/// Sets up the end of the round: a screenshot at 0.1 s, and the decision between a second
	/// chance and GameOver at 1 s.
	/// </summary>
	void HandleDie() {
		HideWarning();
		LeanTween.delayedCall(gameObject, 0.1f, ()=> {
			StartCoroutine("CaptureScreen");
		});
		GetComponent<UIManager>().buttonSettings.SetActive(false);

		LeanTween.delayedCall(gameObject, 1, ()=> {
			// The offer needs an unused chance, a score above half the best and a rewarded video
			// ready; with a best of 80, a score of 41 qualifies and 40 does not, because 80/2 is
			// 40.
			if(!secondChanceUsed && ObscuredPrefs.GetInt("score") > ObscuredPrefs.GetInt("bestScore")/2 && MoPubAndroid.HasRewardedVideo("YOUR_MOPUB_REWARDED_AD_UNIT_ID")) {
				OfferSecondChance();
			}else {
				SendMessage("GameOver");
			}
		});
		character.HandleDie();
		// AvalancheHit reads this field as its "still alive" check, so clearing it here stops a
		// second avalanche death.
		UnityEngine.Camera.main.GetComponent<CameraManager>().mainCharacter = null;

		character.hammer.SetActive(false);

		if(!ObscuredPrefs.GetBool("noVibro")) {
			iOSHapticFeedback.Instance.Trigger (iOSHapticFeedback.iOSFeedbackType.ImpactHeavy);
		}
	}

	/// <summary>
	/// Waits for the end of the frame so that the finished frame is read; the height grows by the
	/// end panel's rounded top offset.
	/// </summary>
	IEnumerator CaptureScreen() {
		yield return new WaitForEndOfFrame();
		float yOffset = GetComponent<UIManager>().panelEnd.transform.parent.GetComponent<RectTransform>().offsetMax.y;

		int width = Screen.width;
		int height = Screen.height + Mathf.RoundToInt(yOffset);
		screenShotTex = new Texture2D (width, height, TextureFormat.RGB24, false);
		screenShotTex.ReadPixels (new Rect (0, 0, width, height), 0, 0);
		screenShotTex.Apply ();
	}

	void VolcanoHitBody(GameObject volcano) {
		if(character.state != State.Dead) {
			deathObstacle = volcano;
			HandleDie();
			GlobalManager.sfx.PlaySound(""+currentChar+"scream"); //fall
			// The push points from the volcano's first child toward the body, so the body flies
			// away from the crater.
			Vector2 direction = (character.body.transform.position-volcano.transform.GetChild(0).position).normalized;
			character.body.GetComponent<Rigidbody2D>().AddForce(direction*180);
			particlesCharSmoke.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// A disabled collider marks a gem already being picked up, so further hits in the first 0.2 s
	/// are ignored.
	/// </summary>
	void GemTaken(GameObject gem) {
		if(character.state == State.Dead || !gem.GetComponent<CircleCollider2D>().enabled) {
			return;
		}
		if(!ObscuredPrefs.GetBool("noVibro")) {
			iOSHapticFeedback.Instance.Trigger (iOSHapticFeedback.iOSFeedbackType.ImpactLight);
		}

		//pop up movement
		gem.GetComponent<Rigidbody2D>().isKinematic = false;
		// Converts the z rotation to radians and adds 90 degrees, so the gem pops along its local
		// up: z 0 gives (0,1), z 90 gives (-1,0).
		float a = gem.transform.eulerAngles.z/180*Mathf.PI + Mathf.PI/2;
		gem.GetComponent<Rigidbody2D>().AddForce(new Vector2(Mathf.Cos(a), Mathf.Sin(a))*250);
		gem.GetComponent<Rigidbody2D>().AddTorque(Random.Range(-250f, 250f));
		gem.GetComponent<CircleCollider2D>().enabled = false;
		// After 0.2 s the collider returns as a solid one, so the popped gem bounces off terrain.
		LeanTween.delayedCall (0.2f, () => {
			gem.GetComponent<CircleCollider2D>().enabled = true;
			gem.GetComponent<CircleCollider2D>().isTrigger = false;
		});
		
		GlobalManager.sfx.PlaySound("pickGem");
		gem.transform.GetChild(1).GetComponent<ParticleSystem>().gameObject.SetActive(true);
		gem.transform.GetChild(1).GetChild(0).GetComponent<ParticleSystem>().gameObject.SetActive(true);
		gem.transform.GetChild(1).GetComponent<ParticleSystem>().Play();
		// The gem counter rises only when the gem is removed, 1.1 s after the pickup.
		LeanTween.delayedCall(1.1f, ()=> {
			GlobalManager.sfx.PlaySound("gemDisappear");
			Destroy(gem.gameObject);
			ObscuredPrefs.SetInt("gems", ObscuredPrefs.GetInt("gems")+1);
			gemsText.text = "" + ObscuredPrefs.GetInt("gems");
			gemsText.GetComponent<Animator>().SetTrigger("shake");
		});
	}

	void Splash(TerrainType terrainType) {
		// Spark particles take the color of the hammer mesh material.
		particlesSparks.transform.GetChild(0).GetComponent<ParticleSystemRenderer>().material.color = character.hammer.transform.GetChild(0).GetChild(0).GetComponent<MeshRenderer>().material.color;
		
		ParticleSystem particles = terrainType == TerrainType.Snow ? particlesSnow : particlesSparks;
		particles.gameObject.SetActive(true);
		// Turns the body-to-hammer direction 90 degrees, (x,y) to (-y,x); a hammer straight right,
		// (1,0), gives (0,1), so particles spray across the handle.
		Vector3 difference = (character.hammer.transform.position-character.body.transform.position).normalized;
		difference = new Vector3(-difference.y, difference.x, difference.z);
		particles.transform.position = character.hammer.transform.position;
		particles.transform.LookAt(character.hammer.transform.position-difference);
		particles.Play();
	}

	void UpdateScore() {
		// The score is the floor of the body height; y 12.7 gives 12, and falling back to 9 never
		// lowers it.
		int score = Mathf.FloorToInt(character.body.transform.position.y);
		UpdateProgressBar();
		
		if(score > ObscuredPrefs.GetInt("score")) {
			ObscuredPrefs.SetInt("score", score);
			scoreText.text = "" + score;
			scoreText.GetComponent<Animator>().SetTrigger("shake");
		}
	}

	void UpdateProgressBar() {
		if(levelLength > 0) {
			// Progress is 1 minus the remaining distance over levelLength; 46 left of 115 gives
			// 0.6.
			progressBar.SetProgress(1-Mathf.Abs(finishFlag.transform.position.y - character.body.transform.position.y)/levelLength);
		}
	}

	void ShowWarning(float delay) {
		iconWarning.SetActive(true);
		iconThumb.SetActive(false);

		// Cancelling first makes a new warning restart the pulse instead of stacking tweens.
		LeanTween.cancel(iconWarning);
		// The icon shows at once, pulses to 1.2 scale for 10 ping-pong loops after the delay, then
		// hides.
		LeanTween.scale(iconWarning, Vector3.one*1.2f, 0.05f).setLoopPingPong(10).setDelay(delay).setOnComplete(()=>{
			iconWarning.SetActive(false);
		});
	}

	void ShowThumb() {
		iconThumb.SetActive(true);
		// The thumb icon hides again after one second.
		LeanTween.delayedCall(1, ()=> {
			iconThumb.SetActive(false);
		});
	}

	void HideWarning() {
		iconWarning.SetActive(false);
	}

	void BodyHitsGround(Collision2D collision) {
		Debug.Log("LevelManager.BodyHitsGround");
		// The body collider is off during a cave transition, so landings are ignored then.
		if(!character.body.GetComponent<CircleCollider2D>().enabled) {
			return;
		}

		// OnFinish ends the round, so only the first contact with the finish piece finishes.
		if(gameStarted && ObscuredPrefs.GetBool("levelMode") && collision.collider.GetComponentInChildren<FinishFlag>()) {
			StartCoroutine("OnFinish");
		}

		// Landing effects apply only while flying or in a cave transition.
		if(character.state == State.Fly || character.state == State.CaveTransition) {
			//progress bar
			BreakingIce prevIce = breakingIce;
			breakingIce = collision.collider.GetComponentInParent<BreakingIce>();
			// A break timer starts only on ice different from the last one, so landing again on
			// the same ice does not restart it.
			if(breakingIce && prevIce != breakingIce) {
				//start ice break animation
				breakingIce.Shake();
				GlobalManager.sfx.PlaySound("iceBreaks2"); //ice warning
				// The warning pulses at 4 s and the ice breaks at 5 s.
				ShowWarning(iceBreakTime-1);

				LeanTween.cancel(breakingIce.gameObject);
				// The local copy keeps the callback on this ice even after the breakingIce field
				// changes.
				BreakingIce ice = breakingIce;
				LeanTween.delayedCall(breakingIce.gameObject, iceBreakTime, ()=> {
					if(ice != null) {
						ice.Destroy(); //call ice break animation;
						GlobalManager.sfx.PlaySound("iceBreaks"); //ice break
						// Kills only a living character that still stands on this ice or on its
						// direct child.
						if(character.state != State.Dead && character.currentSurface && (character.currentSurface == ice.gameObject || character.currentSurface.transform.parent.gameObject == ice.gameObject)) {
							// The scream plays 0.56 s after the fall starts.
							LeanTween.delayedCall(0.56f, ()=> {
								GlobalManager.sfx.PlaySound(currentChar+"scream"); //fall
							});
							HandleDie();
						}
					}
				});
			} else if(prevIce != null && prevIce != breakingIce) {
				// This branch runs when the body leaves an ice piece for any other surface: the
				// old ice breaks at once and its pending timer is dropped.
				LeanTween.cancel(prevIce.gameObject);
				prevIce.Destroy();
				GlobalManager.sfx.PlaySound("iceBreaks"); //ice break
				prevIce = null;
			}

			//check for cave entrance
			if(collision.collider.gameObject.layer == LayerMask.NameToLayer("caveEntrance") && character.state != State.CaveTransition) {
				// The entrance collider is disabled so that it can't fire again, and the return
				// skips the rest, including Character's own landing handling.
				collision.collider.enabled = false;
				caveEntrance = collision.collider.gameObject;
				CaveTransition(true);
				character.body.GetComponent<Rigidbody2D>().velocity = new Vector2(15, 0);
				return;
			}

			TerrainPiece tp = collision.collider.GetComponentInParent<TerrainPiece>();
			if(tp) {
				TerrainType terrainType = tp.type;

				//hit ground sfx
				if(terrainType == TerrainType.Stone || terrainType == TerrainType.Volcano) {
					// Stone and volcano use stone sounds and ground particles; ice, danger and
					// avalanche use snow ones.
					GlobalManager.sfx.PlaySound(""+currentChar+"bodyHitStone"); //body hits stone
					particlesGroundBody.gameObject.SetActive(true);
					particlesGroundBody.Play();
				}else if(terrainType == TerrainType.Ice || 
				terrainType == TerrainType.Danger || terrainType == TerrainType.Avalanche) {
					GlobalManager.sfx.PlaySound(""+currentChar+"bodyHitIce"); //body hits ice
					particlesSnowBody.gameObject.SetActive(true);
					particlesSnowBody.Play();
				}

				if(terrainType == TerrainType.Spikes) {
					GlobalManager.sfx.PlaySound("bodyHitSpikes"); //body hits spikes
					GlobalManager.sfx.PlaySound(""+currentChar+"charOugh");
					GlobalManager.sfx.PlaySound("stonesFall0");
					particlesSpike.gameObject.SetActive(true);
					particlesSpike.transform.position = character.body.transform.position;
					particlesSpike.Play();
					tp.ShakeSpikes();
					// Spikes inside a cave send the character back outside in a dying fall instead
					// of calling HandleDie.
					if(tp.cave && character.state != State.CaveTransition) {
						CaveTransition(false);
						character.state = State.Dead;
						character.body.GetComponentInChildren<Animator>().SetTrigger("fall");
						character.body.GetComponent<Rigidbody2D>().isKinematic = false;
						character.body.GetComponent<Rigidbody2D>().velocity = new Vector2(-10, 15);
						character.body.GetComponent<Rigidbody2D>().freezeRotation = false;
						character.body.GetComponent<Rigidbody2D>().angularVelocity = 140;
					}else {
						HandleDie();
						character.body.GetComponent<Rigidbody2D>().AddForce(Vector2.left*50);
					}
				}else if(!tp.cave) {
					// Score updates only on surface pieces that aren't spikes.
					UpdateScore();
				}

				if(terrainType == TerrainType.Danger) {
					// The icicle drops at the landing x; turning the piece into Ice means it
					// schedules only one icicle.
					StartCoroutine("RunIcicleRoutine", character.body.transform.position.x);
					pendingIcicle = true;
					tp.type = TerrainType.Ice;
					ShowWarning(icicleFallTime-1);
				}

				if(tp.GetComponent<AvalancheTerrain>() && terrainType == TerrainType.Avalanche) {
					// Only a piece with an AvalancheTerrain component starts the avalanche, shakes
					// the camera and pulses a warning after one second.
					UnityEngine.Camera.main.GetComponent<Animator>().SetTrigger("avalanche");
					tp.GetComponent<AvalancheTerrain>().RunAvalanche();
					GlobalManager.sfx.PlaySound("avalanche");
					GlobalManager.sfx.PlaySound("avalancheStart");
					if(!ObscuredPrefs.GetBool("noVibro")) {
						iOSHapticFeedback.Instance.Trigger (iOSHapticFeedback.iOSFeedbackType.ImpactHeavy);
					}
					ShowWarning(avalancheFallTime-1);
				}
			}

			//check for gem near body
			if(tp && tp.gem && Vector2.Distance(tp.gem.transform.position, character.body.transform.TransformPoint(character.body.GetComponent<CircleCollider2D>().offset)) < gemRadius) {
				// A gem within gemRadius of the body collider's center is taken; clearing tp.gem
				// stops it being taken again.
				GemTaken(tp.gem.gameObject);
				tp.gem = null;
			}
		}

		// Every landing that passes the guard above is passed on to Character.
		character.BodyHitsGround(collision);
	}

	void HammerHitsGround(Collision2D collision) {
		// An eagle dies only from a hammer in the Hit state; the hammer then returns to its
		// default state.
		if(collision.collider.gameObject.layer == LayerMask.NameToLayer("eagle") && character.state == State.Hit) {
			collision.collider.GetComponent<Eagle>().Kill();
			particlesEagle.gameObject.SetActive(true);
			particlesEagle.transform.position = collision.collider.transform.position;
			particlesEagle.Play();
			GlobalManager.sfx.PlaySound("eagleHit"); //hit eagle
			if(!ObscuredPrefs.GetBool("noVibro")) {
				iOSHapticFeedback.Instance.Trigger (iOSHapticFeedback.iOSFeedbackType.ImpactMedium);
			}
			character.ToDefState();

			//report for achievement
			Achievements.ReportAchievement(0, ObscuredPrefs.GetInt("ach0")+1);
			SendMessage("ReportEagles");
			return;
		}

		// After the eagle check, only terrain pieces matter.
		TerrainPiece tp = collision.collider.GetComponentInParent<TerrainPiece>();
		if(!tp) {
			return;
		}

		BreakingIce ice = collision.collider.GetComponentInParent<BreakingIce>();
		// Each hammer contact with unbroken ice, in any state, schedules a break without a warning
		// or a death check.
		if(ice && !ice.broken) {
			GlobalManager.sfx.PlaySound("iceBreaks2"); //ice warning
			ice.Shake();
			LeanTween.delayedCall(ice.gameObject, iceBreakTime, ()=> {
				if(ice != null) {
					ice.Destroy(); //call ice break animation;
					GlobalManager.sfx.PlaySound("iceBreaks"); //ice break
				}
			});
		}

		// Particles and sounds play only for an active hit; danger terrain gets a sound but no
		// particles.
		if(character.state == State.Hit) {
			TerrainType terrainType = tp.type;

			//hit particles
			if(terrainType == TerrainType.Stone || terrainType == TerrainType.Volcano) {
				Splash(TerrainType.Stone);
			}else {
				// Any hit on a surface other than stone or volcano clears the warning icon.
				HideWarning();
				if(terrainType == TerrainType.Ice || terrainType == TerrainType.Spikes) {
					Splash(TerrainType.Ice);
					if(terrainType == TerrainType.Spikes) {
						tp.ShakeSpikes();
					}
				}
			}

			//hit sound
			if(terrainType == TerrainType.Stone || terrainType == TerrainType.Volcano) {
				GlobalManager.sfx.PlaySound(""+currentChar+"hitStone"); //hit stone
				if(!ObscuredPrefs.GetBool("noVibro")) {
					iOSHapticFeedback.Instance.Trigger (iOSHapticFeedback.iOSFeedbackType.ImpactMedium);
				}
			}else if(terrainType == TerrainType.Ice ||
				terrainType == TerrainType.Spikes ||
				terrainType == TerrainType.Danger) {
				if(terrainType == TerrainType.Spikes) {
					GlobalManager.sfx.PlaySound("spikesShake"); //spikes shake
				}
				GlobalManager.sfx.PlaySound(""+currentChar+"hitIce"); //hit ice
			}
		}

		//check for gem near hammer
		if(tp.gem && Vector2.Distance(tp.gem.transform.position, character.hammer.transform.position) < gemRadius) {
			// Same pickup as for the body, measured from the hammer's position.
			GemTaken(tp.gem.gameObject);
			tp.gem = null;
		}
	}

	/// <summary>
	/// Frees the body to fly on its own by turning off the hammer, the joint and the body
	/// colliders; SwitchCaveEnvironment turns the colliders back on.
	/// </summary>
	void CaveTransition(bool inside) {
		Debug.Log("Transition CAVE");

		character.state = State.CaveTransition;
		character.hammer.SetActive(false);
		character.body.GetComponent<DistanceJoint2D>().enabled = false;
		character.body.GetComponent<Rigidbody2D>().isKinematic = false;
		foreach(CircleCollider2D cc in character.body.GetComponentsInChildren<CircleCollider2D>()) {
			cc.enabled = false;
		}

		if(inside) {
			caveEffect.GetComponent<Animator>().SetTrigger("toCave");
		}else {
			caveEffect.GetComponent<Animator>().SetTrigger("fromCave");
		}
		// A lower lag is set for the transition; SwitchCaveEnvironment restores 20 one second
		// after switching.
		GetComponent<CameraManager>().lagX = 5;
		character.handle.SetActive(false);
	}

	/// <summary>
	/// Swaps lighting, sound echo, background and the active terrain between the cave and the
	/// surface.
	/// </summary>
	public void SwitchCaveEnvironment(bool cave) {

		//tutorial check
		ObscuredPrefs.SetBool("wasInCave", true);

		foreach(CircleCollider2D cc in character.body.GetComponentsInChildren<CircleCollider2D>()) {
			cc.enabled = true;
		}

		GetComponentInChildren<AudioEchoFilter>().enabled = cave;
		character.state = State.CaveTransition;

		LeanTween.delayedCall(1, ()=> {
			GetComponent<CameraManager>().lagX = 20;
		});

		caveBg.SetActive(cave);
		snowEffect.SetActive(!cave);
		scoreText.gameObject.SetActive(!cave);
		sunLight.GetComponent<Light>().intensity = cave ? 0.3f : 1;
		sunLight.GetComponent<Light>().shadows = cave ? LightShadows.None : LightShadows.Soft;
		character.GetComponentInChildren<Light>().enabled = cave;

		if(cave) {
			// The chosen packet is removed from cavePackets and placed at the body.
			terrainContainerCave = cavePackets[Random.Range(0, cavePackets.Count)].gameObject;
			cavePackets.Remove(terrainContainerCave.GetComponent<TerrainManager>());
			caveBg.transform.position = new Vector3(character.body.transform.position.x, character.body.transform.position.y, caveBg.transform.position.z);
			particlesSnow.GetComponent<ParticleSystemRenderer>().material.SetColor("_TintColor", new Color(0.1f, 0.15f, 0.22f, 1));
			terrainContainerCave.transform.position = new Vector3(character.body.transform.position.x, character.body.transform.position.y, 0);
		}else {
			Destroy(terrainContainerCave);
			particlesSnow.GetComponent<ParticleSystemRenderer>().material.SetColor("_TintColor", Color.white);

			// Body and camera shift by the same offset so the body reappears at the entrance; a
			// body at (50,30) and an entrance at (10,20) give a shift of (40,10).
			Vector3 diff = character.body.transform.position - caveEntrance.transform.TransformPoint(Vector3.zero);
			character.body.transform.position -= diff;
			UnityEngine.Camera.main.transform.position -= diff;
			character.body.GetComponent<Rigidbody2D>().velocity = new Vector2(-1, 5);
			if(caveEntrance) {
				Destroy(caveEntrance);
			}
		}
		particlesCave.gameObject.SetActive(true);
		particlesCave.transform.position = character.body.transform.position;
		particlesCave.transform.LookAt(character.body.transform.position - (Vector3)character.body.GetComponent<Rigidbody2D>().velocity.normalized);
		particlesCave.Play();

		// Only one terrain container stays active at a time.
		terrainContainer.SetActive(!cave);
		terrainContainerCave.SetActive(cave);

		GlobalManager.sfx.PlaySound("intoCave");
		if(!ObscuredPrefs.GetBool("noVibro")) {
			iOSHapticFeedback.Instance.Trigger (iOSHapticFeedback.iOSFeedbackType.ImpactHeavy);
		}
	}

	/// <summary>
	/// An inactive icicle has already been handled, so late contacts are ignored.
	/// </summary>
	void IcicleHit(Collider2D collider, GameObject icicle) {
		if(!icicle.activeSelf) {
			return;
		}

		// A hitting hammer destroys the icicle and counts it toward the icicles-destroyed
		// achievement.
		if(character.state == State.Hit && collider.gameObject.layer == LayerMask.NameToLayer("hammer")) {
			character.ToDefState();
			GlobalManager.sfx.PlaySound("hitIcicleHammer"); //oops!
			DestroyIcicle(icicle);

			//report for achievement
			ObscuredPrefs.SetInt("iciclesDestroyed", ObscuredPrefs.GetInt("iciclesDestroyed")+1);
			SendMessage("ReportIcicles");
		}else if(collider.gameObject.layer == LayerMask.NameToLayer("Character")) {
			if(character.state != State.Dead) { HandleDie(); }
			GlobalManager.sfx.PlaySound("hitIcicleGround"); //oops!
			GlobalManager.sfx.PlaySound(""+currentChar+"charOugh"); //oops!
			DestroyIcicle(icicle);
		}
		// Reaching terrain counts as an avoided icicle.
		if(collider.gameObject.layer == LayerMask.NameToLayer("Terrain")) {
			GlobalManager.sfx.PlaySound("hitIcicleGround"); //oops!
			DestroyIcicle(icicle);

			ObscuredPrefs.SetInt("iciclesAvoided", ObscuredPrefs.GetInt("iciclesAvoided")+1);
			SendMessage("ReportIciclesAvoided");
		}
	}

	void AvalancheHit(Collider2D collider, GameObject avalanche) {
		// A non-null camera target means the character is still alive, so this runs once per
		// round.
		if(collider.gameObject.layer == LayerMask.NameToLayer("Character") && UnityEngine.Camera.main.GetComponent<CameraManager>().mainCharacter) {
			HandleDie();
			GlobalManager.sfx.PlaySound(""+currentChar+"charOugh"); //oops!
			// The body takes half the avalanche speed, joins the avalanche layer and gets low
			// gravity, so the snow carries it away.
			character.body.GetComponent<Rigidbody2D>().velocity = avalanche.GetComponent<Rigidbody2D>().velocity*0.5f;
			character.body.layer = LayerMask.NameToLayer("avalanche");
			character.body.GetComponent<Rigidbody2D>().gravityScale = 0.2f;
		}
	}

	void DestroyIcicle(GameObject icicle) {
		particlesIcicle.gameObject.SetActive(true);
		particlesIcicle.transform.GetChild(0).gameObject.SetActive(true);
		particlesIcicle.transform.position = icicle.transform.position;
		// Icicles come from iciclesPool, so they are deactivated rather than destroyed.
		icicle.SetActive(false);
	}

	/// <summary>
	/// Advances to the next level, or leaves level mode after the last one, then plays the win
	/// sequence and grants 10 gems after two seconds.
	/// </summary>
	IEnumerator OnFinish() {
		SendMessage("LevelComplete");

		gameStarted = false;
		if(ObscuredPrefs.GetInt("level") < GlobalManager.maxLevel) {
			ObscuredPrefs.SetInt("level", ObscuredPrefs.GetInt("level")+1);
		}else {
			GlobalManager.SetLevelMode(false);
		}
		//set 0 to prevent gp achievement and make invisible best score banner in progress panel
		//leaving level mode restores the endless best instead
		ObscuredPrefs.SetInt("bestScore", ObscuredPrefs.GetBool("levelMode") ? 0 : ObscuredPrefs.GetInt("bestScoreEndless"));
		// Resetting these counters keeps a finished level from counting as a scored game.
		ObscuredPrefs.SetInt("lastScore", 0);
		ObscuredPrefs.SetInt("gamesPlayedScore", 0);

		GlobalManager.sfx.PlaySound("won"); //(tadaam)
		character.body.GetComponentInChildren<Animator>().SetTrigger("win");

		yield return new WaitForSeconds(1);

		// The Won state is set one second after the win animation starts.
		character.state = State.Won;

		yield return new WaitForSeconds(1);

		//bonus for finishing level
		ObscuredPrefs.SetInt("gems", ObscuredPrefs.GetInt("gems")+10);
		RefreshGems();
		GlobalManager.sfx.PlaySound("gemCollected");
	}

	IEnumerator RunIcicleRoutine(float xPos) {
		//delay
		yield return new WaitForSeconds(icicleFallTime);
		pendingIcicle = false;
		GameObject icicle;
		// The pool holds 3 icicles; when none is free, no icicle drops.
		if(iciclesPool.TryGetNextObject(Vector3.zero, Quaternion.identity, out icicle)) {
			// The icicle spawns 12.5 units above this object at the given x.
			icicle.transform.position = new Vector3(xPos, transform.position.y+12.5f, character.body.transform.position.z);
			GlobalManager.sfx.PlaySound("icicleLaunch");
		}
	}

	void EagleHit(GameObject eagle) {
		GlobalManager.sfx.PlaySound("eagleHitBody");
		if(character.state != State.Dead) {
			LeanTween.delayedCall(0.3f, ()=> {
				GlobalManager.sfx.PlaySound(""+currentChar+"scream"); //fall
			});
			// The eagle is kept so that a second chance can remove it.
			deathObstacle = eagle;
			HandleDie();
			character.body.GetComponent<Rigidbody2D>().AddForce(Vector2.left*100);
		}
	}

	void OfferSecondChance() {
		buttonSecondChance.SetActive(true);
		Image progressImage = buttonSecondChance.transform.GetChild(0).GetComponent<Image>();
		progressImage.fillAmount = 0;
		// The button fills over 5 seconds; if the player doesn't answer, GameOver is sent.
		LeanTween.value(buttonSecondChance, 0, 1, 5).setOnUpdate((float val)=> {
			progressImage.fillAmount = val;
		}).setOnComplete(()=> {
			buttonSecondChance.SetActive(false);
			SendMessage("GameOver");
		});

		//correct only after one shot for omc
		secondChanceUsed = !ObscuredPrefs.GetBool("config_infinite_omc");
	}

	public void RefreshGems() {
		gemsText.text = "" + ObscuredPrefs.GetInt("gems");
	}

	/// <summary>
	/// Cancelling the countdown keeps its completion from sending a second GameOver.
	/// </summary>
	public void DeclineSecondChance() {
		LeanTween.cancel(buttonSecondChance);
		buttonSecondChance.SetActive(false);
		SendMessage("GameOver");
	}

	/// <summary>
	/// Removes what killed the character, quiets any eagle or volcano on the current surface, ends
	/// the countdown and hands revival to UIManager.
	/// </summary>
	public void OnSecondChance() {
		//remove deathObstacle
		if(deathObstacle) {
			Destroy(deathObstacle);
		}

		if(character.currentSurface) {
			//check for eagle
			Eagle eagle = character.currentSurface.GetComponentInChildren<Eagle>();
			if(eagle) {
				eagle.Kill();
			}

			Volcano volcano = character.currentSurface.GetComponentInChildren<Volcano>();
			if(volcano) {
				volcano.StopAllCoroutines();
				volcano.GetComponent<Animator>().SetTrigger("idle");
				volcano.GetComponent<Animator>().StopPlayback();
			}

			particlesCharSmoke.gameObject.SetActive(false);
		}

		LeanTween.cancel(buttonSecondChance);
		buttonSecondChance.SetActive(false);
		GetComponent<UIManager>().OnSecondChance();
	}

	void OnDestroy() {
		Icicle.Hit -= IcicleHit;
		Avalanche.Hit -= AvalancheHit;
		Eagle.Hit -= EagleHit;
		Gem.HitGem -= GemTaken;
	}
}
