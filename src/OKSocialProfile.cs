/*
 * Fills an OK user record from JSON field by field, reading location from a nested object.
 * SocialProfile's explicit conversion then maps the record into the common profile.
 */
using JsonObject;

public class OKSocialProfle {
	public string uid;
	public string birthday;
	public int age;
	public string first_name;
	public string last_name;
	public string name;
	public string gender;
	public bool has_email;
	public string pic_1;
	public string pic_2;
	public OkLocation location;
	
	/// <summary>
	/// Creating location here lets the conversion read location.city and location.country even when
	/// the JSON had no location object.
	/// </summary>
	public OKSocialProfle () {
		location = new OkLocation ();
	}

	public void ReadFromJson (JSON jsonObject) {
		uid = jsonObject.ToString ("uid");
		birthday = jsonObject.ToString ("birthday");
		age = jsonObject.ToInt ("age");
		first_name = jsonObject.ToString ("first_name");
		last_name = jsonObject.ToString ("last_name");
		name = jsonObject.ToString ("name");
		gender = jsonObject.ToString ("gender");
		has_email = jsonObject.ToBoolean ("has_email");
		pic_1 = jsonObject.ToString ("pic_1");
		pic_2 = jsonObject.ToString ("pic_2");
		JSON location = jsonObject.ToJSON ("location");
		// Without a "location" object the earlier location values stay as they were.
		if (location != null) {
			this.location.ReadFromJson (location);
		}
	}

}

public class OkLocation {
	private const string COUNTRY_KEY = "country";
	private const string CITY_KEY = "city";
	public string country;
	public string city;

	public void ReadFromJson (JSON jsonObject) {
		country = jsonObject.ToString (COUNTRY_KEY);
		city = jsonObject.ToString (CITY_KEY);
	}
}
