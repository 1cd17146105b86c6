/*
 * Builds a table from names to AudioClips loaded from Resources, once per component in Awake, and
 * plays those clips on AudioSource components attached to the same GameObject. Awake must run
 * before any PlaySound call, because both overloads read sfxList. The one-argument PlaySound picks
 * an idle AudioSource, or adds one when all are busy, and then hands off to the two-argument
 * overload, which looks up the clip and plays it. The keys fall into general effects and
 * per-character sets whose keys start with a number from 0 to 18.
 */
using System.Collections.Generic;
using UnityEngine;

public class SfxModule : MonoBehaviour {
	/// <summary>
	/// It is public so other components can read clips directly, and it is filled only in Awake, so
	/// it is null until then. Keys are the names callers pass to PlaySound. A value can be null
	/// when no resource exists at its path, because Resources.Load returns null and casting null to
	/// AudioClip keeps it null.
	/// </summary>
	public Dictionary<string, AudioClip> sfxList;
	/// <summary>
	/// Dictionary.Add throws ArgumentException on a repeated key, so any new entry needs a key not
	/// used below. Resource paths, by contrast, may repeat, and several keys share one path. Each
	/// cast throws InvalidCastException if the asset at that path exists but is not an AudioClip.
	/// </summary>
	void Awake(){
		sfxList = new Dictionary<string, AudioClip>();
		// In many entries the key and the resource path differ, so callers pass the key on the
		// left and not the file name: "bodyHitSpikes" plays the resource "bodyHitSpikes2".
		sfxList.Add("bodyHitSpikes",(AudioClip)Resources.Load("bodyHitSpikes2"));
		sfxList.Add("eagleHit",(AudioClip)Resources.Load("eagleHitAndCry"));
		sfxList.Add("eagleHitBody",(AudioClip)Resources.Load("eagleHitBody"));
		sfxList.Add("hitIcicleHammer",(AudioClip)Resources.Load("hitIcicleHammer"));
		sfxList.Add("hitIcicleGround",(AudioClip)Resources.Load("icicleDestroy"));
		sfxList.Add("icicleLaunch",(AudioClip)Resources.Load("musicIcicle"));
		sfxList.Add("avalanche",(AudioClip)Resources.Load("avalanche"));
		sfxList.Add("avalancheStart",(AudioClip)Resources.Load("avalancheStart"));
		sfxList.Add("spikesShake",(AudioClip)Resources.Load("HammerHitSpikes"));
		sfxList.Add("flame",(AudioClip)Resources.Load("flame1"));
		// The three stone-fall keys differ only in their last digit, so a key can be formed by
		// appending a number from 0 to 2 to "stonesFall".
		sfxList.Add("stonesFall0",(AudioClip)Resources.Load("stonesFall0"));
		sfxList.Add("stonesFall1",(AudioClip)Resources.Load("stonesFall1"));
		sfxList.Add("stonesFall2",(AudioClip)Resources.Load("stonesFall2"));
		sfxList.Add("scream1",(AudioClip)Resources.Load("scream0"));
		sfxList.Add("gemDisappear",(AudioClip)Resources.Load("gemCollected"));
		sfxList.Add("gemCollected",(AudioClip)Resources.Load("gemCollected2"));
		sfxList.Add("pickGem",(AudioClip)Resources.Load("pickGem"));
		sfxList.Add("gameStart",(AudioClip)Resources.Load("gameStart"));
		sfxList.Add("iceBreaks",(AudioClip)Resources.Load("iceBreaks4"));
		sfxList.Add("iceBreaks2",(AudioClip)Resources.Load("iceBreaks3"));
		sfxList.Add("click",(AudioClip)Resources.Load("click"));
		sfxList.Add("buttonDown",(AudioClip)Resources.Load("buttonDown"));
		sfxList.Add("buttonUp",(AudioClip)Resources.Load("buttonUp"));
		sfxList.Add("hitGift",(AudioClip)Resources.Load("hitGift"));
		sfxList.Add("revealCharacter",(AudioClip)Resources.Load("revealCharacter"));
		sfxList.Add("intoCave",(AudioClip)Resources.Load("intoCave"));
		sfxList.Add("interfaceBlink",(AudioClip)Resources.Load("interfaceBlink"));
		sfxList.Add("letterTaken",(AudioClip)Resources.Load("letterTaken"));
		sfxList.Add("won",(AudioClip)Resources.Load("won"));

		// From here on, each block belongs to one index and holds the same seven suffixes:
		// hammerHit, charOugh, scream, bodyHitIce, bodyHitStone, hitStone and hitIce. A key is the
		// index in decimal followed by the suffix; for example, index 5 with "hitStone" gives
		// "5hitStone", which maps to the resource "clownHammerHitStone2". If a block leaves out
		// any of the seven suffixes, PlaySound throws when asked for that key.
		sfxList.Add("0hammerHit",(AudioClip)Resources.Load("appearance1"));
		sfxList.Add("0charOugh",(AudioClip)Resources.Load("charOugh"));
		sfxList.Add("0scream",(AudioClip)Resources.Load("screamVolcano"));
		sfxList.Add("0bodyHitIce",(AudioClip)Resources.Load("bodyHitIce2"));
		sfxList.Add("0bodyHitStone",(AudioClip)Resources.Load("bodyHitStone"));
		sfxList.Add("0hitStone",(AudioClip)Resources.Load("hitStone"));
		sfxList.Add("0hitIce",(AudioClip)Resources.Load("hitIce"));

		// Order within a block does not matter, since lookups go by key; this block lists the
		// suffixes in a different order from index 0.
		sfxList.Add("1hammerHit",(AudioClip)Resources.Load("hammerFiu"));
		sfxList.Add("1bodyHitIce",(AudioClip)Resources.Load("feetsHitIce2"));
		sfxList.Add("1charOugh",(AudioClip)Resources.Load("cavemanHoller"));
		sfxList.Add("1scream",(AudioClip)Resources.Load("screamVolcano"));
		sfxList.Add("1hitIce",(AudioClip)Resources.Load("hitIceHammer"));
		sfxList.Add("1hitStone",(AudioClip)Resources.Load("stoneHitStone"));
		sfxList.Add("1bodyHitStone",(AudioClip)Resources.Load("feetsHitStone"));

		sfxList.Add("2hammerHit",(AudioClip)Resources.Load("appearance1"));
		sfxList.Add("2scream",(AudioClip)Resources.Load("catCry2"));
		sfxList.Add("2charOugh",(AudioClip)Resources.Load("catOugh"));
		sfxList.Add("2hitIce",(AudioClip)Resources.Load("iceHitWood"));
		sfxList.Add("2bodyHitStone",(AudioClip)Resources.Load("pawsHitStone"));
		sfxList.Add("2hitStone",(AudioClip)Resources.Load("sausageHitStone"));
		sfxList.Add("2bodyHitIce",(AudioClip)Resources.Load("pawsHitIce2"));

		sfxList.Add("3hammerHit",(AudioClip)Resources.Load("appearance1"));
		sfxList.Add("3scream",(AudioClip)Resources.Load("oldmanCry"));
		sfxList.Add("3charOugh",(AudioClip)Resources.Load("oldManHoller"));
		sfxList.Add("3hitIce",(AudioClip)Resources.Load("woodHitIce2"));
		sfxList.Add("3hitStone",(AudioClip)Resources.Load("woodHitStone"));
		sfxList.Add("3bodyHitIce",(AudioClip)Resources.Load("shoesHitIce"));
		sfxList.Add("3bodyHitStone",(AudioClip)Resources.Load("shoesHitStone"));

		sfxList.Add("4hammerHit",(AudioClip)Resources.Load("hammerFiu"));
		sfxList.Add("4charOugh",(AudioClip)Resources.Load("monsterCry"));
		sfxList.Add("4hitIce",(AudioClip)Resources.Load("hitIce2"));
		sfxList.Add("4hitStone",(AudioClip)Resources.Load("axeHitsStone"));
		sfxList.Add("4bodyHitStone",(AudioClip)Resources.Load("bootsHitStone2"));
		sfxList.Add("4scream",(AudioClip)Resources.Load("cryManLong"));
		sfxList.Add("4bodyHitIce",(AudioClip)Resources.Load("shoesHitStone"));

		sfxList.Add("5hammerHit",(AudioClip)Resources.Load("clownHit"));
		sfxList.Add("5charOugh",(AudioClip)Resources.Load("charOugh"));
		sfxList.Add("5scream",(AudioClip)Resources.Load("clownLaugh"));
		sfxList.Add("5bodyHitIce",(AudioClip)Resources.Load("bodyHitIce2"));
		sfxList.Add("5bodyHitStone",(AudioClip)Resources.Load("bodyHitStone"));
		sfxList.Add("5hitStone",(AudioClip)Resources.Load("clownHammerHitStone2"));
		sfxList.Add("5hitIce",(AudioClip)Resources.Load("clownHammer"));

		sfxList.Add("6hammerHit",(AudioClip)Resources.Load("appearance1"));
		sfxList.Add("6charOugh",(AudioClip)Resources.Load("penguinOugh"));
		sfxList.Add("6scream",(AudioClip)Resources.Load("penguinCry"));
		sfxList.Add("6bodyHitIce",(AudioClip)Resources.Load("bodyHitIce2"));
		sfxList.Add("6bodyHitStone",(AudioClip)Resources.Load("bodyHitStone"));
		sfxList.Add("6hitStone",(AudioClip)Resources.Load("hitStone"));
		sfxList.Add("6hitIce",(AudioClip)Resources.Load("hitIce"));

		sfxList.Add("7hammerHit",(AudioClip)Resources.Load("appearance1"));
		sfxList.Add("7charOugh",(AudioClip)Resources.Load("oldWomanOugh"));
		sfxList.Add("7scream",(AudioClip)Resources.Load("oldWomanLaughCry"));
		sfxList.Add("7bodyHitIce",(AudioClip)Resources.Load("bodyHitIce2"));
		sfxList.Add("7bodyHitStone",(AudioClip)Resources.Load("oldWomanStone"));
		sfxList.Add("7hitStone",(AudioClip)Resources.Load("shoesHitStone"));
		sfxList.Add("7hitIce",(AudioClip)Resources.Load("hitIce"));

		sfxList.Add("8hammerHit",(AudioClip)Resources.Load("appearance1"));
		sfxList.Add("8charOugh",(AudioClip)Resources.Load("manUgh"));
		sfxList.Add("8scream",(AudioClip)Resources.Load("presidentScream"));
		sfxList.Add("8bodyHitIce",(AudioClip)Resources.Load("presidentHm2"));
		sfxList.Add("8bodyHitStone",(AudioClip)Resources.Load("presidentHm1"));
		sfxList.Add("8hitStone",(AudioClip)Resources.Load("hitStone"));
		sfxList.Add("8hitIce",(AudioClip)Resources.Load("hitIce"));

		sfxList.Add("9hammerHit",(AudioClip)Resources.Load("appearance1"));
		sfxList.Add("9charOugh",(AudioClip)Resources.Load("pigOugh"));
		sfxList.Add("9scream",(AudioClip)Resources.Load("pigScream"));
		sfxList.Add("9bodyHitIce",(AudioClip)Resources.Load("pigIce"));
		sfxList.Add("9bodyHitStone",(AudioClip)Resources.Load("pigStone"));
		sfxList.Add("9hitStone",(AudioClip)Resources.Load("woodHitStone"));
		sfxList.Add("9hitIce",(AudioClip)Resources.Load("hitIce"));

		sfxList.Add("10hammerHit",(AudioClip)Resources.Load("appearance1"));
		sfxList.Add("10charOugh",(AudioClip)Resources.Load("dogOugh"));
		sfxList.Add("10scream",(AudioClip)Resources.Load("dogFalling"));
		sfxList.Add("10bodyHitIce",(AudioClip)Resources.Load("bodyHitIceDog"));
		sfxList.Add("10bodyHitStone",(AudioClip)Resources.Load("bodyHitStoneDog"));
		sfxList.Add("10hitStone",(AudioClip)Resources.Load("woodHitStone"));
		sfxList.Add("10hitIce",(AudioClip)Resources.Load("hitIce"));
		// Index 10 is the only block with a "looped" key, so asking PlaySound for "looped" under
		// any other index throws KeyNotFoundException.
		sfxList.Add("10looped",(AudioClip)Resources.Load("dogPanting"));

		sfxList.Add("11hammerHit",(AudioClip)Resources.Load("appearance1"));
		sfxList.Add("11charOugh",(AudioClip)Resources.Load("bullMoo"));
		sfxList.Add("11scream",(AudioClip)Resources.Load("bullMoooo"));
		sfxList.Add("11bodyHitIce",(AudioClip)Resources.Load("bullHitIce"));
		sfxList.Add("11bodyHitStone",(AudioClip)Resources.Load("bullHitStone"));
		sfxList.Add("11hitStone",(AudioClip)Resources.Load("hitStone"));
		sfxList.Add("11hitIce",(AudioClip)Resources.Load("hitIce"));

		sfxList.Add("12hammerHit",(AudioClip)Resources.Load("appearance1"));
		sfxList.Add("12charOugh",(AudioClip)Resources.Load("babyCry"));
		sfxList.Add("12scream",(AudioClip)Resources.Load("babyCryLong"));
		sfxList.Add("12bodyHitIce",(AudioClip)Resources.Load("feetsHitIce2"));
		sfxList.Add("12bodyHitStone",(AudioClip)Resources.Load("feetsHitStone"));
		sfxList.Add("12hitStone",(AudioClip)Resources.Load("babyHammerHitStone"));
		sfxList.Add("12hitIce",(AudioClip)Resources.Load("hitIceBaby"));

		sfxList.Add("13hammerHit",(AudioClip)Resources.Load("appearance1"));
		sfxList.Add("13charOugh",(AudioClip)Resources.Load("hammermanOugh"));
		sfxList.Add("13scream",(AudioClip)Resources.Load("hammermanScream"));
		sfxList.Add("13bodyHitIce",(AudioClip)Resources.Load("hammermanChanIce"));
		sfxList.Add("13bodyHitStone",(AudioClip)Resources.Load("hammermanChanStone"));
		sfxList.Add("13hitStone",(AudioClip)Resources.Load("axeHitsStone"));
		sfxList.Add("13hitIce",(AudioClip)Resources.Load("hitIce"));

		sfxList.Add("14hammerHit",(AudioClip)Resources.Load("appearance1"));
		sfxList.Add("14charOugh",(AudioClip)Resources.Load("spacemanOugh"));
		sfxList.Add("14scream",(AudioClip)Resources.Load("spacemanScream"));
		sfxList.Add("14bodyHitIce",(AudioClip)Resources.Load("hammermanChanIce"));
		sfxList.Add("14bodyHitStone",(AudioClip)Resources.Load("spacemanStone"));
		sfxList.Add("14hitStone",(AudioClip)Resources.Load("axeHitsStone"));
		sfxList.Add("14hitIce",(AudioClip)Resources.Load("spacemanHammerIce"));

		sfxList.Add("15hammerHit",(AudioClip)Resources.Load("appearance1"));
		sfxList.Add("15charOugh",(AudioClip)Resources.Load("rickOugh"));
		sfxList.Add("15scream",(AudioClip)Resources.Load("rickScream"));
		sfxList.Add("15bodyHitIce",(AudioClip)Resources.Load("bodyHitIce2"));
		sfxList.Add("15bodyHitStone",(AudioClip)Resources.Load("bodyHitStone"));
		sfxList.Add("15hitStone",(AudioClip)Resources.Load("sausageHitStone"));
		sfxList.Add("15hitIce",(AudioClip)Resources.Load("hitIce"));

		sfxList.Add("16hammerHit",(AudioClip)Resources.Load("appearance1"));
		sfxList.Add("16charOugh",(AudioClip)Resources.Load("charOugh"));
		sfxList.Add("16scream",(AudioClip)Resources.Load("screamVolcano"));
		sfxList.Add("16bodyHitIce",(AudioClip)Resources.Load("bodyHitIce2"));
		sfxList.Add("16bodyHitStone",(AudioClip)Resources.Load("bodyHitStone"));
		sfxList.Add("16hitStone",(AudioClip)Resources.Load("hitStone"));
		sfxList.Add("16hitIce",(AudioClip)Resources.Load("hitIce"));

		sfxList.Add("17hammerHit",(AudioClip)Resources.Load("appearance1"));
		sfxList.Add("17charOugh",(AudioClip)Resources.Load("ghostOugh"));
		sfxList.Add("17scream",(AudioClip)Resources.Load("ghostLongCry"));
		sfxList.Add("17bodyHitIce",(AudioClip)Resources.Load("ghostLanding1"));
		sfxList.Add("17bodyHitStone",(AudioClip)Resources.Load("ghostLanding2"));
		sfxList.Add("17hitStone",(AudioClip)Resources.Load("ghostHammerStone"));
		sfxList.Add("17hitIce",(AudioClip)Resources.Load("chainHitIce"));

		sfxList.Add("18hammerHit",(AudioClip)Resources.Load("appearance1"));
		sfxList.Add("18charOugh",(AudioClip)Resources.Load("skeletonOugh"));
		sfxList.Add("18scream",(AudioClip)Resources.Load("skeletonCry"));
		sfxList.Add("18bodyHitIce",(AudioClip)Resources.Load("skeletonIce"));
		sfxList.Add("18bodyHitStone",(AudioClip)Resources.Load("skeletonStone"));
		sfxList.Add("18hitStone",(AudioClip)Resources.Load("skeletonLegStone"));
		sfxList.Add("18hitIce",(AudioClip)Resources.Load("skeletonLegIce"));
	}
	/// <summary>
	/// Reuses the first AudioSource on this GameObject that is not playing. A burst of overlapping
	/// sounds therefore grows the component count to the most sounds heard at once, and those
	/// components stay attached afterwards. For example, when two sources are both playing, a third
	/// call adds a source, and a fourth call made after one has finished reuses the finished one. A
	/// source returned earlier can be taken for a different clip as soon as it goes quiet.
	/// </summary>
	public AudioSource PlaySound(string clipName){
		AudioSource aSource = null;
		// GetComponents builds a new array on every call, and the scan stops at the first idle
		// source, so sources earlier in component order are preferred.
		foreach(AudioSource source in GetComponents<AudioSource>()){
			if(source.isPlaying == false){
				aSource = source;
				break;
			}
		}
		if(aSource == null){
			// A source added here starts with Unity's default AudioSource settings and does not
			// copy the settings of any existing source.
			aSource = gameObject.AddComponent<AudioSource>();
		}
		return PlaySound(clipName,aSource);
	}
	/// <summary>
	/// Plays on the given source even if it is already playing, replacing its clip and restarting
	/// it. The source is returned either way, so callers can adjust or stop it.
	/// </summary>
	public AudioSource PlaySound(string clipName, AudioSource aSource){
		// The indexer throws KeyNotFoundException for an unknown key. A key whose resource failed
		// to load holds null, which Unity's bool conversion treats as false, so nothing plays and
		// the source keeps its current clip.
		if(sfxList[clipName]){
			aSource.clip = sfxList[clipName];
			aSource.Play();
		}
		return aSource;
	}
}
