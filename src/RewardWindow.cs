/*
 * Presents one reward, either from the wheel or a coin grant, choosing the sprite and texts from
 * the reward kind. The player can share a non-empty wheel prize as a Facebook wall post, or close
 * the window.
 */
using UnityEngine;

public class RewardWindow : BaseWindow {

	public tk2dUIItem CloseButton;
	public tk2dUIItem ShareButton;
	public TextMeshController ShareButtonText;
	public tk2dSprite Image;
	public TextMeshController x2Text;
	public TextMeshController Title;
	public TextMeshController Message;

	private WheelRewards _reward;
	
	public void Init(WheelRewards reward, int count = 0)
	{
		_reward = reward;
		// Coins come from a purchase or an ad, not from the wheel, so they leave today's spin alone.
		if (reward != WheelRewards.Coins)
			UserDataHolder.AddWheelReward(reward);
		switch(reward)
		{
			case WheelRewards.Heart1:
				Image.SetSprite("heart_1");
				break;
			// Doubled rewards reuse the single sprite and turn on the x2 label to mark the
			// quantity.
			case WheelRewards.Heart2:
				Image.SetSprite("heart_1");
				x2Text.gameObject.SetActive(true);
				break;
			case WheelRewards.Shovel1:
				Image.SetSprite("shovel");
				break;
			case WheelRewards.Shovel2:
				Image.SetSprite("shovel");
				x2Text.gameObject.SetActive(true);
				break;
			case WheelRewards.Bomb:
				Image.SetSprite("bomb");
				break;
			case WheelRewards.Mixer:
				Image.SetSprite("mixer");
				break;
			case WheelRewards.Nothing:				
				// For Nothing, the title, message and button are replaced with fixed English text.
				// The button reads CLOSE because the share handler only closes for this kind.
				Image.SetSprite("nothing");
				Title.Text = "SORRY";
                Title.Commit();
				Message.Text = "YOU WON NOTHING";
				Message.Commit();
				ShareButtonText.Text = "CLOSE";        
				ShareButtonText.Commit();				
				break;
			case WheelRewards.Coins:
				Message.Text = "YOU GET:";
				Message.Commit();
				ShareButtonText.Text = "CLOSE";
				ShareButtonText.Commit();
				Image.SetSprite("no_coins");
				x2Text.gameObject.SetActive(true);
				// The label shows the granted amount: count 50 gives x50, and the default count
				// gives x0. The label is then moved to x 100, keeping its y and z.
				x2Text.Text = "x" + count;
				x2Text.Commit();
				x2Text.transform.localPosition = new Vector3(100, x2Text.transform.localPosition.y, x2Text.transform.localPosition.z);
				break;
		}
	}
    private void OnEnable()
    {
		CloseButton.OnClickUIItem += OnButtonClosePressed;
		ShareButton.OnClickUIItem += OnSharePressed;
    }

    private void OnDisable()
    {
		CloseButton.OnClickUIItem -= OnButtonClosePressed;
		ShareButton.OnClickUIItem -= OnSharePressed;
    }

    protected virtual void OnButtonClosePressed(tk2dUIItem obj)
    {
        CloseWindow();
    }

    private void CloseWindow()
    {
        OnWindowClose();
    }

    private void OnSharePressed(tk2dUIItem obj)
    {
		// Both kinds were relabelled CLOSE in Init, so here the share button just closes.
		if(_reward == WheelRewards.Nothing || _reward == WheelRewards.Coins)
		{
			OnWindowClose();
		}
		else
		{
			SocialWorker sw = AppController.GetInstance().SocialWorker;
			string message = "I won a prize in Candy Boom! Join the game! Have fun!";
			string picture = "http://logos.static.example/candy/logopost_en.png";
			PostWallData data = new PostWallData(message, Constants.APP_LINK_FB, picture);
			// Besides the constructor arguments, the same link, message and picture go into the
			// Facebook entries of the per-network sets.
			data.LinkSet.Add(SocialNetworkType.Facebook, Constants.APP_LINK_FB);
			data.MessageSet.Add(SocialNetworkType.Facebook, message);
			data.PictureSet.Add(SocialNetworkType.Facebook, picture);
			data.CaptionSet.Add(SocialNetworkType.Facebook, "Candy Boom");
			data.AdditionalData.Add(AdditionalPostDataType.AppTitle, "Candy Boom");
			// The response is only logged, and the window stays open after posting.
			sw.PostWall(data, delegate(BaseResponse response) {								
				Debug.Log("ENDED");
			});
		}
    }
}
