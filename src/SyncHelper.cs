/// <summary>
/// Carries the player's progress between the save and the game server: the sync message gets every played
/// level and the open seasons; the server's reply is taken back level by level, a local result staying where
/// it is better.
/// </summary>
public class SyncHelper {
	public void PrepareMessage(UserData data, AuthenticationMessageParams message) {
		message.seasons = new ServerDataModel.Season[data.Seasons.Length];
		message.unlocked_levels = new bool[data.Seasons.Length];
		for (int i = 0; i < data.Seasons.Length; i++) {
			message.unlocked_levels[i] = data.Seasons[i].IsOpened;
			ServerDataModel.Season season = new ServerDataModel.Season();
			season.friends = new string[0];
			// The bonus pass ORs into the same flag, so one played level in either array is enough
			// to send the season.
			bool played = FillLevels(data.Seasons[i].Levels, season.levels);
			played |= FillLevels(data.Seasons[i].BonusLevels, season.bonus_levels);
			// A season with nothing played keeps a null slot in message.seasons, but its open flag
			// still goes out in unlocked_levels.
			if (played) {
				message.seasons[i] = season;
			}
		}
		message.tutorials_complete = new bool[0];
	}

	public void ChangeUserProgress(UserData local, ServerDataModel.SocialPlayerData remote) {
		ServerDataModel.Player player = remote.data.player;
		// Only indices that both sides have are merged; any extra local or remote seasons are left
		// as they are.
		for (int i = 0; i < local.Seasons.Length && i < player.seasons.Length; i++) {
			// Opening only goes one way: a false or absent remote flag never closes a local
			// season.
			if (i < player.unlocked_levels.Length && player.unlocked_levels[i]) {
				local.Seasons[i].IsOpened = true;
			}
			if (player.seasons[i] != null) {
				TakeBetter(local.Seasons[i].Levels, player.seasons[i].levels);
				TakeBetter(local.Seasons[i].BonusLevels, player.seasons[i].bonus_levels);
			}
		}
	}

	private bool FillLevels(PlayerData.Level[] levels, ServerDataModel.Level[] target) {
		bool played = false;
		for (int j = 0; j < levels.Length && j < target.Length; j++) {
			// A level with zero score and zero stars counts as unplayed and leaves its target slot
			// untouched.
			if (levels[j].Score > 0 || levels[j].Stars > 0) {
				target[j] = new ServerDataModel.Level();
				target[j].moves = levels[j].Moves;
				target[j].score = levels[j].Score;
				target[j].stars = levels[j].Stars;
				target[j].time = levels[j].Time;
				played = true;
			}
		}
		return played;
	}

	private void TakeBetter(PlayerData.Level[] levels, ServerDataModel.Level[] remote) {
		for (int j = 0; j < levels.Length && j < remote.Length; j++) {
			// Only a strictly higher remote score replaces the local level, and then all four
			// fields are taken. For example, local 1200 with 3 stars against remote 1500 with 2
			// stars becomes 1500 with 2 stars, and a tie keeps the local level.
			if (remote[j] != null && remote[j].score > levels[j].Score) {
				levels[j].Moves = remote[j].moves;
				levels[j].Score = remote[j].score;
				levels[j].Stars = remote[j].stars;
				levels[j].Time = remote[j].time;
			}
		}
	}
}
