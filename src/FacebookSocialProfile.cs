/*
 * Maps Graph API JSON into public-field classes: a user profile with a nested picture object, and
 * a list of profiles with its paging cursor. Each ReadFromJson reads fields by name from a
 * JsonObject.JSON and fills nested objects by calling their own ReadFromJson on the sub-object.
 */
using System;
using UnityEngine;
using JsonObject;

public class FacebookSocialProfile {
  public const string TIME_FORMAT = "MM/dd/yyyy"; 

  public string first_name;
  public string last_name;
  public string name;
  public string id;
  public FacebookPicture picture;
  public bool installed;
  public string gender;
  public string birthday;
  public string city;
  public string country;

  public FacebookSocialProfile() { }

  public void ReadFromJson(JSON json) {
    name = json.ToString("name");
    id = json.ToString("id");
    installed = json.ToBoolean("installed");
    first_name = json.ToString("first_name");
    last_name = json.ToString("last_name");
    gender = json.ToString("gender");
    picture = new FacebookPicture();
    picture.ReadFromJson(json.ToJSON("picture"));
    birthday = json.ToString("birthday");
    
    // location.name is split on commas and used only when it has at least two parts; e.g. "Paris,
    // France" gives city "Paris" and country " France" with its leading space, while a single name
    // leaves both unset.
    string locationString = string.Empty;
    JSON location = json.ToJSON("location");
    if(location != null) {
      locationString = location.ToString("name");
      if(!string.IsNullOrEmpty(locationString)) {
        string[] locationArray = locationString.Split(new char[] {','});
        if(locationArray.Length > 1) {
          city = locationArray[0];
          country = locationArray[1];
        }
      }
    }

  }
}

public class FacebookPicture {
  public FacebookPictureData data;

  public FacebookPicture() { }

  public void ReadFromJson(JSON json) {
    data = new FacebookPictureData();
    data.ReadFromJson(json.ToJSON("data"));
  }
}

public class FacebookPictureData {
  public string url;
  public bool is_silhouette;

  public FacebookPictureData() { }

  public void ReadFromJson(JSON json) {
    url = json.ToString("url");
    is_silhouette = json.ToBoolean("is_silhouette");
  }
}

public class FacebookProfileList {
  public FacebookSocialProfile[] data;
  public FacebookPage paging;

  /// <summary>
  /// paging is created here so ReadFromJson can fill it in place.
  /// </summary>
  public FacebookProfileList() {
    paging = new FacebookPage();
  }

  public void ReadFromJson(JSON json) {
    paging.ReadFromJson(json.ToJSON("paging"));
    JSON[] jsonDataArray = json.ToArray<JSON>("data");
    // The array is sized to the number of JSON data entries, one FacebookSocialProfile per entry.
    data = new FacebookSocialProfile[jsonDataArray.Length];
    for(int i = 0; i < data.Length; ++i) {   
      data[i] = new FacebookSocialProfile();
      data[i].ReadFromJson(jsonDataArray[i]);
    }

  }
}

public class FacebookPage {
  public string next;

  public FacebookPage() { }

  public void ReadFromJson(JSON json) {
    next = json.ToString("next");
  }
}
