/// <summary>
/// Shows the end-of-level score. Init must be called after ShowWindow and before closing: it stores
/// the score, records whether that score reaches a new player level, and only then calls AddExp. On
/// close, the window either opens a LevelUpWindow for the next level or loads the menu scene. The
/// share button posts a fixed message containing the score to Facebook through the app's social
/// worker.
/// </summary>
public class WinLevelWindow : BaseWindow {
    public tk2dUIItem ShareButton;
    public tk2dUIItem CloseButton;
    public TextMeshController ScoreText;

    private bool isNextLevel = false;
    private int nextScore;
    
    public void Init(int score) {
        nextScore = score;

        isNextLevel = UserDataHolder.IsNewLevel(score);
        UserDataHolder.AddExp(score);

        // Appends the score after the label's existing text rather than replacing it.
        ScoreText.Text += score;
        ScoreText.Commit();
    }

    void OnEnable() {
        CloseButton.OnClickUIItem += CloseWindow;
        ShareButton.OnClickUIItem += OnSharePressed;
    }
    void OnDisable() {
        CloseButton.OnClickUIItem -= CloseWindow;
        ShareButton.OnClickUIItem -= OnSharePressed;
    }

    void CloseWindow(tk2dUIItem obj) {
        // Closing first removes this window from the controller's stack, before the level-up
        // window is shown.
        OnWindowClose();

        if (isNextLevel) {
            int level = UserDataHolder.GetPlayerLevel();
            CandyShopType newType = CandyShopType.Bomb;
            // For example, level 4 gives inSeason 6/3 = 2 and (4+1)%3 = 2, so the choice is Mixer.
            // Level 2 gives 3%3 = 0, so Bomb, and level 3 gives 4%3 = 1, so Shovel, repeating
            // every three levels.
            int inSeason = ((level + 2) / 3);
            switch ((level + 1) % 3) {
                case 0:
                    newType = CandyShopType.Bomb;
                    break;
                case 1:
                    newType = CandyShopType.Shovel;
                    break;
                case 2:
                    newType = CandyShopType.Mixer;
                    break;
            }
            
            LevelUpWindow w = AppController.GetInstance().WindowsController.ShowWindow(WindowType.LevelUp) as LevelUpWindow;
            w.Init(level + 1, nextScore, newType, inSeason);
        }
        else {
            AppController.GetInstance().LoadSceneAsync(AppController.MENU_SCENE_NAME);
        }
    }

    void OnSharePressed(tk2dUIItem obj) {
        var worker = AppController.GetInstance().SocialWorker;

        string st = "I have got " + nextScore + " Scores in the game Candy Boom. Can you break the record?";
        string url = "http://static.example/candy/logopost_en.png";
        PostWallData post = new PostWallData(st, Constants.APP_LINK_FB, url);
        post.LinkSet.Add(SocialNetworkType.Facebook, Constants.APP_LINK_FB);
        post.MessageSet.Add(SocialNetworkType.Facebook, st);
        post.PictureSet.Add(SocialNetworkType.Facebook, url);
        post.CaptionSet.Add(SocialNetworkType.Facebook, "Candy Boom");
        post.AdditionalData.Add(AdditionalPostDataType.AppTitle, "Candy Boom");
        worker.PostWallNoCallback(post);
    }
}
