/*
 * Fills the pre-race intro boards with each racer's name, avatar and bike rating. Board slot i
 * matches racerList index i, while separate counters walk RacePlayback.playbackData for playback
 * racers and the race setup's botList for bots. SetTexts shows one board per racer, adds
 * OnUpdateImage to the resourceUsers of the player's and playback friends' image resources, and
 * then fills the boards. OnDisable removes OnUpdateImage again, and ReleaseBoards sets the release
 * animator flag on the shown boards.
 */
using UnityEngine;

public class MonsterIntroSequence : RaceAnimatedSequenceScript
{
	public bool registerResource;

	private Animator anim;

	public Transform[] laneGroup;

	public TextMesh[] bikeRatings;

	public TextMesh[] names;

	public GameObject[] boards;

	public MeshRenderer[] imageMesh;

	public override void Start()
	{
		// Base setup and registration with RaceManager happen only when a GameManager instance
		// exists; registerResource is reset either way.
		if (Singleton<GameManager>.Instance)
		{
			base.Start();
			Singleton<RaceManager>.Instance.AddIntroSequence(this);
		}
		registerResource = false;
	}

	public void RegisterResource()
	{
		// Stops repeated SetTexts calls from adding OnUpdateImage more than once; OnDisable clears
		// the flag.
		if (registerResource)
		{
			return;
		}
		registerResource = true;
		for (int i = 0; i < imageMesh.Length; i++)
		{
			// Replaces each board's material with a new copy of it, and OnUpdateImage then sets
			// mainTexture on that copy.
			imageMesh[i].material = new Material(imageMesh[i].material);
		}
		// playbackIndex counts playback racers only, so the second playback racer reads
		// playbackData[1] whatever its racerList index.
		int playbackIndex = 0;
		for (int i = 0; i < Singleton<RaceManager>.Instance.racerList.Count; i++)
		{
			MonsterMain monsterMain = Singleton<RaceManager>.Instance.racerList[i];
			if (monsterMain.controllerType == MonsterMain.ControllerType.Player)
			{
				// The local player's friend entry is looked up by the signed-in FB user id.
				FBFriend fBFriend = Singleton<FBFriends>.Instance.FindFriendData(FB.UserId);
				if (fBFriend != null)
				{
					fBFriend.imageResource.resourceUsers.Add(OnUpdateImage);
				}
			}
			else if (monsterMain.controllerType == MonsterMain.ControllerType.Playback)
			{
				FBFriend fBFriend = Singleton<FBFriends>.Instance.FindFriendData(Singleton<RacePlayback>.Instance.playbackData[playbackIndex].userID);
				if (fBFriend != null)
				{
					fBFriend.imageResource.resourceUsers.Add(OnUpdateImage);
				}
				playbackIndex++;
			}
		}
	}

	public void OnDisable()
	{
		// Clears the flag so the next SetTexts registers again, then removes OnUpdateImage using
		// the same lookups that added it.
		registerResource = false;
		int playbackIndex = 0;
		for (int i = 0; i < Singleton<RaceManager>.Instance.racerList.Count; i++)
		{
			MonsterMain monsterMain = Singleton<RaceManager>.Instance.racerList[i];
			if (monsterMain.controllerType == MonsterMain.ControllerType.Player)
			{
				FBFriend fBFriend = Singleton<FBFriends>.Instance.FindFriendData(FB.UserId);
				if (fBFriend != null)
				{
					fBFriend.imageResource.resourceUsers.Remove(OnUpdateImage);
				}
			}
			else if (monsterMain.controllerType == MonsterMain.ControllerType.Playback)
			{
				FBFriend fBFriend = Singleton<FBFriends>.Instance.FindFriendData(Singleton<RacePlayback>.Instance.playbackData[playbackIndex].userID);
				if (fBFriend != null)
				{
					fBFriend.imageResource.resourceUsers.Remove(OnUpdateImage);
				}
				playbackIndex++;
			}
		}
	}

