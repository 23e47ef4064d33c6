/*
 * Lists one friend who can be invited. Load fills the name labels, stores the profile's Uid and
 * asks the shared avatar loader for the picture. Loaded avatars are announced through one event to
 * every listener, so the node subscribes while enabled and shows only a texture whose Id matches
 * its stored Uid, hiding the default picture. SetActive locks or unlocks the action button, and
 * IsActive and GetId let other code read that state back.
 */
using UnityEngine;

/// <summary>
/// Friend invite node.
/// </summary>
public class FriendInviteNode : MonoBehaviour
{
    #region MEMBERS

    /// <summary>
    /// The action button.
    /// </summary>
    public tk2dUIItem ActionButton;

    /// <summary>
    /// The person picture.
    /// </summary>
    public GameObject PersonPicture;
    public GameObject DefaultPicture;
    
    public TextMeshController FirstName;
    public TextMeshController LastName;

    private string _id;
    private bool _isActive = true;

    #endregion

    #region METHODS

    /// <summary>
    /// Load friend to list.
    /// </summary>
    /// <param name="profile">Profile.</param>
    public void Load(SocialProfile profile)
    {     
        AppController.GetInstance().AvatarLoader.LoadAvatar(profile.PictureUrl, profile.Uid, false);

        FirstName.Text = profile.FirstName;
        FirstName.Commit();
        
        LastName.Text = profile.LastName;
        LastName.Commit();
        _id = profile.Uid;
    }


    /// <summary>
    /// Raises the enable event.
    /// </summary>
    void OnEnable()
    {
        // Subscribed only while enabled, so an avatar that finishes loading while the node is
        // disabled is not applied.
        AppController.GetInstance().AvatarLoader.OnAvatarLoaded += AvatarLoader_OnAvatarLoaded;
    }

    private void OnDisable()
    {
        AppController.GetInstance().AvatarLoader.OnAvatarLoaded -= AvatarLoader_OnAvatarLoaded;
    }

    private void AvatarLoader_OnAvatarLoaded(LoadedAvatarData obj)
    {
        if (obj.Texture != null)
        {
            // Every subscribed node receives every loaded avatar, so this Id check keeps a node
            // from showing another friend's picture.
            if (_id == obj.Id)
            {
                PersonPicture.SetActive(true);
                DefaultPicture.SetActive(false);
                PersonPicture.renderer.material.mainTexture = obj.Texture;
            }
        }
    }

    public void SetActive(bool isActive)
    {
        _isActive = isActive;

        ActionButton.GetComponent<BoxCollider>().enabled = isActive;
        // Locking also turns off the button's collider and greys the button text through its
        // effect colour.
        if (isActive == false)
        {
            ActionButton.GetComponentInChildren<tk2dSprite>().SetSprite("Grey_long");
            ActionButton.GetComponentInChildren<TextMeshController>().EffectColor = new Color(0.5f, 0.5f, 0.5f);
            ActionButton.GetComponentInChildren<TextMeshController>().RefreshEffect();
        }
        else
        {
            ActionButton.GetComponentInChildren<tk2dSprite>().SetSprite("Friend_button");
        }
    }

    public bool IsActive()
    {
        return _isActive;
    }

    public string GetId()
    {
        return _id;
    }

    #endregion

}
