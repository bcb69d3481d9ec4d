using UnityEngine;
using System.Collections;
using System.Text.Json;
using ChartboostSDK;
using CutiePetsJumpRope;

/// <summary>
/// The one game object of the scene: starts the services, loads the resource tables, keeps the
/// player's Identity, runs the rounds and the no-ads store.
/// </summary>
public class Game : MonoBehaviour {
	const string NoAdsProductId = "no.ads.jumprope";
	const string PublisherPage = "market://search?q=pub:Brinelor";

	public AudioSource sfx;

	public static string persistentDataPath;
	public static bool canStart;
	public static bool isRoundStarted;
	public static bool isRoundPaused;

	static Game instance;
	static Identity identity;
	static int score;
	static bool continueOffered;

	void Awake () {
		instance = this;
		Events.Init();
		persistentDataPath = Application.persistentDataPath;
		identity = new Identity();
		SocialHelper.Init();
		SocialHelper.SaveIfNeeded();
		InAppPurchaseHelper.onTransactionComplete += OnTransactionComplete;
		Chartboost.didCompleteRewardedVideo += (location, reward) => ContinueUI.ShowReady();
		canStart = true;
	}

	/// <summary>
	/// Waits one frame so every listener has started, then sets the music to the sound setting.
	/// </summary>
	IEnumerator Start () {
		yield return null;
		Events.Broadcast("onSoundChange", !GetSFXSetting());
	}

	public static void Log (string message) {
		Debug.Log(message);
	}

	/// <summary>
	/// The JSON file Resources/name as a Hashtable: objects as Hashtable, arrays as ArrayList,
	/// numbers as float. Null when there is no such file.
	/// </summary>
	public static Hashtable LoadResourceTable (string name) {
		TextAsset asset = Resources.Load<TextAsset>(name);
		if (asset == null) {
			return null;
		}
		using (JsonDocument document = JsonDocument.Parse(asset.text)) {
			return FromJson(document.RootElement) as Hashtable;
		}
	}

	static object FromJson (JsonElement element) {
		switch (element.ValueKind) {
		case JsonValueKind.Object:
			Hashtable table = new Hashtable();
			foreach (JsonProperty property in element.EnumerateObject()) {
				table[property.Name] = FromJson(property.Value);
			}
			return table;
		case JsonValueKind.Array:
			ArrayList list = new ArrayList();
			foreach (JsonElement item in element.EnumerateArray()) {
				list.Add(FromJson(item));
			}
			return list;
		case JsonValueKind.Number:
			return element.GetSingle();
		case JsonValueKind.String:
			return element.GetString();
		case JsonValueKind.True:
			return true;
		case JsonValueKind.False:
			return false;
		default:
			return null;
		}
	}

	public static string GetLanguageCode () {
		string language = identity.GetLanguage();
		return string.IsNullOrEmpty(language) ? "en" : language;
	}

	public static bool IsSupportedAsianLanguage (string language) {
		return language == "ja" || language == "ko" || language == "zh";
	}

	public static void PlayAudio (string name) {
		if (GetSFXSetting()) {
			instance.sfx.PlayOneShot(Resources.Load<AudioClip>("Sounds/" + name));
		}
	}

	public static bool GetSFXSetting () {
		return identity.GetSFXSetting();
	}

	public static void SetSFXSetting (bool playSFX) {
		identity.SetSFXSetting(playSFX);
		Events.Broadcast("onSoundChange", !playSFX);
	}

	public static bool DidBuyNoAds () {
		return identity.GetDidBuyNoAds();
	}

	public static void StartRound () {
		score = 0;
		isRoundStarted = true;
		isRoundPaused = false;
		continueOffered = false;
		Events.Broadcast("onRoundStart");
	}

	public static void ScorePoint () {
		if (isRoundStarted && !isRoundPaused) {
			score++;
			Events.Broadcast("onScoreChange", score);
		}
	}

	public static int GetScore () {
		return score;
	}

	/// <summary>
	/// The first call in a round pauses it and offers a continue; a call after that ends the round,
	/// saves, and every 5th play asks for a rating until the player has rated.
	/// </summary>
	public static void EndRound () {
		if (!isRoundStarted) {
			return;
		}
		if (!continueOffered) {
			continueOffered = true;
			isRoundPaused = true;
			Events.Broadcast("onRoundPause");
			ContinueUI.Show();
			return;
		}
		isRoundStarted = false;
		isRoundPaused = false;
		Events.Broadcast("onRoundEnd", score);
		identity.SaveIfNeeded();
		SocialHelper.SaveIfNeeded();
		if (SocialHelper.GetAchievementData("plays") % 5 == 0 && !identity.GetHasRated()) {
			RateUsPopupUI.Show();
		}
	}

	/// <summary>
	/// With no-ads bought the player may continue at once; else after a rewarded video.
	/// </summary>
	public static void ShowContinue () {
		if (DidBuyNoAds()) {
			ContinueUI.ShowReady();
		} else {
			Chartboost.showRewardedVideo("Continue");
		}
	}

	public static void ResumeRound () {
		isRoundPaused = false;
		Events.Broadcast("onRoundResume");
	}

	public static void Reset () {
		score = 0;
		Events.Broadcast("onScoreChange", score);
		canStart = true;
		Events.Broadcast("onRoundCanStart");
	}

	public static void AttemptToBuyNoAds () {
		BuyNoAdsPopupUI.Show();
	}

	public static void InitiateInAppPurchase (string productId) {
		Events.Broadcast("OnInAppPurchaseInitiated");
		InAppPurchaseHelper.BuyProduct(productId);
	}

	static void OnTransactionComplete (string productId, bool paid) {
		Events.Broadcast("OnInAppPurchaseComplete");
		if (paid && productId == NoAdsProductId) {
			identity.SetDidBuyNoAds(true);
			Events.Broadcast("onBuyNoAds", true);
			SuccessPopupUI.Show();
		}
	}

	public static void OpenPublisherPage () {
		Application.OpenURL(PublisherPage);
	}

	public static void OpenAppPage () {
		Application.OpenURL("market://details?id=" + GPGSIDs.package_name);
		identity.SetHasRated(true);
	}
}
