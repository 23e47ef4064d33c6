/*
 * Row in a friend request list: a checkbox exposed as Selected and a name label shortened to fit
 * maxTextLength in world units.
 */
using UnityEngine;

public class FriendRequestNode : MonoBehaviour
{
	private const int MAX_CHARS = 17;
	
	[SerializeField]
	private tk2dUIToggleControl checkbox;
	[SerializeField]
	private TextMesh nameTextMesh;
	
	[SerializeField]
	private int maxTextLength;

    public bool Selected
	{
		get
		{
			return checkbox.IsOn;
		}
		set
		{
			checkbox.IsOn = value;
		}
	}

    public SocialProfile CurrentProfile { get; private set; }

    void Start()
    {

    }

    /// <summary>
    /// WidthText writes each candidate into the label to measure it, so the last string measured
    /// stays shown: the full name if it fits, otherwise the cut name plus "..." that first fits.
    /// Names longer than MAX_CHARS (17) are cut to 17 first, then two characters are dropped per
    /// pass.
    /// </summary>
    public void Init(SocialProfile socialProfile)
    {
        CurrentProfile = socialProfile;
        
        string name = socialProfile.Name;
        if (WidthText(name) > this.maxTextLength)
        {
            if (name.Length > MAX_CHARS)
            {
                name = name.Substring( 0, MAX_CHARS);
            }
            
            while (WidthText(name + "...") > this.maxTextLength)
            {
	            name = name.Substring(0, name.Length - 2);	    
            }
        }
    }
    
    private float WidthText(string text)
    {
	    this.nameTextMesh.text = text;
	    return this.nameTextMesh.renderer.bounds.size.x;
    }
}