	public void OnUpdateImage()
	{
		int playbackIndex = 0;
		int botIndex = 0;
		if (Singleton<RaceManager>.Instance.racerList.Count == 0)
		{
			return;
		}
		for (int i = 0; i < Singleton<RaceManager>.Instance.racerList.Count; i++)
		{
			MonsterMain monsterMain = Singleton<RaceManager>.Instance.racerList[i];
			if (monsterMain.controllerType == MonsterMain.ControllerType.Player)
			{
				FBFriend fBFriend = Singleton<FBFriends>.Instance.FindFriendData(FB.UserId);
				if (fBFriend != null)
				{
					names[i].text = fBFriend.shortname;
					fBFriend.imageResource.MarkAsUsed(true);
					imageMesh[i].material.mainTexture = fBFriend.imageResource.texImage;
				}
				else
				{
					// Without friend data, the player gets the player icon and the localized
					// default name.
					imageMesh[i].material.mainTexture = Singleton<GameManager>.Instance.GetBotIcon("TexIcoPlayer");
					names[i].text = MonsterUtility.Localize("General/loc_player");
				}
				// The rating comes from the active vehicle profile's upgraded stats, or from the
				// fixed bike's base stats when the race uses a predefined bike. CeilToInt rounds
				// up, so 47.2 shows as 48.
				if (!Singleton<RaceManager>.Instance.currentRaceSetupData.predefinedBike)
				{
					OBRIFEN.VehicleProfile activeVehicleProfile = Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.GetActiveVehicleProfile();
					if (activeVehicleProfile != null)
					{
						CalculatedBikeUpgradeMatrix.Level vehicleStatsFromProfile = Singleton<GameManager>.Instance.playerBikeData.GetVehicleStatsFromProfile(activeVehicleProfile);
						if (vehicleStatsFromProfile != null)
						{
							bikeRatings[i].text = Mathf.CeilToInt(vehicleStatsFromProfile.rating).ToString();
						}
					}
				}
				else
				{
					float baseRating = Singleton<GameManager>.Instance.playerBikeData.GetVehicleBaseStats(Singleton<RaceManager>.Instance.currentRaceSetupData.predefinedBikeName).rating;
					bikeRatings[i].text = Mathf.CeilToInt(baseRating).ToString();
				}
			}
			else if (monsterMain.controllerType == MonsterMain.ControllerType.Playback)
			{
				FBFriend fBFriend = Singleton<FBFriends>.Instance.FindFriendData(Singleton<RacePlayback>.Instance.playbackData[playbackIndex].userID);
				if (fBFriend != null)
				{
					names[i].text = fBFriend.shortname;
					bikeRatings[i].text = Mathf.CeilToInt(Singleton<RacePlayback>.Instance.playbackData[playbackIndex].bikeRating).ToString();
					fBFriend.imageResource.MarkAsUsed(true);
					// The current texture is kept until the friend's texImage is non-null.
					if (fBFriend.imageResource.texImage != null)
					{
						imageMesh[i].material.mainTexture = fBFriend.imageResource.texImage;
					}
				}
				playbackIndex++;
			}
			else if (monsterMain.controllerType == MonsterMain.ControllerType.Bot)
			{
				imageMesh[i].material.mainTexture = Singleton<GameManager>.Instance.GetBotIcon(monsterMain.iconName);
				// botIndex counts bots only, so names and start ratings come from botList in the
				// order the bots appear in racerList.
				names[i].text = Singleton<RaceManager>.Instance.currentRaceSetupData.botList[botIndex].Rider_Name;
				bikeRatings[i].text = Singleton<RaceManager>.Instance.currentRaceSetupData.botList[botIndex].Start_Rating.ToString();
				botIndex++;
			}
		}
	}

	public void SetTexts()
	{
		// Hides every board, then shows the first racerList.Count boards, so unused slots stay
		// hidden.
		for (int i = 0; i < boards.Length; i++)
		{
			boards[i].SetActive(false);
		}
		for (int i = 0; i < Singleton<RaceManager>.Instance.racerList.Count; i++)
		{
			boards[i].SetActive(true);
		}
		RegisterResource();
		OnUpdateImage();
	}

	public void ReleaseBoards()
	{
		for (int i = 0; i < boards.Length; i++)
		{
			// Only boards currently active in the hierarchy are released.
			if (!boards[i].activeInHierarchy)
			{
				continue;
			}
			anim = boards[i].GetComponent<Animator>();
			if (anim)
			{
				anim.SetBool("release", true);
			}
		}
	}
}
