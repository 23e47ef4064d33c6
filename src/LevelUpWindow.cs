/*
 * Level-up reward screen. Init shows the score, the new level, and the prize icon and count, and
 * grants the prize right away. Closing returns to the menu scene. The share button posts a wall
 * message naming the reached level through the social worker.
 */
using UnityEngine;

public class LevelUpWindow : BaseWindow
{
    public tk2dUIItem CloseButton;
    public tk2dUIItem ShareButton;
    public tk2dSprite Image;
    public TextMeshController multiText;
    public TextMeshController Message;
    private System.Action _callback;
    private int _level;

    public void Init(int level, int score, CandyShopType prize, int prizeCount) {
        _level = level;
        Message.Text = "YOU HAVE GOT " + score + " SCORES AND REACHED LEVEL " + level + "!";
        multiText.Text = "x" + prizeCount;
        multiText.Commit();
        // Lives keeps whatever sprite Image already has, while the other prize types set their own
        // sprite.
        switch (prize) {
            case CandyShopType.Lives:
                break;
            case CandyShopType.Shovel:
                Image.SetSprite("shovel");
                break;
            case CandyShopType.Bomb:
                Image.SetSprite("bomb");
                break;
            case CandyShopType.Mixer:
                Image.SetSprite("mixer");
                break;
        }
        Message.Commit();
        // The prize is credited when Init runs, not on close, so each call to Init grants it
        // again.
        UserDataHolder.BuyCandyShopItem(prize, prizeCount, 0);

    }

    void OnEnable() {
        CloseButton.OnClickUIItem += OnButtonClosePressed;
        ShareButton.OnClickUIItem += OnSharePressed;
    }

    void OnDisable() {
        CloseButton.OnClickUIItem -= OnButtonClosePressed;
        ShareButton.OnClickUIItem -= OnSharePressed;
    }

    protected virtual void OnButtonClosePressed(tk2dUIItem obj) {
        CloseWindow();
    }

    private void CloseWindow() {
        // The window closes before the menu scene starts loading asynchronously.
        OnWindowClose();
        AppController.GetInstance().LoadSceneAsync(AppController.MENU_SCENE_NAME);
    }

    private void OnSharePressed(tk2dUIItem obj) {
        var worker = AppController.GetInstance().SocialWorker;
        string message = "Bingo! I reached level " + _level + " in the game Candy Boom. Who can break the record?";
        string picturePast = "http://logos.static.candy-game.example/candy/logopost_en.png";
		
        // Besides the default message, link and picture, the post repeats them in the Facebook
        // entries of the per-network sets and adds a caption and app title.
        var mine = new PostWallData(message, Constants.APP_LINK_FB, picturePast);

        mine.LinkSet.Add(SocialNetworkType.Facebook, Constants.APP_LINK_FB);
        mine.MessageSet.Add(SocialNetworkType.Facebook, message);
        mine.PictureSet.Add(SocialNetworkType.Facebook, picturePast);
	
        mine.CaptionSet.Add(SocialNetworkType.Facebook, "Candy Boom");
        mine.AdditionalData.Add(AdditionalPostDataType.AppTitle, "Candy Boom");

        worker.PostWallNoCallback(mine);
    }


}
