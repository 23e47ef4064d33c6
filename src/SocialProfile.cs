/*
 * Holds one profile in a form shared by all networks. ToJsonObject and ReadFromJson use the same
 * key constants, so a written profile reads back into the same fields. Three explicit conversions
 * map VK, Facebook and OK records into it. Facebook and OK gender strings become 2 for male, 1 for
 * female and 0 otherwise, while VK sex is copied unchanged. Where the source gives a birth date,
 * age is derived from it.
 */
using JsonObject;

/// <summary>
/// Social profile.
/// </summary>
public class SocialProfile {

	private const string UID_KEY = "Uid";
	private const string PICTUREURL_KEY = "PictureUrl";
	private const string NAME_KEY = "Name";
	private const string AGE_KEY = "Age";
	private const string SEX_KEY = "Sex";
	private const string FIRSTNAME_KEY = "FirstName";
	private const string LASTNAME_KEY = "LastName";
	private const string COUNTRY_KEY = "Country";
	private const string CITY_KEY = "City";

	public string Uid;
	public string PictureUrl;
	public string Name;
	public int Age;
	public int Sex;
	public string FirstName;
	public string LastName;
	public string Country;
	public string City;

	public JSON ToJsonObject () {
		JSON jsonObject = new JSON ();
		jsonObject.fields.Add (UID_KEY, Uid);
		jsonObject.fields.Add (PICTUREURL_KEY, PictureUrl);
		jsonObject.fields.Add (NAME_KEY, Name);
		jsonObject.fields.Add (AGE_KEY, Age);
		jsonObject.fields.Add (SEX_KEY, Sex);
		jsonObject.fields.Add (FIRSTNAME_KEY, FirstName);
		jsonObject.fields.Add (LASTNAME_KEY, LastName);
		jsonObject.fields.Add (COUNTRY_KEY, Country);
		jsonObject.fields.Add (CITY_KEY, City);
		return jsonObject;
	}

	public void ReadFromJson (JSON jsonObject) {
		Uid = jsonObject.ToString (UID_KEY);
		PictureUrl = jsonObject.ToString (PICTUREURL_KEY);
		Name = jsonObject.ToString (NAME_KEY);
		Age = jsonObject.ToInt (AGE_KEY);
		Sex = jsonObject.ToInt (SEX_KEY);
		FirstName = jsonObject.ToString (FIRSTNAME_KEY);
		LastName = jsonObject.ToString (LASTNAME_KEY);
		Country = jsonObject.ToString (COUNTRY_KEY);
		City = jsonObject.ToString (CITY_KEY);
	}

	public static explicit operator SocialProfile(VKSocialProfile res)
	{
		SocialProfile profile = new SocialProfile();
		profile.Uid = res.uid.ToString();
		profile.Name = res.first_name + " " + res.last_name;
		profile.PictureUrl = res.photo_medium;
		profile.Sex = res.sex;
		profile.FirstName = res.first_name;
		profile.LastName = res.last_name;
		// Age stays 0 when bdate is empty or does not match VKSocialProfile.TIME_FORMAT, for
		// example a date given without a year.
		if (!string.IsNullOrEmpty(res.bdate))
		{
			System.DateTime date = System.DateTime.Now;
			if (System.DateTime.TryParseExact(res.bdate, VKSocialProfile.TIME_FORMAT, System.Globalization.CultureInfo.InvariantCulture,
			                                  System.Globalization.DateTimeStyles.None, out date))
			{
				// Divides whole days by 365 and truncates: a birth date 10960 days ago gives 10960
				// / 365 = 30.03, so Age is 30. Leap days are not taken out, so the value can go up
				// a few days before the actual birthday.
				profile.Age = (int)((System.DateTime.Now - date).TotalDays / 365);
			}
		}
		profile.City = res.city;
		profile.Country = res.country;
		return profile;
	}

	public static explicit operator SocialProfile(FacebookSocialProfile res)
	{
		SocialProfile profile = new SocialProfile();
		profile.Uid = res.id;
		profile.Name = res.name;
		// Reads the nested picture.data object directly, so the Facebook record must have it
		// filled.
		profile.PictureUrl = res.picture.data.url;
		profile.FirstName = res.first_name;
		profile.LastName = res.last_name;
		// An empty or missing gender leaves Sex at its default 0, the same as an unrecognised
		// value.
		if (!string.IsNullOrEmpty(res.gender))
		{
			if (res.gender == "male")
			{
				profile.Sex = 2;
			}
			else if (res.gender == "female")
			{
				profile.Sex = 1;
			}
			else
			{
				profile.Sex = 0;
			}
		}

		// Follows the same age rule as the VK conversion, but with
		// FacebookSocialProfile.TIME_FORMAT.
		if (!string.IsNullOrEmpty(res.birthday))
		{
			System.DateTime date = System.DateTime.Now;
			if (System.DateTime.TryParseExact(res.birthday, FacebookSocialProfile.TIME_FORMAT, System.Globalization.CultureInfo.InvariantCulture,
			                                  System.Globalization.DateTimeStyles.None, out date))
			{
				profile.Age = (int)((System.DateTime.Now - date).TotalDays / 365);
			}
		}

		profile.Country = res.country;
		profile.City = res.city;

		return profile;
	}

	public static explicit operator SocialProfile(OKSocialProfle res)
	{
		SocialProfile profile = new SocialProfile();
		profile.Name = res.name;
		profile.Uid = res.uid;
		profile.PictureUrl = res.pic_1;
		profile.FirstName = res.first_name;
		profile.LastName = res.last_name;
		if (!string.IsNullOrEmpty(res.gender))
		{
			if (res.gender == "male")
			{
				profile.Sex = 2;
			}
			else if (res.gender == "female")
			{
				profile.Sex = 1;
			}
			else
			{
				profile.Sex = 0;
			}
		}
		// OK supplies age directly, so no date parsing happens here.
		profile.Age = res.age;
		profile.City = res.location.city;
		profile.Country = res.location.country;

		return profile;
	}
}
