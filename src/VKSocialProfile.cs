/*
 * Reads VK user data from JSON: a single profile, an array of profiles under "response", or an
 * array of integer ids. City and country come from the "title" field of nested objects.
 */
using JsonObject;

public class VKSocialProfile {

	public const string TIME_FORMAT = "dd.M.yyyy";

	public int uid;
	public string first_name;
	public string last_name;
	public string photo_medium;
	public int online;
	public int user_id;
	public string deactivated;
	public string bdate;
	public int sex;
	public string country;
	public string city;

	public void ReadFromJson (JSON jsonObject) {
		// The JSON "id" field fills uid, which the SocialProfile conversion turns into the string
		// Uid.
		uid =  jsonObject.ToInt ("id");
		first_name = jsonObject.ToString ("first_name");
		last_name = jsonObject.ToString ("last_name");
		photo_medium = jsonObject.ToString ("photo_medium");
		online =  jsonObject.ToInt ("online");
		user_id =  jsonObject.ToInt ("user_id");
		deactivated = jsonObject.ToString ("deactivated");
		bdate = jsonObject.ToString ("bdate");
		sex =  jsonObject.ToInt ("sex");
		JSON city = jsonObject.ToJSON ("city");
		// When city or country is not an object, the field keeps its earlier value.
		if (city != null) {
			this.city = city.ToString ("title");
		}
		JSON country = jsonObject.ToJSON ("country");
		if (country != null) {
			this.country = country.ToString ("title");
		}
	}
}

public class VKPesonResponce {
	public VKSocialProfile[] response;

	public void ReadFromJson (JSON json) {
		JSON[] data = json.ToArray<JSON> ("response");
		// Creates one profile per element of the "response" array, in the same order.
		response = new VKSocialProfile[data.Length];
		for (int i = 0; i < response.Length; i++) {
			response [i] = new VKSocialProfile ();
			response [i].ReadFromJson (data [i]);
		}
	}
}

public class VKIdsResponce {
	public int[] response;

	public void ReadFormJson (JSON jsonObject) {
		this.response = jsonObject.ToArray<int> ("response");
	}
}
