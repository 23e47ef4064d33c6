/*
 * Shows one friend slot with a level, an avatar and a coin icon. Load always starts from Clear,
 * which drops old data, stops coroutines, hides the picture and shows the default avatar; it then
 * fills the level and picks the avatar: a placeholder sprite when there is no URL or it is a GIF,
 * otherwise a request to the shared avatar loader. OnAvatarLoaded applies a texture only when its
 * Id matches the profile's Uid.
 */
using UnityEngine;

public class FriendNode : MonoBehaviour {
    public tk2dUIItem Button;
    public TextMesh LevelNumber;
    public Renderer ImageRenderer;
    public FriendNodeData Data;
    public GameObject CoinIcon;
    public GameObject DefaultAvatar;

	// Use this for initialization
	public void Start () 
    {
	
	}


    public void Clear()
    {
        Data = null;
        StopAllCoroutines();
        ImageRenderer.enabled = false;
        DefaultAvatar.SetActive(true);
        CoinIcon.SetActive(false);
    }
    
    /// <summary>
    /// Load node
    /// </summary>
    /// <param name="data"></param>
    public void Load(FriendNodeData data)
    {
        Clear();
        Data = data;
        StopAllCoroutines();
        // A level of 0 shows an empty label instead of "0".
        if (data.Level == 0)
        {
            LevelNumber.text = string.Empty;
        }
        else
        {
            LevelNumber.text = data.Level.ToString();
        }
        
        RefreshCoin();

        if (string.IsNullOrEmpty(data.PictureUrl))
        {
            DefaultAvatar.GetComponent<tk2dSprite>().SetSprite("avatarPlus");
        }
        else if(AvatarLoader.IsGif(data.PictureUrl))
        {
            DefaultAvatar.GetComponent<tk2dSprite>().SetSprite("avatarDummy");
        }
        else
        {
            // The request uses the URL and Uid from Data.profile, not data.PictureUrl.
            AppController.GetInstance().AvatarLoader.LoadAvatar(Data.profile.PictureUrl, Data.profile.Uid, true);
        }
       
    }

    public bool IsCanSend()
    {
        return CoinIcon.activeInHierarchy;
    }

    public void RefreshCoin()
    {
    }

    public void OnAvatarLoaded(LoadedAvatarData data)
    {
        if (data != null )
        {
            if (  Data.profile != null && data.Id == Data.profile.Uid && data.Texture != null)
            {
                ImageRenderer.material.mainTexture = data.Texture;
                ImageRenderer.enabled = true;
                DefaultAvatar.SetActive(false);
            }
        }
    }


}
