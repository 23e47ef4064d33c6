/*
 * Defines the plain data passed to and returned from social adapters: post and invite content with
 * per-network overrides, the saved auth pair and its JSON form, request options, and the response
 * classes with their numeric result codes.
 */
using System;
using System.Collections.Generic;

#region init data

public class InitOptions { 
    //empty for now
}

#endregion

#region social posts and invites

/// <summary>
/// Holds default post content plus per-network dictionaries that override it; GetData does not
/// consult CaptionSet, so callers read captions from it directly.
/// </summary>
public class PostWallData {
    
    public Dictionary<SocialNetworkType, string> LinkSet;
    public Dictionary<SocialNetworkType, string> PictureSet;
    public Dictionary<SocialNetworkType, string> MessageSet;
    public Dictionary<AdditionalPostDataType, string> AdditionalData;
    public Dictionary<SocialNetworkType, string> CaptionSet;

    private string _defaultPicture;
    private string _defaultLink;
    private string _defaultMessage;
    private string _defaultCaption;
	
    

    public PostWallData(string message, string link, string picture) {
        _defaultMessage = message;
        _defaultPicture = picture;
        _defaultLink = link;
        _defaultCaption = string.Empty;

        LinkSet = new Dictionary<SocialNetworkType, string>();
        PictureSet = new Dictionary<SocialNetworkType, string>();
        MessageSet = new Dictionary<SocialNetworkType, string>();
        AdditionalData = new Dictionary<AdditionalPostDataType, string>();
        CaptionSet = new Dictionary<SocialNetworkType, string>();
    }

    /// <summary>
    /// Each out value starts as the default and is replaced only when its dictionary has an entry
    /// for type; e.g. with MessageSet[Facebook] set and no PictureSet entry, Facebook gets the
    /// custom message and the default picture.
    /// </summary>
    public void GetData(SocialNetworkType type, out string message, out string link, out string picture) {
        message = _defaultMessage;
        link = _defaultLink;
        picture = _defaultPicture;

        if(MessageSet.ContainsKey(type)) {
            message = MessageSet[type];
        }

        if(PictureSet.ContainsKey(type)) {
            picture = PictureSet[type];
        }

        if(LinkSet.ContainsKey(type)) {
            link = LinkSet[type];
        }
    }
}

public class InviteData {
    public string[] UserIds;

    public Dictionary<SocialNetworkType, string> LinkSet;
    public Dictionary<SocialNetworkType, string> MessageSet;
    public string _defaultLink;
    public string _defaultMessage;

    public InviteData(string message, string link) {
        _defaultMessage = message;
        _defaultLink = link;

        LinkSet = new Dictionary<SocialNetworkType, string>();
        MessageSet = new Dictionary<SocialNetworkType, string>();
    }

    /// <summary>
    /// Same override rule as PostWallData.GetData: defaults unless an entry exists for type.
    /// </summary>
    public void GetData(SocialNetworkType type, out string message, out string link) {
        message = _defaultMessage;
        link = _defaultLink;
		
        if(MessageSet.ContainsKey(type)) {
            message = MessageSet[type];
        }

        if(LinkSet.ContainsKey(type)) {
            link = LinkSet[type];
        }
    }


}
#endregion

#region wrapped data

public class BaseAuthData {

    /// <summary>
    /// The same keys are used when writing and reading, so JSON produced by GetJson can be restored
    /// by ReadFromJson.
    /// </summary>
    private const string TOKEN = "access_token";
    private const string ID = "user_id";

    public string access_token;
    public string user_id;

    public BaseAuthData() { }
    
    public void ReadFromJson(JsonObject.JSON json) {
        access_token = json.ToString(TOKEN);
        user_id = json.ToString(ID);
    }

    public JsonObject.JSON GetJson() {
        JsonObject.JSON result = new JsonObject.JSON();

        result.fields.Add(TOKEN, access_token);
        result.fields.Add(ID, user_id);

        return result;
    }

}

#endregion

#region profiles and friends

public class GetFriendsOptions {
    public bool InApp;
    
    public GetFriendsOptions() { }
}

public class GetProfileOptions {

    public GetProfileOptions() {
        
    }
}

#endregion

#region Single response Data

/// <summary>
/// 10 is success, negative values are failures, and 0 is UNKNOWN_ERROR, which is also what Code
/// holds until something assigns it.
/// </summary>
public class BaseResponse {
    public const int UNKNOWN_ERROR = 0;
    public const int CODE_SUCCESS = 10;
    public const int CODE_TIMEOUT = -12;
    public const int CODE_HTTP_ERROR = -11;
    
    public string Text;
    public int Code;
}

public class LoginResponse: BaseResponse {
    
    public const int CODE_CANCEL = -13;

    public string UserId;
    public string AccessToken;

    public SocialNetworkType Type;

    /// <summary>
    /// Set when the result comes from checking a previously saved session rather than from a fresh
    /// login.
    /// </summary>
    public bool IsTryRefreshSession;
}

public class FriendsListResponse: BaseResponse {
    public List<SocialProfile> FriendsList;
}

public class InitResponse: BaseResponse {
    
    public const int CODE_LOGIN = 77;
    public const int CODE_WRONG_TOKEN = -15;
    public const int CODE_NOT_LOGINED_BEFORE = -88;

}

public class ProfileResponse: BaseResponse {
    public SocialProfile Profile;
}

#endregion
